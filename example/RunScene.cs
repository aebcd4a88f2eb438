/*
 * Builds the test scene in code: placeholder prefabs, the camera, the player and a Managers object
 * that carries every manager, each given its inspector values directly, all under a root that
 * stays inactive until the end. Static helpers make tagged prefabs, child objects and rule and
 * difficulty entries. Build returns the instance holding the parts Program drives and watches: the
 * player, Restart, Bridge and the shared distance and session counters.
 */
using UnityEngine;

/// <summary>
/// The run scene "Skeleton_Run" as the scene holds it: the main camera, the player and the managers,
/// with blank placeholder prefabs under the inactive prefab root and inspector values as plain numbers.
/// Everything is built under an inactive root and woken at once, as Unity wakes a loaded scene.
/// </summary>
public class RunScene
{
    public GameObject root, cam, player, managers, ghost;
    public PlayerController playerController;
    public Restart restart;
    public Bridge bridge;
    public ChainsGenerator chains;
    public MeshRuleController rules;
    public LetGenDifficlutyControl difficulty;
    public IntegerVariable distance, totalSession;

    /// <summary>
    /// The tag is what checks such as PlayerController's CompareTag("Skull") trigger test match on.
    /// </summary>
    static GameObject Pref(string name, string tag = "Untagged")
    {
        GameObject go = Host.Prefab(name);
        go.tag = tag;
        return go;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static IntegerVariable Int() { return ScriptableObject.CreateInstance<IntegerVariable>(); }

    /// <summary>
    /// Every landscape gets the same ranges: terrain height 0 to 2 and length 40 to 70.
    /// </summary>
    static MeshRuleController.MeshRule Rule(Landscape landscape)
    {
        return new MeshRuleController.MeshRule { landscape = landscape, minTerrainHeight = 0f, maxTerrainHeight = 2f, minTerrainLength = 40f, maxTerrainLength = 70f };
    }

    static LetGenDifficlutyControl.LetTypesOfDifficulty Difficulty(float start, params MeshRuleController.MeshDistance[] gaps)
    {
        return new LetGenDifficlutyControl.LetTypesOfDifficulty { startDistance = start, meshDistances = gaps, minLetDistance = 15f, maxLetDistance = 25f };
    }

    /// <summary>
    /// The length sets how many 2-wide planks BridgeController lays to the left of its pivot: 8
    /// gives 4 planks, 20 gives 10.
    /// </summary>
    static GameObject BridgePref(string name, float length)
    {
        GameObject go = Pref(name, "Bridge");
        go.AddComponent<BridgeController>().length = length;
        return go;
    }

    public static RunScene Build()
    {
        RunScene s = new RunScene();
        s.root = new GameObject("Skeleton_Run");
        // Deactivated first, so no Awake or OnEnable runs while the fields below are still being
        // filled; the SetActive(true) at the end wakes them with every reference in place.
        s.root.SetActive(false);

        // Prefabs: blank placeholders.
        GameObject skull = Pref("SkullCoin", "Skull");
        // A trigger, so the player's OnTriggerEnter collects the coin instead of colliding with
        // it, and layer 2 (Ignore Raycast) lets the ground ray pass through coins.
        skull.AddComponent<BoxCollider>().isTrigger = true;
        skull.layer = 2;
        GameObject plank = Pref("Plank", "Bridge");
        plank.AddComponent<Plank>().worldWidth = 2f;
        BoxCollider plankBox = plank.AddComponent<BoxCollider>();
        // Two units wide to match worldWidth. With height 0.5 centred at y -0.25, the top face
        // lies at the plank's pivot height; in z it spans -3 to 9.
        plankBox.size = new Vector3(2f, 0.5f, 12f);
        plankBox.center = new Vector3(0f, -0.25f, 3f);
        GameObject treeGroup = Pref("TreeGroup");
        treeGroup.AddComponent<UnityEngine.Rendering.SortingGroup>();
        treeGroup.AddComponent<DisableOutsideCamera>().halfWidth = 10f;
        Child(treeGroup, "Sprite", Vector3.zero).AddComponent<SpriteRenderer>();
        GameObject terrain = Pref("EndlessTerrain");
        terrain.AddComponent<TerrainDisplayer>();

        // Main camera.
        s.cam = Child(s.root, "Main Camera", new Vector3(0f, 4f, -10f));
        // The camera sits at (0, 4, -10) and the player at (0, 4, 0), so CameraFollow's Start
        // records an offset of (0, 0, -10).
        s.cam.tag = "MainCamera";
        s.cam.AddComponent<Camera>().orthographicSize = 8f;
        GameObject camStart = Child(s.root, "CamStartPoint", s.cam.transform.position);

        // The player.
        s.player = Child(s.root, "MainPlayer", new Vector3(0f, 4f, 0f));
        s.player.tag = "Player";
        // Ignore Raycast: the ground rays pass through the player and the coins.
        s.player.layer = 2;
        GameObject playerStart = Child(s.root, "PlayerStartPoint", s.player.transform.position);
        BoxCollider body = s.player.AddComponent<BoxCollider>();
        body.size = new Vector3(1f, 2f, 1f);
        body.center = new Vector3(0f, 1f, 0f);
        GameObject skin = Child(s.player, "Skin", Vector3.zero);
        // Turned 90 degrees about y; the salto spins x while keeping this 90 and restores (0, 90,
        // 0) when it ends.
        skin.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        GameObject alive = Child(skin, "Alive", Vector3.zero);
        GameObject dead = Child(skin, "Dead", Vector3.zero);
        dead.SetActive(false);
        PlayerState state = s.player.AddComponent<PlayerState>();
        s.playerController = s.player.AddComponent<PlayerController>();
        s.playerController.playerState = state;
        s.playerController.skin = skin.transform;
        // With gravity left at 30, a jump from flat ground rises 16²/(2·30) ≈ 4.3 units and lasts
        // 2·16/30 ≈ 1.07 s, covering about 12.8 units at speed 12.
        s.playerController.speed = 12f;
        s.playerController.jumpSpeed = 16f;
        // The ground ray starts 2.5 above the pivot, so while grounded the player steps up ledges
        // up to 2.5 high.
        s.playerController.rayHeight = 2.5f;
        // The default layers leave out Ignore Raycast, which is why the player and the coins sit
        // on layer 2.
        s.playerController.groundMask = Physics.DefaultRaycastLayers;
        // The chain search looks at the chains' "Physic" copies, 5 deeper in z.
        Child(s.player, "ChainSearch", new Vector3(0f, 0f, 5f)).AddComponent<ChainSearcher>();
        s.player.AddComponent<SkullCoinRaycaster>().mask = Physics.DefaultRaycastLayers;
        s.player.AddComponent<CameraSizeRaycaster>();
        Death death = s.player.AddComponent<Death>();
        death.aliveSkin = alive;
        death.deadSkin = dead;

        CameraFollow follow = s.cam.AddComponent<CameraFollow>();
        follow.target = s.player.transform;
        follow.smoothing = 8f;
        // Starts disabled, so neither Start nor LateUpdate runs and the camera stays still until
        // something enables it.
        follow.enabled = false;
        s.cam.AddComponent<CameraSize>().Set("maxSize", 12f);

        // Managers.
        GameObject m = s.managers = Child(s.root, "Managers", Vector3.zero);
        // Set fills the serialized field of that name and returns the component, so calls chain
        // and keep the component's type, as the assignment to s.bridge shows.
        m.AddComponent<GameManager>().Set("m_playerController", s.playerController);
        TricksPool tricks = m.AddComponent<TricksPool>();
        tricks.tricks = new[] { new Trick { type = TrickType.Salto, score = 10 }, new Trick { type = TrickType.Chain, score = 20 } };
        s.distance = Int();
        s.totalSession = Int();
        m.AddComponent<Score>().Set("m_tricksPool", tricks).Set("comboCooldown", 1.5f).Set("distance", s.distance)
            .Set("distanceRecord", Int()).Set("comboScore", Int()).Set("combo", Int()).Set("totalSession", s.totalSession);
        SkullManager skulls = m.AddComponent<SkullManager>();
        skulls.totalSkullsShared = Int();
        skulls.sessionSkullsShared = Int();

        s.rules = m.AddComponent<MeshRuleController>();
        s.rules.rules = new[] { Rule(Landscape.Mountain), Rule(Landscape.Plain) };
        s.rules.m_smallDistance = 8f;
        s.rules.m_mediumDistance = 14f;
        s.rules.m_largeDistance = 20f;
        s.difficulty = m.AddComponent<LetGenDifficlutyControl>();
        // LetGenDifficlutyControl keeps the last entry whose start distance has been reached: at
        // distance 299 it is the first, and from 300 the second, which allows only Jump and Large
        // gaps.
        s.difficulty.difficulties = new[]
        {
            Difficulty(0f, MeshRuleController.MeshDistance.Small, MeshRuleController.MeshDistance.Null, MeshRuleController.MeshDistance.Medium, MeshRuleController.MeshDistance.Jump),
            Difficulty(300f, MeshRuleController.MeshDistance.Jump, MeshRuleController.MeshDistance.Large),
        };
        // Each landscape has its own Let prefab, so a poolCount of 8 gives 8 lets per landscape.
        m.AddComponent<LetGenerator>().Set("m_settings", new LetGenerator.Settings { sideIndent = 5f }).Set("letPrefabs", new[]
        {
            new LetGenerator.LandscapeLets { landscape = Landscape.Mountain, prefabs = new[] { Pref("Let") } },
            new LetGenerator.LandscapeLets { landscape = Landscape.Plain, prefabs = new[] { Pref("Let") } },
        }).Set("poolCount", 8);

        PrecipiceManager precipices = m.AddComponent<PrecipiceManager>();
        precipices.precipicePrefs = new[] { Pref("Precipice", "Precipice") };
        m.AddComponent<MeshAsyncWorker>();
        GameObject firstPlan = Child(m, "FirstPlan", Vector3.zero), thirdPlan = Child(m, "ThirdPlan", Vector3.zero);
        Child(m, "SkullsPool", Vector3.zero).AddComponent<SkullsPool>().Set("skullPerf", skull).Set("poolCount", 20);
        TreeGroupPool treeGroups = m.AddComponent<TreeGroupPool>();
        treeGroups.sprites = new[] { new Sprite() };
        treeGroups.treeGroupPref = treeGroup;
        treeGroups.poolCount = 6;
        RibsGenerator ribs = m.AddComponent<RibsGenerator>().Set("ribsPref", Pref("Ribs"));
        GameObject bridges = Child(m, "Bridges", Vector3.zero);
        // With 2-wide planks, lengths 12, 8, 14 and 20 take 6, 4, 7 and 10 planks. The pool of 30
        // planks caps how many can be laid at once, and BridgeController stops early when none is
        // free.
        s.bridge = bridges.AddComponent<Bridge>().Set("invisibleBridge", BridgePref("InvisibleBridge", 12f))
            .Set("smallBridge", BridgePref("SmallBridge", 8f)).Set("mediumBridge", BridgePref("MediumBridge", 14f))
            .Set("largeBridge", BridgePref("LargeBridge", 20f)).Set("parent", bridges.transform).Set("warningPlankPref", Pref("WarningPlank"));
        bridges.GetComponent<PlankPool>().Set("poolParent", bridges.transform).Set("poolCount", 30).Set("plankPrefs", new[] { plank });
        EnvironmentGenerator environment = m.AddComponent<EnvironmentGenerator>().Set("ribsGenerator", ribs).Set("bridge", s.bridge)
            .Set("firstPlanParent", firstPlan.transform).Set("thirdPlanParent", thirdPlan.transform).Set("treeGenerators", new TreeGenerator[0]);
        s.chains = m.AddComponent<ChainsGenerator>().Set("m_chainMaterial", new Material(Shader.Find("Standard")));
        m.AddComponent<Link_Skeleton>().Set("m_precipiceManager", precipices).Set("m_environmentGenerator", environment).Set("m_chainsGenerator", s.chains);
        m.AddComponent<ObjectiveManager>().Set("m_objectives", new[]
        {
            new Objective { type = ObjectiveType.CollectSculls, howMuch = 10, award = 50 },
            new Objective { type = ObjectiveType.Combo, howMuch = 3, award = 100 },
        });
        m.AddComponent<InputCustom>();
        s.ghost = Child(s.root, "Ghost", Vector3.zero);
        s.ghost.SetActive(false);
        m.AddComponent<GhostManager>().ghost = s.ghost;
        m.AddComponent<MagnetRaycaster>().player = s.player.transform;
        MusicManager music = m.AddComponent<MusicManager>();
        music.menuSource = m.AddComponent<AudioSource>();
        music.gameSource = m.AddComponent<AudioSource>();
        music.menuSource.clip = new AudioClip { name = "MenuMusic", length = 120f };
        music.gameSource.clip = new AudioClip { name = "GameMusic", length = 120f };
        SoundManager sound = m.AddComponent<SoundManager>().Set("m_music", music);
        sound.source = m.AddComponent<AudioSource>();
        sound.clips = new[] { new AudioClip { name = "Jump" }, new AudioClip { name = "CoinHitWood" } };
        m.AddComponent<ADSManager>();

        s.restart = m.AddComponent<Restart>();
        s.restart.camStartPoint = camStart.transform;
        s.restart.playerStartPoint = playerStart.transform;
        s.restart.player = s.player.transform;
        s.restart.aliveSkin = alive;
        s.restart.deathScript = death;
        s.restart.EndlessTerrainPref = terrain;
        s.restart.EndlessTerrain = Object.Instantiate(terrain, s.root.transform);
        s.restart.mask = Physics.DefaultRaycastLayers;
        s.restart.gameScreen = Child(s.root, "GameScreen", Vector3.zero).AddComponent<UiScreen>();
        s.restart.gameOverScreen = Child(s.root, "GameOverScreen", Vector3.zero).AddComponent<UiScreen>();

        // Waking the root runs every component's Awake in one pass, as a loaded scene would; the
        // statics and singletons the managers share are set here.
        s.root.SetActive(true);
        return s;
    }
}
