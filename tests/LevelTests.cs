/*
 * Tests the level generators against a hand-built scene: terrain pieces with cliffs, lets and
 * bridges, dressing picked by rule, gap and difficulty, bridges with their planks and warning
 * signs, chains, tree rows, ribs and first-plan objects, plus how each is freed behind the camera
 * and on restart. Tests build a RunScene, lay ground with World helpers, call a generator
 * directly, run frames with Host, then count active clones under the expected parents.
 * Restart.OnRestart is invoked directly to check that every generator empties its pools.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using D = MeshRuleController.MeshDistance;
using M = MeshRuleController;

public class LevelTests : World
{
	const float W = 8 * 16f / 9f; // half the scene camera's width

	/// <summary>
	/// Destroys the endless terrain so that no pieces appear by themselves; the test lays its own
	/// ground and calls the generators.
	/// </summary>
	static RunScene Level()
	{
		var s = RunScene.Build();
		Object.DestroyImmediate(s.restart.EndlessTerrain);
		return s;
	}

	/// <summary>
	/// Counts only direct children that are active, so pooled inactive copies and grandchildren are
	/// left out.
	/// </summary>
	static List<Transform> Kids(Transform p, string n) => Enumerable.Range(0, p.childCount).Select(p.GetChild).Where(c => c.name == n + "(Clone)" && c.gameObject.activeSelf).ToList();
	/// <summary>
	/// Four points: a drop 5 below the left end, then the left end, the midpoint and the right end
	/// at height y; V(60, 120, 1) gives (60,-4), (60,1), (90,1), (120,1).
	/// </summary>
	static List<Vector3> V(float x0, float x1, float y) => new List<Vector3> { new Vector3(x0, y - 5, 0), new Vector3(x0, y, 0), new Vector3((x0 + x1) / 2, y, 0), new Vector3(x1, y, 0) };
	static float[] Xs(IEnumerable<Transform> t) => t.Select(x => x.position.x).OrderBy(x => x).ToArray();
	static void Near(Vector3 want, Vector3 got) => Assert.True(Vector3.Distance(want, got) < 0.01f, want + " != " + got);
	static List<Transform> Lets(RunScene s) => Kids(s.managers.transform, "Let");
	static List<Transform> Bridges(RunScene s) => new[] { "Small", "Medium", "Large", "Invisible" }.SelectMany(s.bridge.GetBridgesOfType).Where(b => b.gameObject.activeSelf).ToList();
	static Transform[] Planks() => PlankPool.instance.GetPlanksOfType("Plank").Where(p => p.activeSelf).Select(p => p.transform).ToArray();
	static List<Transform> Signs(RunScene s) => Kids(s.bridge.transform, "WarningPlank");
	static Chain[] Chains() => Object.FindObjectsOfType<Chain>();
	/// <summary>
	/// Centres the camera W to the right, so its left edge sits at left; Cam(s, 96) puts it at x ≈
	/// 110.22.
	/// </summary>
	static void Cam(RunScene s, float left) => s.cam.transform.position = new Vector3(left + W, 4, -10);
	static EnvironmentGenerator Env(int trees, int ribs) => Link_Skeleton.environmentGenerator.Set("chanceToCreateTreeLocation", trees).Set("chanceToCreateRibsLocation", ribs);

	// Lets from x0+5 (+0..4), every min..max, up to x1-5.
	static void LetsSpaced(RunScene s, float x0, float x1, float min, float max)
	{
		// Indexes xs[0] without a guard, so a stretch with no lets fails here. With 60..120 and
		// 15..25, the first let must lie in 65..69 and the last in 90..115.
		var xs = Xs(Lets(s).Where(t => t.position.x >= x0 && t.position.x <= x1));
		Assert.InRange(xs[0], x0 + 5, x0 + 9);
		for (int i = 1; i < xs.Length; i++) Assert.InRange(xs[i] - xs[i - 1], min - 0.001f, max + 0.001f);
		Assert.InRange(xs[^1], x1 - 5 - max, x1 - 5);
	}

	[Fact]
	public void TerrainPiecesGetCliffsLetsAndBridges()
	{
		var s = RunScene.Build();
		// Lets the endless terrain build its first pieces.
		Host.Run(0.5f);
		var pieces = s.restart.EndlessTerrain.GetComponent<TerrainDisplayer>().PrefabManager.Pool;
		Assert.True(pieces.Count >= 2);
		float prevX1 = float.NaN;
		int bridges = 0;
		foreach (var p in pieces)
		{
			var v = p.GetComponent<MeshCollider>().sharedMesh.vertices;
			Vector3 l = v[0], r = v[^1];
			// z is dropped because the cliffs stand at z 0.
			l.z = r.z = 0;
			var cliffs = Kids(p.transform, "Precipice").OrderBy(c => c.position.x).ToList();
			Assert.Equal(2, cliffs.Count);
			Near(l, cliffs[0].position);
			Near(r, cliffs[1].position);
			// The left cliff is turned 180° about y so it faces away from the right one.
			Near(new Vector3(0, 180, 0), cliffs[0].eulerAngles);
			Near(Vector3.zero, cliffs[1].eulerAngles);
			LetsSpaced(s, l.x, r.x, 15, 25);
			// A bridge as long as the gap before the piece ends at its left edge, lowered by 1.
			float gap = System.MathF.Round(l.x - prevX1);
			var b = Bridges(s).Where(t => Mathf.Abs(t.position.x - l.x) < 0.01f).ToList();
			if (gap == 8 || gap == 14 || gap == 20)
			{
				Assert.Equal(gap, b.Single().GetComponent<BridgeController>().length);
				Near(l + Vector3.down, b[0].position);
				bridges++;
			}
			else Assert.Empty(b);
			prevX1 = r.x;
		}
		// Every active bridge must match a piece edge, so no stray bridges exist.
		Assert.Equal(bridges, Bridges(s).Count);
	}

	[Fact]
	public void DressingFollowsLandscapeGapAndRestart()
	{
		var s = Level();
		var g = Ground(0, 400, 1);
		// Chances of 100 make trees, ribs and chains appear wherever a rule allows them.
		Env(100, 100);
		s.chains.Set("chanseToCreate", 100);
		Transform m = s.managers.transform, trees = m.GetChild(0);
		M.currentRule = s.rules.rules[1];
		M._meshDistance = D.Null;
		MeshAsyncWorker.CreateThings(V(60, 120, 1), g);
		Host.Run(0.1f);
		LetsSpaced(s, 60, 120, 15, 25);
		Assert.Empty(Bridges(s).Concat(Kids(trees, "TreeGroup")).Concat(Kids(m, "Ribs")));
		Assert.Single(Chains());
		// Mountain: trees or ribs; a Small gap: a small bridge at the left edge.
		M.currentRule = s.rules.rules[0];
		M._meshDistance = D.Small;
		MeshAsyncWorker.CreateThings(V(160, 220, 1), g);
		Host.Run(0.1f);
		Near(new Vector3(160, 0, 0), s.bridge.GetBridgesOfType("Small").Single(b => b.gameObject.activeSelf).position);
		// Exactly one of a tree group or a ribs object is made, never both.
		Assert.True(Kids(trees, "TreeGroup").Count == 1 ^ Kids(m, "Ribs").Count == 1);
		// A restart stops a piece mid-build: cliffs only.
		MeshAsyncWorker.CreateThings(V(260, 320, 1), g);
		// Fired before any frame runs, so the piece gets only its cliffs: 6 Precipices are 2 for
		// each of the three pieces.
		Restart.OnRestart?.Invoke();
		Host.Run(0.1f);
		Assert.Empty(Lets(s));
		Assert.Equal(6, Kids(g.transform, "Precipice").Count);
	}

	[Fact]
	public void DifficultyByDistancePicksGapsAndLetSpacing()
	{
		var s = Level();
		var d = s.difficulty.difficulties;
		d[1].minLetDistance = d[1].maxLetDistance = 30;
		// Distance 299 keeps the first difficulty and 300 switches to the second.
		s.playerController.Set("distance", 299);
		Host.Frame();
		Assert.Same(d[0], s.difficulty.curDifficult);
		s.playerController.Set("distance", 300);
		Host.Frame();
		Assert.Same(d[1], s.difficulty.curDifficult);
		for (int i = 0; i < 10; i++)
		{
			float gap = M.GetRandomDistance();
			// At this difficulty a Jump gap is 12, a Large gap is 20, and any other pick returns
			// -1.
			Assert.Equal(M._meshDistance == D.Jump ? 12 : M._meshDistance == D.Large ? 20 : -1, gap);
		}
		M.currentRule = s.rules.rules[1];
		MeshAsyncWorker.CreateThings(V(0, 100, 1), Ground(0, 100, 1));
		Host.Run(0.1f);
		// Equal min and max fix the spacing, so lets land every 30 after the first.
		LetsSpaced(s, 0, 100, 30, 30);
		Restart.OnRestart?.Invoke();
		Assert.Same(d[0], s.difficulty.curDifficult);
	}

	[Fact]
	public void BridgeSpansGapWithPlanksAndSign()
	{
		var s = Level();
		Ground(-100, 300, 1);
		s.bridge.CreateBridge(D.Small, new Vector3(100, 1, 0));
		// The pivot is lowered by 1 from the given point, and the planks sit 2 apart from 93 to
		// 99.
		Near(new Vector3(100, 0, 0), Bridges(s).Single().position);
		Assert.Equal(new float[] { 93, 95, 97, 99 }, Xs(Planks()));
		Assert.All(Planks(), p => Assert.Equal(0f, p.position.y));
		var sign = Signs(s).Single();
		// The sign stands on the ground 40..60 ahead of the gap, upright at y 1.
		Assert.InRange(sign.position.x, 40, 60);
		Assert.Equal(1, sign.position.y, 3);
		Near(Vector3.up, sign.up);
		// A Jump gap makes no bridge and no sign.
		s.bridge.CreateBridge(D.Jump, new Vector3(200, 1, 0));
		Assert.Single(Bridges(s));
		Assert.Single(Signs(s));
		// Left edge at 96: the planks and the sign behind it go back, the bridge's pivot is ahead.
		Cam(s, 96);
		Host.Run(3f);
		Assert.Single(Bridges(s));
		Assert.Equal(new float[] { 97, 99 }, Xs(Planks()));
		Assert.Empty(Signs(s));
		// With the left edge at 186, the bridge at 100 is freed.
		Cam(s, 186);
		Host.Run(3f);
		Assert.Empty(Bridges(s));
		s.bridge.CreateBridge(D.Large, new Vector3(300, 1, 0));
		Restart.OnRestart?.Invoke();
		// A restart frees even a bridge built in the same frame.
		Assert.Empty(Bridges(s).Concat(Planks()).Concat(Signs(s)));
	}

	[Fact]
	public void BridgePoolsRunDry()
	{
		var s = Level();
		Ground(0, 50, 1).name = "Rock";
		Ground(50, 1000, 1).transform.rotation = Quaternion.Euler(0, 0, 2);
		// Not ground 40-60 before 70: no sign. Three signs in the pool; 30 planks: 10+10+7+3.
		foreach (var (d, x) in new[] { (D.Large, 70), (D.Large, 200), (D.Medium, 300), (D.Medium, 400), (D.Small, 500), (D.Large, 600) })
			s.bridge.CreateBridge(d, new Vector3(x, 1, 0));
		// The third Large request, at 600, gets no bridge, while the five before it do.
		Assert.Equal(new float[] { 70, 200, 300, 400, 500 }, Xs(Bridges(s)));
		Assert.Equal(30, Planks().Length);
		// Only the Medium at 400 gets planks past 386, and it gets 3 of them.
		Assert.Equal(3, Planks().Count(p => p.position.x > 386));
		Assert.Equal(3, Signs(s).Count);
		// The signs for 200, 300 and 400 sit 40..60 before them and tilt with the 2° slope; the
		// bridge at 70 has rock under its sign spot.
		Assert.All(Signs(s), w => { Assert.InRange(w.position.x, 140, 360); Near(Quaternion.Euler(0, 0, 2) * Vector3.up, w.up); });
	}

	[Fact]
	public void ChainBuiltOverPiece()
	{
		var s = Level();
		Ground(-100, 300, 0);
		s.chains.Set("chanseToCreate", 100);
		s.chains.CreateChain(V(0, 20, 0));
		var c = Chains().Single();
		Transform t = c.transform;
		// Child 2 is the left stick; start is 2 above the piece's left top point (0, 0).
		Vector3 l = t.GetChild(2).position, r = c.rightPoint, start = new Vector3(0, 2, 0);
		Assert.True(l == start ^ r == start);
		Assert.InRange(Vector3.Distance(l, r), 10, 50);
		// With one end at y 2 and the sum at 4, both ends hang at height 2.
		Assert.Equal(4f, l.y + r.y, 3);
		Assert.Equal(("MeshPiece", "Chain", s.chains.transform), (c.name, c.tag, t.parent));
		// The chain's own collider starts off, and the "Physic" child on layer 11 at z 5 keeps an
		// active collider.
		Assert.False(c.GetComponent<MeshCollider>().enabled);
		Assert.Equal(("Physic", 11, 5f, true), (t.GetChild(0).name, t.GetChild(0).gameObject.layer, t.GetChild(0).position.z, t.GetChild(0).GetComponent<MeshCollider>().enabled));
		Assert.Same(ChainsGenerator.chainMaterial, t.GetChild(1).GetComponent<MeshRenderer>().material);
		Assert.Equal(("ChainStickLeft(Clone)", "ChainStickRight(Clone)"), (t.GetChild(2).name, t.GetChild(3).name));
		Near(r, t.GetChild(3).position);
		// Never two in a row.
		s.chains.CreateChain(V(100, 120, 0));
		Assert.Single(Chains());
		// The skip lasts for one call only, so the next call builds.
		s.chains.CreateChain(V(100, 120, 0));
		Assert.Equal(2, Chains().Length);
	}

	[Fact]
	public void ChainNeedsChanceGroundAndLineOfSight()
	{
		var s = Level();
		var g = Ground(-100, 300, 0);
		// A chance of 0 never builds, and a chance of 100 at x 1000 has no ground beneath it.
		for (int i = 0; i < 5; i++) s.chains.Set("chanseToCreate", 0).CreateChain(V(0, 20, 0));
		s.chains.Set("chanseToCreate", 100).CreateChain(V(1000, 1020, 0));
		// Ground named MeshPiece but tagged Bridge or Chain, or ground with another name, takes no
		// chain.
		foreach (var (name, tag) in new[] { ("MeshPiece", "Bridge"), ("MeshPiece", "Chain"), ("Ground", "Untagged") })
		{ g.name = name; g.tag = tag; s.chains.CreateChain(V(0, 20, 0)); }
		g.name = "MeshPiece";
		// With name MeshPiece and tag Untagged, only these two blocks at x ±5, height 2.5, stand
		// in the way, and still no chain appears.
		Ground(-5.5f, -4.5f, 2.5f);
		Ground(4.5f, 5.5f, 2.5f);
		s.chains.CreateChain(V(0, 20, 0));
		Assert.Empty(Chains());
	}

	[Fact]
	public void ChainCollidersFollowTheAirbornePlayer()
	{
		var s = RunScene.Build();
		s.restart.Play();
		Host.Run(1f);
		Vector3 p = s.player.transform.position;
		var c = new GameObject("MeshPiece").AddComponent<Chain>();
		// The chain hangs 3 above the player and runs 39 ahead.
		c.Setup(p + new Vector3(1, 3, 0), p + new Vector3(40, 3, 0));
		var col = c.GetComponent<MeshCollider>();
		Input.Tap();
		// Waits up to 60 frames after the jump for the chain's collider to switch on, and by then
		// the player must be over 3 higher.
		for (int i = 0; i < 60 && !col.enabled; i++) Host.Frame();
		Assert.True(s.player.transform.position.y > p.y + 3);
		for (int i = 0; i < 60 && !PlayerController.onChain; i++) Host.Frame();
		Assert.True(col.enabled && PlayerController.onChain);
		Input.Tap();
		Host.Frame();
		Input.Tap();
		Host.Frame();
		// Two more taps take the player off the chain, and its collider switches off.
		Assert.False(col.enabled);
	}

	[Fact]
	public void ChainsBehindCameraAndOnRestartDestroyed()
	{
		var s = Level();
		Ground(-100, 300, 0);
		s.chains.Set("chanseToCreate", 100);
		// The second chain at x 0 is skipped as a repeat, so only two exist.
		foreach (float x in new float[] { 0, 0, 200 }) s.chains.CreateChain(V(x, x + 20, 0));
		Assert.Equal(2, Chains().Length);
		Cam(s, 100);
		Host.Run(5f);
		Assert.True(Chains().Single().rightPoint.x > 150);
		Restart.OnRestart?.Invoke();
		// A frame must pass because the chains are destroyed with a delay.
		Host.Frame();
		Assert.Empty(Chains());
	}

	[Fact]
	public void TreeGroupsAndRibsPlaced()
	{
		var s = Level();
		var g = Ground(0, 100, 1);
		g.transform.rotation = Quaternion.Euler(0, 0, 10);
		var e = Env(100, 100);
		Transform m = s.managers.transform;
		e.CreateTreeLocation(10, 30, 2);
		foreach (var (plan, z, order) in new[] { (0, -2f, 4), (1, 2f, -2) })
		{
			var t = Kids(m.GetChild(plan), "TreeGroup").Single();
			// One group in each of two plans, at the midpoint x 20 and y 2, with z −2/+2 and
			// sorting 4/−2.
			Near(new Vector3(20, 2, z), t.position);
			Assert.Equal(order, t.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder);
		}
		e.CreateRibsLocation(0, 10, 1);
		var r = Kids(m, "Ribs").Single();
		Assert.Equal(5, r.position.x, 3);
		// A ray from 9 above must meet the 10° ground at the ribs' own position, showing they sit
		// on the slope and share its up.
		Physics.Raycast(r.position + Vector3.up * 9, Vector3.down, out RaycastHit h);
		Near(h.point, r.position);
		Near(g.transform.up, r.up);
	}

	[Fact]
	public void SceneryChancesFlagsAndCollector()
	{
		var s = Level();
		Ground(0, 100, 1);
		Transform m = s.managers.transform;
		int Trees() => Kids(m.GetChild(0), "TreeGroup").Count;
		int Ribs() => Kids(m, "Ribs").Count;
		var e = Env(0, 0);
		e.CreateTreeLocation(10, 30, 2);
		e.CreateRibsLocation(0, 100, 1);
		// Env returns the same generator as e, so e now has chances of 100 with both blocks set.
		Env(100, 100).blockGenerateRibs = e.blockCreateTrees = true;
		e.CreateRibsLocation(0, 100, 1);
		e.CreateTreeLocation(10, 30, 2);
		// One tree call clears blockCreateTrees, while the ribs block stays set.
		Assert.Equal((0, 0, false), (Trees(), Ribs(), e.blockCreateTrees));
		e.CreateTreeLocation(10, 30, 2);
		e.CreateRibsLocation(0, 100, 1);
		Assert.Equal((1, 0), (Trees(), Ribs()));
		e.blockGenerateRibs = false;
		for (int i = 0; i < 3; i++) e.CreateRibsLocation(0, 100, 1);
		// Three tries make two ribs.
		Assert.Equal(2, Ribs());
		Cam(s, 116);
		// With the left edge at 116, every ribs object on 0..100 is freed within 1.1 s.
		Host.Run(1.1f);
		Assert.Equal(0, Ribs());
		e.CreateRibsLocation(0, 100, 1);
		Restart.OnRestart?.Invoke();
		Assert.Equal(0, Ribs());
	}

	[Fact]
	public void TreeRowsPlacedAndFreed()
	{
		var cam = MainCamera();
		Transform pool = new GameObject("Pool").transform, plan = new GameObject("Plan").transform;
		plan.position = new Vector3(0, 0, 3);
		var t = Wake(Add<TreeGenerator>().Set("treePrefs", new[] { Host.Prefab("Tree") }).Set("firstPlanParent", plan).Set("poolParent", pool).Set("poolCount", 12).Set("minTreeLocationLenth", 45f).Set("maxTreeLocationLenth", 45f));
		t.CreateTreeLocation(0, 40, 1);
		Host.Run(0.5f);
		var trees = Kids(plan, "Tree");
		var xs = Xs(trees);
		// A centred row of 45 kept 5 inside 0..40, a tree every 3-5, one random height.
		Assert.Equal(5, xs[0]);
		Assert.InRange(xs[^1], 30, 35);
		for (int i = 1; i < xs.Length; i++) Assert.InRange(xs[i] - xs[i - 1], 3, 5);
		Assert.Single(trees.Select(x => x.position.y).Distinct());
		Assert.InRange(trees[0].position.y, -4, 6);
		Assert.Equal(3f, trees[0].position.z);
		Restart.OnRestart?.Invoke();
		// Restart hands all 12 trees back to the pool.
		Assert.Equal((0, 12), (plan.childCount, pool.childCount));
		t.CreateTreeLocation(0, 40, 1);
		Host.Run(0.5f);
		// Same left-edge form as W with 5 in place of 8, so the left edge is 56, past every tree
		// of the row.
		cam.transform.position = new Vector3(56 + 5 * 16f / 9f, 0, -10);
		Host.Run(2.1f);
		Assert.Equal((0, 12), (plan.childCount, pool.childCount));
		// A dry pool ends a row without blocking the next one once trees are free.
		var one = Wake(Add<TreeGenerator>().Set("treePrefs", new[] { Host.Prefab("Tree") }).Set("firstPlanParent", plan).Set("poolParent", pool));
		one.CreateTreeLocation(0, 40, 1); one.CreateTreeLocation(0, 40, 1);
		Restart.OnRestart?.Invoke();
		one.CreateTreeLocation(0, 40, 1);
		// After the restart frees the trees, the next row builds one tree under plan.
		Assert.Equal(1, plan.childCount);
	}

	[Fact]
	public void FirstPlanObjectsAndOutsideCameraFreed()
	{
		var cam = MainCamera(1 + 5 * 16f / 9f);
		var f = Wake(Add<FirstPlanObjectsGenerator>());
		f.chanceToCreate = 100;
		f.firstPlanPref = Host.Prefab("Bush");
		f.CreateFirstPlanObj(Vector3.zero);
		f.CreateFirstPlanObj(new Vector3(5, 0, 0));
		var d = Wake(Add<DisableOutsideCamera>());
		d.halfWidth = 2;
		// The DisableOutsideCamera object at x 0 has halfWidth 2.
		Host.Run(3f);
		Assert.Equal(new float[] { 0, 5 }, Xs(Kids(f.transform, "Bush")));
		Assert.Equal(-10f, f.transform.GetChild(0).position.y);
		Assert.True(d.gameObject.activeSelf);
		// Moved to left edge 12 by the same form: the bush at 0 is freed, the one at 5 stays, and
		// the checker switches itself off.
		cam.transform.position = new Vector3(12 + 5 * 16f / 9f, 0, -10);
		Host.Run(3f);
		Assert.Equal(new float[] { 5 }, Xs(Kids(f.transform, "Bush")));
		Assert.False(d.gameObject.activeSelf);
		d.gameObject.SetActive(true);
		// Restart switches the checker off again.
		Restart.OnRestart?.Invoke();
		Assert.False(d.gameObject.activeSelf);
	}
}
