/*
 * Drives a fully built run scene, plus smaller hand-made setups, through scoring, skull coins,
 * objectives, restart and continue, camera zoom and anchors, and traps. Play builds the scene,
 * starts the run and advances time. Kill drops the player to its death. On lists only the active
 * children of a component, which is how pooled coins, obstacles and lets that are currently in use
 * are counted. The skull totals kept by SkullManager, its shared values and the "SKULLS"
 * preference are expected to agree after every save.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : World
{
    /// <summary>
    /// The returned scene gives the tests its player, restart, camera and shared values.
    /// </summary>
    static RunScene Play(float t) { var s = RunScene.Build(); s.restart.Play(); Host.Run(t); return s; }
    // Drops the running player below the ground: it dies next frame.
    static void Kill(RunScene s) { s.player.transform.position += Vector3.down * 30f; Host.Frame(); }
    /// <summary>
    /// Positions only need to match within 0.01, and the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) { Assert.True(Vector3.Distance(a, b) < 0.01f, a + " vs " + b); }
    static GameObject Box(float x0, float x1, float y, string name) { var g = Ground(x0, x1, y); g.name = name; return g; }
    /// <summary>
    /// Inactive children are skipped, because pooled objects stay parented while disabled.
    /// </summary>
    static Transform[] On(Component c) { return Enumerable.Range(0, c.transform.childCount).Select(c.transform.GetChild).Where(t => t.gameObject.activeSelf).ToArray(); }

    [Fact]
    public void Scoring_SaltoScoredAfterCooldownAndDeathConvertsRun()
    {
        var s = Play(1f);
        // Two taps 0.2 seconds apart perform a salto.
        Input.Tap(); Host.Run(0.2f);
        Input.Tap(); Host.Run(0.6f);
        // The trick is not scored until its cooldown passes; 2.8 seconds after the first tap it is
        // worth 10.
        Assert.Equal(0, Score.score);
        Host.Run(2f);
        Assert.Equal(10, Score.score);
        Kill(s);
        // On death, the run converts into skulls: session coins, plus 1 for a score of 10 (80
        // gives 8 in the next test), plus the distance divided by 5 in integer arithmetic.
        int run = SkullManager.sessionSkulls + 1 + s.playerController.GetDistance() / 5;
        Assert.Equal(run, s.totalSession.value);
        Assert.Equal(run, SkullManager.totalSkulls);
        Assert.Equal(run, PlayerPrefs.GetInt("SKULLS"));
    }

    [Fact]
    public void Scoring_TrickRulesChainHoldDeathDropAndDoubleSkulls()
    {
        var s = RunScene.Build();
        Host.Frame();
        var sc = Score.instance;
        var combo = ObjectiveManager.objectives[1];
        // The trick value 9 and the first salto leave the combo objective at 0. Only the chain
        // followed by a salto without the flag advances it to 1.
        sc.TrickDone((TrickType)9);
        sc.TrickDone(TrickType.Salto);
        Assert.Equal(0, combo.curState);
        sc.TrickDone(TrickType.Chain);
        sc.TrickDone(TrickType.Salto, false);
        Assert.Equal(1, combo.curState);
        PlayerController.onChain = true;
        // While onChain is set, pending tricks are held for four seconds without being scored.
        Host.Run(4f);
        Assert.Equal(0, Score.score);
        PlayerController.onChain = false;
        Host.Run(1.6f);
        Assert.Equal(80, Score.score); // (10+20+10) x 2
        s.restart.Play(); Host.Run(0.5f);
        sc.TrickDone(TrickType.Chain);
        Kill(s);
        // A chain trick performed just before death is dropped, so the score stays at 80.
        Host.Run(2f);
        Assert.Equal(80, Score.score);
        int run = s.totalSession.value;
        Assert.Equal(SkullManager.sessionSkulls + 8 + s.playerController.GetDistance() / 5, run);
        // DoubleSkulls returns twice the run's skulls and saves that doubled total.
        Assert.Equal(2 * run, Score.DoubleSkulls());
        Assert.Equal(2 * run, SkullManager.totalSkulls);
        Assert.Equal(2 * run, PlayerPrefs.GetInt("SKULLS"));
    }

    [Fact]
    public void SkullCoins_PickedUpWhileRunningSavedAndLoadedNextRun()
    {
        var s = Play(6f);
        int n = SkullManager.sessionSkulls;
        // Six seconds of running are expected to collect at least two coins. The shared session
        // value mirrors the static count.
        Assert.True(n >= 2, "coins " + n);
        Assert.Equal(n, SkullManager.instance.sessionSkullsShared.value);
        Kill(s);
        int saved = SkullManager.totalSkulls;
        // On death the saved total must exceed the session coins, since the distance is added as
        // well.
        Assert.True(saved > n);
        Host.Reset();
        // A fresh scene loads the saved total and starts the session count at zero.
        RunScene.Build();
        Assert.Equal(saved, SkullManager.totalSkulls);
        Assert.Equal(saved, SkullManager.instance.totalSkullsShared.value);
        Assert.Equal(0, SkullManager.sessionSkulls);
    }

    [Fact]
    public void SkullCoins_RaycasterPlacesOverGroundAheadSpendAndHardReset()
    {
        PlayerPrefs.SetInt("SKULLS", 30);
        var m = Add<SkullManager>();
        m.totalSkullsShared = Int(); m.sessionSkullsShared = Int();
        var pool = Wake(Add<SkullsPool>().Set("skullPerf", Host.Prefab("Coin")).Set("poolCount", 3));
        Wake(m);
        var ps = Add<PlayerState>("P");
        // The 99-second work periods keep the raycaster from acting again within the one-second
        // runs below. Placements therefore come only from the moments the test sets up.
        ps.gameObject.AddComponent<SkullCoinRaycaster>().Set("minWorkPeriod", 99f).Set("maxWorkPeriod", 99f).mask = Physics.DefaultRaycastLayers;
        ps.transform.position = new Vector3(0f, 5f, 0f);
        Wake(ps);
        Ground(-5f, 5f, 0f);
        var ahead = Ground(-5f, 5f, 3f);
        ahead.GetComponent<BoxCollider>().size = new Vector3(10f, 1f, 4f);
        ahead.transform.position = new Vector3(0f, 2.5f, 5f);
        Host.Run(1f);
        Assert.Empty(On(pool));
        // Coins are placed only while the player is running, and switching to running places one
        // straight away.
        ps.state = PlayerActualState.Running;
        var coin = Assert.Single(On(pool));
        // With the player at y 5 over this setup, the coin is expected at y 4.
        Near(new Vector3(0f, 4f, 0f), coin.position);
        coin.gameObject.SetActive(false);
        ps.transform.position = new Vector3(20f, 5f, 0f);
        // A box renamed IgnoreRaycast yields no coin.
        Box(15f, 25f, 0f, "IgnoreRaycast");
        Host.Run(1f);
        Assert.Empty(On(pool));
        ps.transform.position = new Vector3(40f, 5f, 0f);
        var g = Ground(35f, 45f, 1f);
        g.GetComponent<BoxCollider>().size = new Vector3(10f, 1f, 1f);
        g.transform.position = new Vector3(40f, 0.5f, 0f);
        Host.Run(1f);
        // Over a ground box whose top is at y 1, the coin is expected at y 2.
        Near(new Vector3(40f, 2f, 0f), Assert.Single(On(pool)).position);

        Assert.Equal(30, m.totalSkullsShared.value);
        // Spending more than the total fails and changes nothing. Spending exactly the total
        // empties it, and that result is saved.
        Assert.False(m.SpendSkulls(31));
        Assert.Equal(30, m.totalSkullsShared.value);
        Assert.True(m.SpendSkulls(30));
        Assert.Equal(0, m.totalSkullsShared.value);
        Assert.Equal(0, PlayerPrefs.GetInt("SKULLS"));
        SkullManager.Save(9);
        // A hard reset clears the static total, the shared value and the preference, even though 9
        // was saved just before.
        Wake(Add<HardReset>()).DoHardReset();
        Assert.Equal(0, SkullManager.totalSkulls);
        Assert.Equal(0, m.totalSkullsShared.value);
        Assert.Equal(0, PlayerPrefs.GetInt("SKULLS"));
    }

    [Fact]
    public void Objectives_CoinsProgressCompleteOnceAndAward()
    {
        RunScene.Build();
        var o = ObjectiveManager.objectives;
        SkullManager.instance.SetActualSkulls(5);
        // Adding skulls advances the coin objective by the amount added but does not change the
        // saved total.
        SkullManager.instance.AddSkulls(4);
        Assert.Equal(4, o[0].curState);
        Assert.False(o[0].complete);
        Assert.Equal(5, SkullManager.totalSkulls);
        SkullManager.instance.AddSkulls(7);
        // Reaching 11 (4 + 7) completes the objective. The saved total goes from 5 to 55, so the
        // award is 50, and the session value is expected at 55 + 11.
        Assert.True(o[0].complete);
        Assert.Equal(55, SkullManager.totalSkulls);
        Assert.Equal(55, PlayerPrefs.GetInt("SKULLS"));
        Assert.Equal(55 + 11, SkullManager.instance.sessionSkullsShared.value);
        SkullManager.instance.AddSkulls(20);
        // A completed objective stops counting and awards nothing more. The combo objective is
        // untouched.
        Assert.Equal(11, o[0].curState);
        Assert.Equal(55, SkullManager.totalSkulls);
        Assert.Equal(0, o[1].curState);
    }

    [Fact]
    public void Lifecycle_PlayThenResetPutsEverythingBack()
    {
        var s = RunScene.Build();
        var music = s.managers.GetComponent<MusicManager>();
        // The game track gets a clip so that isPlaying can be checked after Play.
        music.gameSource.clip = new AudioClip();
        s.restart.Play();
        Host.Frame();
        Assert.Equal(PlayerActualState.Running, s.playerController.playerState.state);
        Assert.Equal(GameState.Running, GameManager.state);
        Assert.True(s.cam.GetComponent<CameraFollow>().enabled);
        Assert.True(SoundManager.instance.source.isPlaying);
        Assert.True(music.gameSource.isPlaying);
        Host.Run(3f);
        var terrain = s.restart.EndlessTerrain;
        // Reset is expected to undo the run: the player and camera return to their start
        // positions, follow is off, states go back to preparing, shared counters are zeroed, and
        // the old terrain object is replaced by a new one.
        s.restart.Reset();
        Host.Run(0.1f);
        Near(new Vector3(0f, 4f, 0f), s.player.transform.position);
        Near(new Vector3(0f, 4f, -10f), s.cam.transform.position);
        Assert.False(s.cam.GetComponent<CameraFollow>().enabled);
        Assert.Equal(PlayerActualState.Preparing, s.playerController.playerState.state);
        Assert.Equal(GameState.Prepare, GameManager.state);
        Assert.Equal(0, s.distance.value); // OnRestart subscribers
        Assert.Equal(0, SkullManager.sessionSkulls);
        Assert.True(terrain == null);
        Assert.NotNull(s.restart.EndlessTerrain.GetComponent<TerrainDisplayer>());
    }

    [Fact]
    public void Lifecycle_ContinueAdMovesPlayerToSafeGroundAhead()
    {
        var s = Play(2f);
        Kill(s);
        // The ghost shown on death is hidden by the continue.
        Assert.True(s.ghost.activeSelf);
        var p = s.player.transform;
        float x = p.position.x;
        p.position = new Vector3(x, 5f, 0f);
        // Ahead of the player lie a bridge, a death collider, a precipice and then plain ground
        // starting at x + 6.5. The continue must skip the first three and land at x + 7 on the
        // plain ground.
        Ground(x - 0.5f, x + 2.5f, 10f).tag = "Bridge";
        Box(x + 2.5f, x + 4.5f, 10f, "DeathCollider");
        Ground(x + 4.5f, x + 6.5f, 10f).tag = "Precipice";
        Ground(x + 6.5f, x + 12f, 10f);
        LetGenerator.CreateLet(new Vector3(x + 9f, 10f, 0f), Landscape.Plain);
        LetGenerator.CreateLet(new Vector3(x + 200f, 10f, 0f), Landscape.Plain);
        SkullsPool.SetSkull(new Vector3(x + 50f, 5f, 0f));
        ADSManager.instance.ShowUnskippedVideo(ADSAwardType.Continue);
        Assert.False(s.ghost.activeSelf);
        // Skull coins are cleared from the pool by the continue.
        Assert.DoesNotContain(On(SkullsPool.instance), t => t.CompareTag("Skull"));
        Near(new Vector3(x + 7f, 10.7f, 0f), p.position);
        Host.Frame();
        var lets = On(LetGenerator.instance);
        // After one frame, a let near the landing spot is gone, while one far ahead at x + 200
        // remains.
        Assert.DoesNotContain(lets, t => t.position.x == x + 9f);
        Assert.Contains(lets, t => t.position.x == x + 200f);
        Host.Run(0.45f);
        // The player waits in preparing for about half a second before running again.
        Assert.Equal(PlayerActualState.Preparing, s.playerController.playerState.state);
        Host.Run(0.1f);
        Assert.Equal(PlayerActualState.Running, s.playerController.playerState.state);
        Assert.Equal(GameState.Running, GameManager.state);
        Assert.False(s.restart.gameOverScreen.gameObject.activeSelf);
        Assert.True(s.restart.gameScreen.gameObject.activeSelf);
    }

    static (Camera, CameraSizeRaycaster) Zoom()
    {
        var cam = MainCamera();
        cam.orthographicSize = 8f;
        // The camera starts at size 8 with a maximum of 12. The flat ground at x 100 to 110 is the
        // neutral spot that lets the size relax back to 8.
        Wake(Add<CameraSize>().Set("maxSize", 12f).Set("smoothing", 6f));
        var r = Wake(Add<CameraSizeRaycaster>("P"));
        Ground(100f, 110f, 0f);
        return (cam, r);
    }

    static void Over(CameraSizeRaycaster r, float x, float t) { r.transform.position = new Vector3(x, 5f, 0f); Host.Run(t); }

    [Fact]
    public void Camera_ZoomsOutOnSteepGroundHoldsAndReturns()
    {
        var (cam, r) = Zoom();
        // Ground tilted 40° zooms the camera out to its maximum of 12 within four seconds.
        Ground(-3f, 3f, 0f).transform.eulerAngles = new Vector3(0f, 0f, 40f);
        Over(r, 0f, 4f);
        Assert.InRange(cam.orthographicSize, 11.9f, 12f);
        Over(r, 105f, 4f);
        Assert.InRange(cam.orthographicSize, 8f, 8.1f);
    }

    [Fact]
    public void Camera_ExtraOnWallsBridgesAndGolemsOtherNamesNot()
    {
        var (cam, r) = Zoom();
        Ground(-3f, 3f, 0f).transform.eulerAngles = new Vector3(0f, 0f, -50f);
        Over(r, 0f, 2f);
        // A −50° slope reaches 16, which is above maxSize, so this case adds extra beyond the
        // normal limit.
        Assert.InRange(cam.orthographicSize, 15.9f, 16f);
        Over(r, 105f, 4f);
        Box(20f, 30f, 0f, "Rock");
        Over(r, 25f, 2f);
        // A box named Rock counts as ordinary flat ground and causes no zoom.
        Assert.InRange(cam.orthographicSize, 8f, 8.1f);
        float x = 40f;
        foreach (var n in new[] { "BridgeDetectCollider", "GolemDetectCollider" })
        {
            Box(x, x + 10f, 0f, n);
            Over(r, x + 5f, 2f);
            x += 20f;
            // Bridge and golem detect colliders each zoom out to 12, and the size returns to 8
            // over the neutral ground.
            Assert.InRange(cam.orthographicSize, 11.9f, 12f);
            Over(r, 105f, 4f);
            Assert.InRange(cam.orthographicSize, 8f, 8.1f);
        }
    }

    [Fact]
    public void Camera_AnchorChaseAndFollowTriggerOnlyForMainPlayer()
    {
        var cam = MainCamera();
        cam.orthographicSize = 8f;
        var a = Add<CameraAnchor>();
        a.x = 1f;
        Wake(a);
        var chase = Wake(Add<ChaseCamera>());
        Host.Run(1f);
        // At orthographic size 8 and 16:9, the half width is 8 × 16 / 9 ≈ 14.22. With x = 1, the
        // anchor is expected at that x and at y −8.
        Near(new Vector3(8f * 16f / 9f, -8f, -1f), a.transform.position);
        Near(new Vector3(20f, 0f, 0f), chase.transform.position);
        var follow = cam.gameObject.AddComponent<CameraFollow>();
        follow.target = chase.transform;
        follow.enabled = false;
        var trigger = Add<StartFollowTrigger>("Trigger");
        trigger.follow = follow;
        trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        trigger.transform.position = Vector3.up * 50f;
        Wake(trigger);
        var other = new GameObject("Player");
        other.AddComponent<BoxCollider>();
        other.transform.position = Vector3.up * 50f;
        // An object named "Player" inside the trigger does not start following.
        Host.Frame();
        Assert.False(follow.enabled);
        other.name = "MainPlayer";
        // Moving out and back in makes the renamed "MainPlayer" enter the trigger again, and that
        // enables follow.
        other.transform.position = Vector3.up * 60f; Host.Frame();
        other.transform.position = Vector3.up * 50f; Host.Frame();
        Assert.True(follow.enabled);
    }

    static Animator Trap(Vector3 at, out LetShotActivator trap)
    {
        trap = Add<LetShotActivator>("Trap");
        var box = trap.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The tall, narrow trigger spans any height the player runs at, so only x decides whether
        // the player is inside.
        box.size = new Vector3(4f, 100f, 4f);
        trap.transform.position = at;
        var anim = trap.gameObject.AddComponent<Animator>();
        Wake(trap.Set("anim", anim));
        return anim;
    }

    [Fact]
    public void Trap_ActiveWhileRunningPlayerInside()
    {
        var s = Play(0.5f);
        var anim = Trap(new Vector3(20f, 0f, 0f), out _);
        Host.Run(0.5f);
        // At 0.5 seconds the player has not reached the trap at x 20, at 1.15 seconds it is
        // inside, and by 1.65 seconds it has passed and the trap has switched off.
        Assert.False(anim.GetBool("activate"));
        Host.Run(0.65f);
        Assert.True(anim.GetBool("activate"), "x " + s.player.transform.position.x);
        Host.Run(0.5f);
        Assert.False(anim.GetBool("activate"));
    }

    [Fact]
    public void Trap_IgnoresOthersClearsOnDeathAndDisable()
    {
        var s = Play(0.5f);
        var p = s.player.transform;
        var anim = Trap(p.position + Vector3.right * 30f, out var trap);
        Host.Frame(); // terrain and other colliders inside
        Assert.False(anim.GetBool("activate"));
        trap.transform.position = p.position; Host.Frame();
        Assert.True(anim.GetBool("activate"));
        Kill(s); // still inside
        // Death clears the trap flag even though the player is still inside the trigger.
        Assert.False(anim.GetBool("activate"));
        p.position += Vector3.right * 10f; Host.Frame();
        p.position -= Vector3.right * 10f; Host.Frame();
        // Leaving and re-entering sets the flag again. Disabling the trap clears it immediately,
        // without a frame.
        Assert.True(anim.GetBool("activate"));
        trap.enabled = false;
        Assert.False(anim.GetBool("activate"));
    }
}
