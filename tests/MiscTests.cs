/*
 * Covers assorted scene behaviours, each test building its own objects: background block layers
 * fed from a shared pool, sprite-based endless backgrounds, parallax, music and sound playback,
 * cutscene skipping, Spine animation states, the colour picker, the material cache, the wheel
 * example and coin pickup. Layers and Block assemble a two-layer background, On and Near read
 * block x positions in order, and Out captures console text so that logged events can be counted.
 */
using System;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;
using static BackgroundBlockLayer;

public class MiscTests : World
{
    const float W = 80f / 9; // camera half width
    /// <summary>
    /// Records the argument of the last SetDragPoint or SetHue message it receives, so the colour
    /// picker tests can check what was sent and to whom.
    /// </summary>
    class Probe : MonoBehaviour { public object got; void SetDragPoint(Vector3 p) { got = p; } void SetHue(float h) { got = h; } }

    static GameObject Kid(Transform p, string n, float x = 0)
    {
        var g = new GameObject(n); g.transform.SetParent(p, false);
        g.transform.localPosition = Vector3.right * x;
        return g;
    }

    static string Out(Action a)
    {
        // The original writer is restored in finally, so a failing action cannot leave console
        // output redirected for later tests.
        var o = Console.Out; var w = new StringWriter(); Console.SetOut(w);
        try { a(); } finally { Console.SetOut(o); }
        return w + "";
    }

    static GameObject Block(BackgroundBlockLayer l)
    {
        var p = Host.Prefab(l + ""); var t = p.transform;
        // Each block prefab gets dressing children D at index 0 and T at index 1, edge points at x
        // −10 and +10, and a SpriteRenderer. The layer tests read those child indices and the
        // renderer.
        p.AddComponent<BackgroundBlock>().Set("layer", l).Set("doodah", Kid(t, "D")).Set("tree", Kid(t, "T"))
            .Set("leftPoint", Kid(t, "L", -10).transform).Set("rightPoint", Kid(t, "R", 10).transform)
            .Set("mountains", new[] { p.AddComponent<SpriteRenderer>() });
        return p;
    }

    // [back, middle] over one pool
    static BackgroundLayer[] Layers()
    {
        // A camera must exist before the pool and the layers wake. The frame at the end lets the
        // layers place their first blocks.
        MainCamera();
        Wake(Add<BackgroundPool>().Set("backPrefs", new[] { Block(Back) }).Set("middlePrefs", new[] { Block(Middle) }));
        var r = new[] { Back, Middle }.Select(l =>
        {
            // The material is named after its layer, so a test can tell which layer dressed a
            // block.
            var b = Add<BackgroundLayer>(l + "").Set("layer", l).Set("layerMaterial", new Material((Shader)null) { name = l + "" });
            b.transform.position = new Vector3(0, 3, 5);
            return Wake(b);
        }).ToArray();
        Host.Frame();
        return r;
    }

    /// <summary>
    /// Sorting by x makes index 0 the leftmost block, which Near and the recycling order check rely
    /// on.
    /// </summary>
    static BackgroundBlock[] On(Component c) { return c.GetComponentsInChildren<BackgroundBlock>().OrderBy(b => b.transform.position.x).ToArray(); }

    static void Near(Component layer, params float[] xs)
    {
        var b = On(layer);
        Assert.Equal(xs.Length, b.Length);
        // Compares to three decimal places, since the expected positions are derived from W.
        for (int i = 0; i < xs.Length; i++) Assert.Equal(xs[i], b[i].transform.position.x, 3);
    }

    [Fact]
    public void LayerRecyclesTheBlockLeavingTheView()
    {
        var l = Layers(); var mid = l[1];
        var b = On(mid);
        // The back layer's spacing differs from the middle layer's; the back blocks are scaled to
        // 0.6, as the next test checks.
        Near(l[0], 5 - W, W + 6);
        Near(mid, 5 - W, W + 10);
        Camera.main.transform.position = new Vector3(20, 0, -10);
        Host.Run(1.8f);
        // After the camera moves to x 20, the leftmost middle block has left the view and is moved
        // to the right end. The same two blocks therefore swap order instead of a new one being
        // created.
        Near(mid, W + 10, W + 30);
        Assert.Equal(new[] { b[1], b[0] }, On(mid));
        Camera.main.transform.position = new Vector3(0, 0, -10);
        // Restart with the camera back at 0 restores the original two positions.
        Restart.OnRestart();
        Near(mid, 5 - W, W + 10);
    }

