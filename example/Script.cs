// The host's input script, one command a line, # for comments: seed N, wait S, hold KEY[+KEY...] S,
// press KEY, mouse DX DY S, click METHOD. Frames play at 60 a second; after each command one status
// line tells what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;

/// <summary>
/// Start loads the menu. Run then turns each command into held keys, mouse motion or a method call
/// plus some engine frames, and prints a status line after each command.
/// </summary>
public static class Script
{
    /// <summary>
    /// Counts the frames stepped since Start; Status prints it divided by 60, so 90 frames read
    /// 1.50s.
    /// </summary>
    static int frames;

    /// <summary>Registers the scenes and loads "Main Menu", as the player does at launch.</summary>
    public static void Start()
    {
        // Registration comes before the engine reset and the zeroed count, so the first status
        // line counts from the menu's load.
        Scenes.Register();
        Engine.Reset();
        frames = 0;
        Engine.LoadScene("Main Menu");
    }

    /// <summary>Plays the commands; it ends at the script's end or when the game quits, and says which.</summary>
    public static void Run(string script, TextWriter output)
    {
        foreach (string raw in script.Split('\n'))
        {
            // Everything from the first # on is dropped and the rest is split on any whitespace,
            // which also strips a trailing \r. Blank and comment-only lines run nothing and print
            // no status.
            string[] words = raw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "seed":
                    // A new generator built from this seed, so the random numbers from here on
                    // repeat for the same seed.
                    UnityEngine.Random.InitState(int.Parse(words[1]));
                    break;
                case "wait":
                    Play(Seconds(words[1]));
                    break;
                case "hold":
                    // Keys join with +, as in W+LeftShift, and each must be a KeyCode name in its
                    // exact case, or Enum.Parse throws. After the frames every held key is
                    // released, not just these.
                    Input.held.UnionWith(words[1].Split('+').Select(Enum.Parse<KeyCode>));
                    Play(Seconds(words[2]));
                    Input.held.Clear();
                    break;
                case "press":
                    // A press is one frame down and one frame up, so it always advances two
                    // frames.
                    Input.held.Add(Enum.Parse<KeyCode>(words[1]));
                    Play(1);
                    Input.held.Clear();
                    Play(1);
                    break;
                case "mouse":
                    // The delta holds on every frame of the span, so mouse 5 0 0.5 gives 30 frames
                    // each moved by 5; the mouse then rests at zero.
                    Input.mouseX = Number(words[1]);
                    Input.mouseY = Number(words[2]);
                    Play(Seconds(words[3]));
                    Input.mouseX = Input.mouseY = 0f;
                    break;
                case "click":
                    // The method runs at once, between frames, and then one frame plays so its
                    // effects show in the status.
                    Click(words[1]);
                    Play(1);
                    break;
                default:
                    // An unknown word stops the whole run with this exception, so nothing after it
                    // is played or printed.
                    throw new FormatException("Unknown command: " + raw.Trim());
            }
            output.WriteLine(Status());
            // This is checked after the status line, so the last state is printed before the quit
            // message.
            if (Application.quitRequested)
            {
                output.WriteLine("The game quit.");
                return;
            }
        }
        output.WriteLine("End of the script.");
    }

    static void Play(int count)
    {
        // Stepping stops as soon as the game asks to quit, and only the frames actually played are
        // counted.
        for (int i = 0; i < count && !Application.quitRequested; i++)
        {
            Engine.Step();
            frames++;
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    /// <summary>
    /// Seconds round to the nearest frame: 2.5 gives 150 frames, 0.01 gives 1, and anything below
    /// 1/120 of a second gives 0 and plays nothing.
    /// </summary>
    static int Seconds(string word) => (int)Math.Round(Number(word) * 60f);

    /// <summary>A button: calls that public method on the behaviour in the scene that has it.</summary>
    static void Click(string method)
    {
        // Roots are taken in order and searched depth first, and the first behaviour with a public
        // instance method of that name and no parameters is called; inherited public methods count
        // too. Only active objects are searched, so a button on an inactive canvas is not found
        // and this throws.
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>())
            {
                MethodInfo button = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
                if (button == null) continue;
                button.Invoke(behaviour, null);
                return;
            }
        }
        throw new InvalidOperationException("No button calls " + method);
    }

    static string Status()
    {
        string scene = SceneManager.GetActiveScene().name;
        string status = $"{frames / 60f:F2}s {scene}:";
        if (scene == "Main Menu")
        {
            // The first playing source under Music names the song, or none when all are silent.
            AudioSource song = Scenes.Find("Music").GetComponentsInChildren<AudioSource>().FirstOrDefault(s => s.isPlaying);
            return status + $" song {song?.clip.name ?? "none"}, cursor {(Cursor.visible ? "shown" : "hidden")} {Cursor.lockState},"
                + $" camera heading {Scenes.Find("Head Anchor").transform.rotation.eulerAngles.y:F1}";
        }
        // Any scene other than the menu and Main Scene is taken for a loading screen and shows its
        // dots.
        if (scene != "Main Scene") return status + $" loading{Text("Dots").text}";

        // Every lookup below goes by the names Scenes gives; renaming one there makes this throw.
        PlyrCtrl player = Scenes.Find("{Duck Controller}").GetComponent<PlyrCtrl>();
        FarmerType1[] farmers = Scenes.Find("Enemies").GetComponentsInChildren<FarmerType1>();
        VolumeProfile effects = Scenes.Find("Global Volume").GetComponent<Volume>().profile;
        effects.TryGet(out ChromaticAberration aberration);
        effects.TryGet(out Vignette vignette);
        effects.TryGet(out FilmGrain grain);
        effects.TryGet(out MotionBlur blur);
        effects.TryGet(out DepthOfField depthOfField);
        effects.TryGet(out ColorAdjustments colour);
        status += $" health {player.currentHealth:0.#}, score {player.score}, ammo {Text("Ammo Text").text}";
        if (Text("Round Text").isActiveAndEnabled) status += $", round {Text("Round Text").text}";
        if (Text("Score").isActiveAndEnabled) status += $", score text {Text("Score").text}";
        // A farmer counts while its animator's IsDead bool is false; a health bar counts when it
        // is set and active in the hierarchy.
        return status + $", farmers {farmers.Count(f => !f.GetComponentInChildren<Animator>().GetBool("IsDead"))}"
            + $", gun {(player.hasGun ? "held" : "none")}, fov {Scenes.Find("Camera").GetComponent<Camera>().fieldOfView}"
            + $", paused {Scenes.Find("Everything").GetComponent<EverythingScript>().gamePaused}, dead {player.isDead}"
            + $", at {Scenes.Find("Player Group").transform.position}"
            + $", effects aberration {aberration.intensity.value:0.##} vignette {vignette.intensity.value:0.##}"
            + $" grain {grain.intensity.value:0.##} blur {blur.intensity.value:0.##} depth {depthOfField.gaussianEnd.value:0.#}"
            + $" saturation {colour.saturation.value:0.#}"
            + $", health bars {farmers.Count(f => f.healthBarEmpty != null && f.healthBarEmpty.activeInHierarchy)}";
    }

    /// <summary>
    /// A missing name makes Find return null, and then this throws.
    /// </summary>
    static TextMeshProUGUI Text(string name) => Scenes.Find(name).GetComponent<TextMeshProUGUI>();
}
