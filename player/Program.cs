// The start: does the Unity player's part and no more. It runs the [RuntimeInitializeOnLoadMethod] methods, creates the
// first scene's object (a GameObject with BootstrapManager whose goToScene is the scene named on the command line), and
// runs the frame loop until Application.Quit or the frame limit, printing the log.
// Usage: dotnet run --project player -- <scene> [--frames N]
using System;
using Advent.Core;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string scene = args.Length > 0 && !args[0].StartsWith("--") ? args[0] : "Splash";
        int frames = 600;
        int i = Array.IndexOf(args, "--frames");
        if (i >= 0 && i + 1 < args.Length) frames = int.Parse(args[i + 1]);

        var assembly = typeof(BootstrapManager).Assembly;
        StandIn.RunRuntimeInitializers(assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
        var boot = new GameObject("Bootstrap");
        boot.SetActive(false);
        boot.AddComponent<BootstrapManager>().goToScene = scene;
        boot.SetActive(true);
        StandIn.RunRuntimeInitializers(assembly, RuntimeInitializeLoadType.AfterSceneLoad);

        while (!StandIn.QuitRequested && StandIn.FrameCount < frames) StandIn.Step();
        Debug.Log($"[Player] stopped after {StandIn.FrameCount} frames in scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}");
        Application.Quit();
        return 0;
    }
}