    [Fact]
    public void BlocksTakeTheirLayersScaleDressingMaterial()
    {
        var l = Layers();
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(2, On(l[i]).Length);
            foreach (var b in On(l[i]))
            {
                var t = b.transform;
                Assert.StartsWith(l[i].name, b.name);
                // Back-layer blocks are expected at scale 0.6 with only the D child shown; middle
                // blocks are at scale 1 with only T shown. Both take their layer's material.
                Assert.Equal((l[i].name, i == 0 ? 0.6f : 1f, i == 0, i == 1),
                    (b.GetComponent<SpriteRenderer>().material.name, t.localScale.x, t.GetChild(0).gameObject.activeSelf, t.GetChild(1).gameObject.activeSelf));
            }
        }
    }

    [Fact]
    public void EndlessSpritesMoveLeftPartRightAndBackOnRestart()
    {
        var cam = MainCamera().transform;
        var mat = new Material((Shader)null);
        var skin = Host.Prefab("Skin"); skin.AddComponent<SpriteRenderer>();
        var piece = Host.Prefab("Piece"); var s = piece.AddComponent<BackgroundSkin>();
        s.backgroundLayerMaterial = mat; s.defaultBackColor = Color.red; s.skins = new[] { skin };
        var e = Add<EndlessBackground_BySprites>(); e.piecePref = piece; e.poolCount = 3; e.distanceToSwitch = 2;
        // Running two frames at 60 fps lets the three pieces lay out 15 apart.
        Wake(e); Host.Run(2f / 60);
        Func<float[]> xs = () => Enumerable.Range(0, 3).Select(i => e.transform.GetChild(i).position.x).ToArray();
        var first = e.transform.GetChild(0); var old = first.GetChild(0).gameObject;
        Assert.Equal(new[] { 0f, 15f, 30f }, xs());
        cam.position = new Vector3(9, 0, -10);
        Host.Run(0.1f);
        // Once the camera passes x 9, the leftmost piece jumps one span past the last one: 30 + 15
        // = 45.
        Assert.Equal(new[] { 45f, 15f, 30f }, xs());
        // The piece's old skin child is destroyed and replaced by exactly one new skin. That skin
        // shares the layer material, which is tinted defaultBackColor.
        Assert.True(old == null);
        Assert.Equal(1, first.childCount);
        Assert.Same(mat, first.GetChild(0).GetComponent<SpriteRenderer>().material);
        Assert.Equal(Color.red, mat.color);
        Restart.OnRestart();
        // Sorted because the restart may reorder the pieces; only the set of positions must match.
        Assert.Equal(new[] { 0f, 15f, 30f }, xs().OrderBy(x => x));
    }

    [Fact]
    public void ParallaxFollowsCameraVerticalStopsOutsideBand()
    {
        var cam = MainCamera().transform; cam.position = new Vector3(0, -30, -10);
        var a = new GameObject("A").transform; a.position = new Vector3(1, 2, -0.5f);
        var v = new GameObject("V").transform;
        // Layer A sits at z −0.5. Smoothing 60 is expected to let a single frame settle each move.
        var p = Add<Parallax>(); p.layers = new[] { a }; p.smoothing = 60; Wake(p);
        var pv = Add<ParallaxVertical>(); pv.layer = v; pv.smoothing = 60; Wake(pv);
        Host.Frame();
        cam.position = new Vector3(2, -40, -10); Host.Frame();
        // With the camera 10 lower, A is expected at y 4.5 and the vertical layer at 10.
        Assert.Equal(4.5, a.position.y, 3); Assert.Equal(10, v.position.y, 3);
        cam.position = new Vector3(2, 0, -10); Host.Frame();
        // A camera at y 0 is expected to leave A at x 0 and V at y −10.
        Assert.Equal(0, a.position.x, 3); Assert.Equal(-10, v.position.y, 3);
        // origCamPos is set to the start position so that the restart returns the camera there.
        // Both layers must then regain their starting positions.
        cam.position = Restart.origCamPos = new Vector3(0, -30, -10);
        Restart.OnRestart(); Host.Frame();
        Assert.Equal((new Vector3(1, 2, -0.5f), Vector3.zero), (a.position, v.position));
    }

    [Fact]
    public void ParallaxVerticalStandsStillWithCameraOutsideBand()
    {
        // A camera start at y 4 lies outside the band the test name refers to, so the layer must
        // stay at 0 before and after a restart.
        MainCamera().transform.position = Restart.origCamPos = new Vector3(0, 4, -10);
        var v = new GameObject("V").transform;
        var pv = Add<ParallaxVertical>(); pv.layer = v; pv.smoothing = 60; Wake(pv);
        Host.Frame();
        Assert.Equal(0, v.position.y, 3);
        Restart.OnRestart(); Host.Frame();
        Assert.Equal(0, v.position.y, 3);
    }

    [Fact]
    public void MusicSwitchesOrCrossFadesFromAudibleTrack()
    {
        var m = Add<MusicManager>(); AudioSource menu = m.menuSource = m.gameObject.AddComponent<AudioSource>(), game = m.gameSource = m.gameObject.AddComponent<AudioSource>();
        menu.clip = game.clip = new AudioClip { length = 100 };
        // SetVolume runs after the first frame, and 0.8 is the level every full-volume check below
        // expects.
        Wake(m); Host.Frame(); m.SetVolume(0.8f);
        m.PlayGame();
        // Nothing is audible yet, so PlayGame switches straight to the game track without a fade.
        Assert.True(game.isPlaying && !menu.isPlaying);
        m.PlayMenu(); Host.Run(0.5f);
        // Halfway through the roughly one-second crossfade, both tracks sit near 0.4, which is
        // half of 0.8.
        Assert.InRange(menu.volume, 0.35f, 0.45f); Assert.InRange(game.volume, 0.35f, 0.45f); Assert.True(game.isPlaying);
        Host.Run(0.6f);
        // After 1.1 seconds the fade is done: the menu is at full volume and the game track has
        // stopped.
        Assert.Equal((0.8f, false), (menu.volume, game.isPlaying));
        m.PlayGame(); Host.Run(1.1f);
        Assert.Equal((0.8f, false, true), (game.volume, menu.isPlaying, game.isPlaying));
        // Back to the game while the menu fades in: the menu fade no longer stops the game track.
        m.PlayMenu(); Host.Run(0.5f); m.PlayGame(); Host.Run(1.1f);
        Assert.Equal((0.8f, false, true), (game.volume, menu.isPlaying, game.isPlaying));
    }

    [Fact]
    public void SoundEventSkipsWhilePlayingUnlessIgnored()
    {
        var e = Add<SoundEvent>(); var s = e.gameObject.AddComponent<AudioSource>();
        Wake(e.Set("source", s).Set("clips", new[] { new AudioClip { length = 2 }, new AudioClip { length = 5 } }));
        // The length-5 clip is requested while the length-2 clip is still playing, so it is
        // skipped. After 2.5 seconds the source has gone quiet.
        e.Play(0); e.Play(1); Host.Run(1.5f);
        Assert.True(s.isPlaying);
        Host.Run(1f);
        Assert.False(s.isPlaying);
        // With ignorePlaying set, a later call interrupts the current clip. After 2.5 seconds the
        // length-5 clip is still playing.
        e.Set("ignorePlaying", true).Play(2); e.Play(0); e.Play(1); Host.Run(2.5f);
        Assert.True(s.isPlaying);
    }

    [Fact]
    public void CollisionPlaysWoodHitOncePerCooldown()
    {
        var sm = Add<SoundManager>(); var src = sm.source = sm.gameObject.AddComponent<AudioSource>();
        sm.clips = new[] { new AudioClip(), new AudioClip { length = 0.01f } }; Wake(sm);
        var c = Add<SoundCollide>(); c.gameObject.AddComponent<Rigidbody>(); c.gameObject.AddComponent<BoxCollider>(); Wake(c);
        new GameObject("Wall").AddComponent<BoxCollider>();
        Host.Frame();
        // The body starts overlapping the wall, so the first frame already plays a hit.
        Assert.True(src.isPlaying);
        // Moves the body away for one frame, then back onto the wall for another, and reports
        // whether a sound is playing afterwards.
        Func<bool> bump = () => { c.transform.position = Vector3.right * 5; Host.Frame(); c.transform.position = Vector3.zero; Host.Frame(); return src.isPlaying; };
        // An immediate second hit falls inside the cooldown and plays nothing. After 0.2 seconds
        // the next hit plays.
        Assert.False(bump());
        Host.Run(0.2f);
        Assert.True(bump());
    }

    static VideoPlayer Cut(string lang, double enLength)
    {
        Wake(Add<LoadingScene>());
        var c = Add<CutSceneController>(); var p = c.player = c.gameObject.AddComponent<VideoPlayer>();
        c.rusVersion = new VideoClip { length = 10, name = "ru" }; c.engVersion = new VideoClip { length = enLength, name = "en" };
        var old = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", lang);
        // LANG is restored in finally. It only has to hold while the controller wakes and runs its
        // first frame, when the clip is chosen.
        try { Wake(c); Host.Frame(); } finally { Environment.SetEnvironmentVariable("LANG", old); }
        return p;
    }

    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void CutsceneTapSkipsAfterDelayLoadingOnce()
    {
        // A Russian locale selects the ru clip.
        var p = Cut("ru_RU.UTF-8", 10);
        Assert.Equal("ru", p.clip.name);
        Input.Tap(); Host.Frame();
        // A tap before the three-second delay loads nothing, so the active scene name stays empty.
        Assert.Equal("", Scene);
        Host.Run(3f);
        var log = Out(() => { Input.Tap(); Host.Frame(); Input.Tap(); Host.Run(1f); });
        Assert.Equal(("Skeleton_Run", false), (Scene, p.isPlaying));
        // Splitting on the log text gives two parts, which means exactly one "Scene loaded". The
        // second tap must not load the scene again.
        Assert.Equal(2, log.Split("Scene loaded").Length);
    }

    [Fact]
    public void CutsceneEnglishLoadsAtClipEndAfterDelay()
    {
        // Any non-Russian locale, German here, selects the en clip, whose length is 1.
        var p = Cut("de_DE", 1);
        Assert.Equal("en", p.clip.name);
        Host.Run(2f);
        Assert.Equal("", Scene);
        var log = Out(() => Host.Run(2f));
        // The scene loads once, at the clip's end, but only after the delay.
        Assert.Equal(("Skeleton_Run", 2), (Scene, log.Split("Scene loaded").Length));
    }

    [Fact]
    public void SpineStateSetsTrackAndThrowEndsInIdle()
    {
        var s = Add<SkeletonAnimation>(); s.gameObject.AddComponent<AnimationMixTest>(); var an = s.gameObject.AddComponent<Animator>(); Wake(s);
        var d = ScriptableObject.CreateInstance<SpineStateDetector>(); d.animationName = "Jump"; d.speed = 2; d.loop = false;
        s.state.SetAnimation(0, "Run", true);
        // Entering the state swaps the running track for Jump, at speed 2 and not looping.
        d.OnStateEnter(an, default(AnimatorStateInfo), 0);
        var t = s.state.GetCurrent(0);
        Assert.Equal(("Jump", 2f, false), (t.Animation.Name, t.timeScale, t.Loop));
        // Gives the throw animation a 0.5-second duration, so 0.6 seconds later it has finished
        // and the state has fallen back to a looping Idle.
        s.state.durations["Throw_knife"] = 0.5f;
        Host.Frame(); Input.Press(KeyCode.Space); Host.Frame();
        Assert.Equal("Throw_knife", s.state.GetCurrent(0).Animation.Name);
        Host.Run(0.6f);
        t = s.state.GetCurrent(0);
        Assert.Equal(("Idle", true), (t.Animation.Name, t.Loop));
    }

    [Fact]
    public void HuePickerPassesHueAndBroadcastsDrags()
    {
        var top = Add<Probe>(); var k = Kid(top.transform, "P").AddComponent<Probe>(); var sib = Kid(top.transform, "S").AddComponent<Probe>();
        k.gameObject.AddComponent<ColorHuePicker>(); Wake(top);
        k.SendMessage("SetColor", new HSBColor(0.3f, 1, 1));
        // Setting a colour passes its hue to the picker's object as the x of the drag point.
        Assert.Equal(new Vector3(0.3f, 0, 0), k.got);
        k.SendMessage("OnDrag", new Vector3(0.7f, 1, 0));
        // Dragging sends the x value as a hue to the parent, the picker and its sibling alike.
        Assert.All(new[] { top, k, sib }, p => Assert.Equal(0.7f, p.got));
    }

    [Fact]
    public void ColorReceiverPrintsHex()
    {
        MainCamera();
        var r = Wake(Add<ExampleColorReceiver>());
        r.SendMessage("OnColorChange", new HSBColor(1f / 12, 0.5f, 0.04f));
        // HSB (30°, 0.5, 0.04) gives a max channel of 0.04 × 255 = 10.2, a min of 5.1 and green at
        // halfway, 7.65. Truncated, these are 0A, 07 and 05.
        Assert.Contains("GUI.Label: #0A0705", Out(() => Host.Frame()));
    }

    [Fact]
    public void MaterialsCachedNamedUntilDisposed()
    {
        var f = new MaterialFactory(); var m = f.Get("Unlit/Color");
        // Materials are cached per shader name: the same name returns the same instance, and
        // another shader gets its own.
        Assert.Same(m, f.Get("Unlit/Color")); Assert.NotSame(m, f.Get("Unlit/Texture"));
        Assert.Equal(("PostFX - Color", HideFlags.DontSave, "Unlit/Color"), (m.name, m.hideFlags, m.shader.name));
        f.Dispose();
        // After Dispose the material is still alive until the frame ends, when the destruction
        // takes effect. Get then builds a fresh one.
        Assert.False(m == null);
        Host.Frame();
        Assert.True(m == null);
        Assert.False(f.Get("Unlit/Color") == null);
    }

    [Fact]
    public void MissingShaderThrows()
    {
        Assert.Throws<ArgumentException>(() => new MaterialFactory().Get("Hidden/Nope"));
    }

    [Fact]
    public void WheelSpinsSettingClampedMotion()
    {
        var w = Add<ExampleWheelController>(); w.gameObject.AddComponent<Rigidbody>(); w.acceleration = 60;
        var r = w.motionVectorRenderer = w.gameObject.AddComponent<MeshRenderer>();
        Wake(w); Host.Frame();
        Func<float> mo = () => r.material.GetFloat(Shader.PropertyToID("_MotionAmount"));
        Input.Hold(KeyCode.UpArrow, true); Host.Run(0.25f);
        // After 0.25 seconds of acceleration the motion amount is about 0.14. Further input leaves
        // it clamped at ±0.25.
        Assert.Equal(0.14, mo(), 2);
        Host.Run(1f);
        Assert.Equal(0.25f, mo());
        Input.Hold(KeyCode.UpArrow, false); Input.Hold(KeyCode.DownArrow, true); Host.Run(4f);
        Assert.Equal(-0.25f, mo());
    }

    [Fact]
    public void CoinLeavesTerrainPoolWhenTouched()
    {
        var t = Add<TerrainDisplayer>(); t.enabled = false; Wake(t);
        var coin = Add<CoinPickup>(); coin.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        var other = new GameObject("Piece");
        // Both the coin and an unrelated piece sit in the terrain pool, so the test can check that
        // only the touched coin is removed.
        t.PrefabManager.Pool.AddRange(new[] { coin.gameObject, other });
        Wake(coin);
        var player = new GameObject("Player"); player.AddComponent<BoxCollider>(); player.transform.position = Vector3.right * 5;
        Host.Frame();
        // While the player is away, the pool is untouched.
        Assert.Equal(2, t.PrefabManager.Pool.Count);
        player.transform.position = Vector3.zero; Host.Frame();
        Assert.Equal(new[] { other }, t.PrefabManager.Pool);
    }
}
