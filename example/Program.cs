/*
 * Runs the game headless from the command line. It parses a run length in seconds (30 when absent)
 * and tap times, builds the scene, hooks printers onto PlayerController's static events and starts
 * the run through Restart.Play. It then steps Host.Frame at a fixed 1/60 s. Before each step it
 * fires a due tap; after it, it prints newly appearing bridges and chains and each rise in session
 * skulls, and at the end it prints a score line and calls Host.Reset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the run scene, presses Play, runs 60 fps frames for the seconds given and taps at
/// the times given (the device), printing what the game does. Usage: example SECONDS [TAP_TIME ...]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
        var taps = new List<float>();
        // Tap times keep the order given and only the first is checked each frame, so they must be
        // ascending, and at most one tap fires per frame.
        for (int i = 1; i < args.Length; i++) taps.Add(float.Parse(args[i], CultureInfo.InvariantCulture));

        UnityEngine.Random.InitState(6);
        RunScene scene = RunScene.Build();
        Print("skulls loaded: " + SkullManager.totalSkulls);

        Transform player = scene.player.transform;
        PlayerController.OnJumped += () => Print("jump at x " + player.position.x.ToString("F1"));
        PlayerController.OnGrounded += () => Print("landed at x " + player.position.x.ToString("F1") + (PlayerController.onChain ? " on a chain" : ""));
        PlayerController.OnSaltoStart += () => Print("salto");
        PlayerController.OnSaltoOver += () => Print("salto over");
        PlayerController.OnDead += () => Print("death at x " + player.position.x.ToString("F1") + ", y " + player.position.y.ToString("F1"));

        scene.restart.Play();
        var seen = new HashSet<UnityEngine.Object>();
        int coins = 0;
        for (int frame = 1; frame <= (int)Math.Round(seconds * 60f); frame++)
        {
            // Frame 30 is at 0.5 s, so a tap time of 0.5 fires just before the thirtieth step.
            if (taps.Count > 0 && frame / 60f >= taps[0])
            {
                taps.RemoveAt(0);
                Print("tap");
                Input.Tap();
            }
            Host.Frame(1f / 60f);

            // Add reports an active bridge once. An inactive one is removed from the set, with &&
            // false keeping the test false, so a pooled bridge is reported again when it is
            // reused.
            foreach (string size in new[] { "Small", "Medium", "Large" })
                foreach (Transform b in scene.bridge.GetBridgesOfType(size))
                    if (b.gameObject.activeSelf ? seen.Add(b) : seen.Remove(b) && false)
                        Print(size + " bridge over the gap ending at x " + b.position.x.ToString("F1"));
            foreach (Chain c in UnityEngine.Object.FindObjectsOfType<Chain>())
                if (seen.Add(c))
                    Print("chain ending at x " + c.rightPoint.x.ToString("F1"));
            if (SkullManager.sessionSkulls > coins)
            {
                coins = SkullManager.sessionSkulls;
                Print("coin picked up (" + coins + " this run)");
            }
        }

        Print("score " + Score.score + ", distance " + scene.playerController.GetDistance() + ", skulls this run " + scene.totalSession.value
            + ", skulls saved " + SkullManager.totalSkulls);
        Host.Reset();
    }

    static void Print(string line)
    {
        Console.WriteLine("[" + Time.time.ToString("F2", CultureInfo.InvariantCulture) + "] " + line);
    }
}
