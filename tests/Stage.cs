using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is shared: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the host gives the tests: a UI root with its camera, and frames run until something happens.</summary>
static class Stage
{
    static Stage()
    {
        // File.Delete does not throw on a missing file. Each run starts with no stored prefs, in
        // the file the game is pointed at.
        string prefs = Path.Combine(Path.GetTempPath(), "teenpatti-tests-prefs.txt");
        File.Delete(prefs);
        Environment.SetEnvironmentVariable("GAME_PREFS_FILE", prefs);
        // Indentation gives the hierarchy: root, camera, then the panel tagged RootPanel.
        Host.RegisterScene("Stage", "\"UI Root\" : UIRoot\n  Camera : Camera UICamera\n    Panel : UIPanel tag=\"RootPanel\"");
    }

    /// <summary>Loads an empty UI scene and returns its root panel.</summary>
    public static Transform Open()
    {
        Application.LoadLevel("Stage");
        // The level is loaded on the next frame, so one frame runs before the panel is looked up.
        Host.Frame();
        return GameObject.Find("UI Root/Camera/Panel").transform;
    }

    /// <summary>Runs frames until the condition holds or the game time runs out.</summary>
    public static bool Until(Func<bool> done, float seconds = 5f)
    {
        // Time is counted in Host.step per frame. The check after the loop counts a condition
        // reached on the last frame.
        for (float t = 0; t < seconds; t += Host.step)
        {
            if (done()) return true;
            Host.Frame();
        }
        return done();
    }
}
