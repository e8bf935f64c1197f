/*
 * The example host: it does the engine's part for the game's scripts. It builds the scenes in code
 * (Scenes.cs), registers the levels with LevelManager, and reads commands from standard input,
 * delivering them as frames, mouse, keys and HUD clicks:
 *   click X Y | drag X1 Y1 X2 Y2 | key NAME | ui NAME | wait SECONDS | show | pause | quit
 * (pause: the application is paused and resumed, as when the player leaves the game and comes back).
 * Progress is kept in the PlayerPrefs file named by the first argument, else by the environment
 * variable GAME_PREFS, else PlayerPrefs.txt in the working directory.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.Managers;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Seconds of game time in one simulated frame. A press, a release, each key edge and each drag
    /// step take one frame, and wait runs in frames of this length.
    /// </summary>
    const float Frame = 0.02f;
    /// <summary>
    /// How many sounds and analytics events earlier show commands have already printed, so each
    /// show lists only those that came after.
    /// </summary>
    static int sounds, events;

    static void Main(string[] args)
    {
        // The first argument wins, then GAME_PREFS, and only when both are absent PlayerPrefs.txt
        // in the working directory.
        PlayerPrefs.FilePath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_PREFS") ?? "PlayerPrefs.txt";
        Run(Console.In);
    }

    static void Run(TextReader input)
    {
        // The scene builders are registered before the selector is loaded, because loading goes by
        // scene name. The LevelManager is fetched only after that load, since the selector's
        // builder is what creates the Managers object.
        Scenes.Register();
        EngineHost.LoadScene(LevelManager.LevelSelector);
        var levels = Managers.Get<LevelManager>();
        // A level's index is its position in Scenes.Levels: 0 for labFase01 and 1 for labFase02.
        for (int i = 0; i < Scenes.Levels.Length; i++)
            levels.RegisterLevel(i, Scenes.Levels[i]);
        // shown is the value of Scenes.Loads at the last report. Report prints the level name only
        // when a scene was built since then. At startup Loads is 1 against 0, so "Level" is
        // printed once.
        int shown = 0;
        string line;
        void Report()
        {
            if (Scenes.Loads != shown)
                Console.WriteLine("Level " + Application.loadedLevelName);
            shown = Scenes.Loads;
        }
        Report();
        // Input ends the loop at end of stream, or as soon as anything has asked EngineHost to
        // quit, whether the quit command or a game script.
        while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
        {
            // Splitting on spaces with empty entries dropped lets arguments be separated by any
            // number of spaces.
            var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped and not echoed.
            if (a.Length == 0 || a[0].StartsWith("#"))
                continue;
            Console.WriteLine("> " + string.Join(" ", a));
            try
            {
                // Only the command name is lowercased, so key and ui arguments keep their case. An
                // unknown name makes Do return false, which prints the usage line.
                if (!Do(a[0].ToLowerInvariant(), a))
                    Console.WriteLine("Commands: click X Y, drag X1 Y1 X2 Y2, key NAME, ui NAME, wait SECONDS, show, pause, quit");
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // A missing argument gives IndexOutOfRange, a bad number gives Format and an
                // unknown key name gives Argument. Any other exception type is not caught here and
                // leaves Run.
                Console.WriteLine("Bad command: " + e.Message);
            }
            // Report runs after failed commands as well, since frames may already have been
            // stepped before the failure.
            Report();
        }
        // When input runs out without a quit, the session is ended through the same
        // EngineHost.Quit call as the quit command.
        if (!EngineHost.QuitRequested)
            EngineHost.Quit();
    }

    /// <summary>
    /// F parses with the invariant culture, so "0.5" means a half whatever the system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static bool Do(string command, string[] c)
    {
        switch (command)
        {
            case "click":
                // A click is a press and a release at one point, two frames in all.
                Press(F(c[1]), F(c[2]));
                Release();
                return true;
            case "drag":
                // The drag presses at the start, then moves a tenth of the way per frame, reaching
                // the end at i = 10, then releases. For drag 0 0 100 50 the pointer visits (10,5),
                // (20,10) and so on to (100,50), twelve frames in all.
                float x = F(c[1]), y = F(c[2]), x2 = F(c[3]), y2 = F(c[4]);
                Press(x, y);
                for (int i = 1; i <= 10; i++)
                {
                    Input.SetMousePosition(new Vector3(x + (x2 - x) * i / 10, y + (y2 - y) * i / 10));
                    EngineHost.Step(Frame);
                }
                Release();
                return true;
            case "key":
                // The key name is matched to a KeyCode ignoring case, so "escape" works. The key
                // is held for one frame and released on the next.
                var key = Enum.Parse<KeyCode>(c[1], true);
                Input.SetKey(key, true);
                EngineHost.Step(Frame);
                Input.SetKey(key, false);
                EngineHost.Step(Frame);
                return true;
            case "ui":
                // The button is found by its GameObject name and must carry a tk2dUIItem. A frame
                // is stepped whether or not it was found.
                var item = GameObject.Find(c[1]);
                if (item == null || item.GetComponent<tk2dUIItem>() == null)
                    Console.WriteLine("No button " + c[1] + " is shown");
                else
                    item.GetComponent<tk2dUIItem>().SimulateClick();
                EngineHost.Step(Frame);
                return true;
            case "wait":
                EngineHost.Run(F(c[1]), Frame);
                return true;
            case "show":
                Show();
                return true;
            case "pause":
                // A pause and resume pair is bracketed by the prefs file's write time. A changed
                // time reports that the pause wrote progress.
                var saved = File.GetLastWriteTimeUtc(PlayerPrefs.FilePath);
                EngineHost.Pause(true);
                EngineHost.Pause(false);
                Console.WriteLine("Progress " + (File.GetLastWriteTimeUtc(PlayerPrefs.FilePath) != saved ? "written to " : "not written to ") + PlayerPrefs.FilePath);
                return true;
            case "quit":
                EngineHost.Quit();
                return true;
        }
        return false;
    }

    /// <summary>
    /// The position and the button are both set before the step, so the frame sees the press at the
    /// new point.
    /// </summary>
    static void Press(float x, float y)
    {
        Input.SetMousePosition(new Vector3(x, y));
        Input.SetMouseButton(0, true);
        EngineHost.Step(Frame);
    }

    static void Release()
    {
        Input.SetMouseButton(0, false);
        EngineHost.Step(Frame);
    }

    /// <summary>
    /// S gives a world point as a screen point: its offset from the camera plus half the screen.
    /// With a 1024 by 768 screen and the camera at (512,384), world (100,100) is screen (100,100).
    /// </summary>
    static Vector3 S(Vector3 world, Vector3 cam) => world - cam + new Vector3(Screen.width / 2f, Screen.height / 2f);

    /// <summary>
    /// P prints x and y only, rounded to whole units.
    /// </summary>
    static string P(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})", v.x, v.y);

    static void Show()
    {
        Console.WriteLine("In " + Application.loadedLevelName + " for " + Time.timeSinceLevelLoad.ToString("0.00", CultureInfo.InvariantCulture) + " s");
        // Figures and a camera exist only in levels, whose Controllers object is made by
        // Scenes.Common. The selector has neither, so this part is skipped there.
        if (GameObject.Find("Controllers") != null)
        {
            var controllers = Managers.Get<ControllerManager>();
            var cam = controllers.Camera.CameraPosition;
            Console.WriteLine("Camera at " + P(cam) + "; figures and their skill buttons at screen points:");
            var selected = controllers.Characters.SelectedCharacter;
            // The Unity object's bool conversion prints "none" for a null or destroyed selection.
            Console.WriteLine("Selected " + (selected ? selected.name : "none"));
            foreach (var c in controllers.Characters.ActiveCharacters)
            {
                Console.WriteLine("  " + c.name + " " + P(S(c.Position, cam)) + " " + c.CurrentStateType.Name + (c.IsLocked ? " locked" : ""));
                // Only the active skill buttons under the figure's Buttons child are listed, each
                // at its collider's centre in screen terms.
                foreach (Transform b in c.transform.Find("Buttons"))
                    if (b.gameObject.activeSelf)
                        Console.WriteLine("    " + b.name + " " + P(S(b.collider.bounds.center, cam)));
            }
        }
        // Null or destroyed parts are dropped by the bool conversion in the filter.
        foreach (var part in Scenes.Parts.Where(p => p))
            Console.WriteLine("  " + part.name + " " + part.GetType().Name + " State " + part.State);
        foreach (var g in Scenes.Shown.Where(g => g && g.activeInHierarchy))
            Console.WriteLine("  shown " + g.name + (g.transform.GetComponentInChildren<tk2dTextMesh>() is tk2dTextMesh t ? " \"" + t.text + "\"" : ""));
        // effects, and the objects the game makes from prefabs (the chest's splash and wave, the fade overlay)
        foreach (var g in Scenes.Effects.Concat(new[] { "SplashCai(Clone)", "BordaAgua(Clone)", "PretoFade(Clone)" }.Select(GameObject.Find)).Where(g => g && g.activeInHierarchy))
            Console.WriteLine("  effect " + g.name + " " + P(g.transform.position) + " z " + g.transform.eulerAngles.z.ToString("0", CultureInfo.InvariantCulture)
                + (g.GetComponent<tk2dBaseSprite>() is tk2dBaseSprite s ? " " + s.color : "") + (g.renderer && !g.renderer.enabled ? " hidden" : "")
                + (g.transform.parent ? " under " + g.transform.parent.name : ""));
        Console.WriteLine("Sounds: " + string.Join(" ", AudioController.Played.Skip(sounds)));
        Console.WriteLine("Analytics: " + string.Join(", ", GA.API.Design.Events.Skip(events)));
        // The counters move up only after printing, so the next show starts where this one ended.
        sounds = AudioController.Played.Count;
        events = GA.API.Design.Events.Count;
        var save = Managers.Get<SaveManager>();
        foreach (var level in Scenes.Levels)
            Console.WriteLine("  " + level + (save.IsOpen(level) ? " open" : " locked") + ", best score " + (save.GetScore(level)?.BestScore ?? 0));
    }
}
