// Stand-in for the Unity player: loads the scenes ("Menu" is the Menu script with its two TMP_InputFields,
// "WarBoard" the WarBoard script), calls Awake and Start once, Update on every frame (about 30 a second) and
// OnDestroy on unload. Between two frames it applies the commands read from standard input, one a line:
//   type FIELD TEXT     sets the scene script's TMP_InputField FIELD
//   press METHOD [N]    calls the scene script's public METHOD, with the int N where given, as a UI button does
//   wait SECONDS        lets frames run that long before the next command
//   show                prints the board (row 8 at the top), or in the Menu each input field with its text
// End of input or Application.Quit ends it. `server PORT` loads no scene and runs only the project's Server.
using System;
using System.Collections.Concurrent;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static MonoBehaviour scene;

    public static int Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "server")
        {
            if (!new GameObject("Server").AddComponent<Server>().Init(ushort.Parse(args[1])))
                return 1;
            while (true)
                RunFrame();
        }
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        LoadScene("Menu");
        double waitUntil = 0;
        while (!Application.quitting && !(commands.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil))
        {
            RunFrame(() =>
            {
                if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out string command))
                    waitUntil = Apply(command);
            });
        }
        foreach (MonoBehaviour behaviour in MonoBehaviour.Live.ToArray())
            UnityEngine.Object.Destroy(behaviour);
        return 0;
    }

    private static void RunFrame(Action input = null)
    {
        Frame(input);
        Thread.Sleep(33);
    }

    /// <summary>
    /// One frame: Start for the components that have not started, the input (as Unity's UI takes it), Update
    /// for all, then a scene load that was asked for.
    /// </summary>
    public static void Frame(Action input = null)
    {
        float now = (float)clock.Elapsed.TotalSeconds;
        Time.deltaTime = now - Time.time;
        Time.time = now;
        foreach (MonoBehaviour behaviour in MonoBehaviour.Live.ToArray())
        {
            if (!behaviour.started && !behaviour.destroyed)
            {
                behaviour.started = true;
                Call(() => behaviour.SendMessage("Start"));
            }
        }
        input?.Invoke();
        foreach (MonoBehaviour behaviour in MonoBehaviour.Live.ToArray())
            if (behaviour.started && !behaviour.destroyed)
                Call(() => behaviour.SendMessage("Update"));
        if (SceneManager.pending != null)
        {
            string name = SceneManager.pending;
            SceneManager.pending = null;
            LoadScene(name);
        }
    }

    /// <summary>Unloads every live component and loads the scene: the script of that name, its input fields made before its Awake.</summary>
    public static MonoBehaviour LoadScene(string name)
    {
        foreach (MonoBehaviour behaviour in MonoBehaviour.Live.ToArray())
            UnityEngine.Object.Destroy(behaviour);
        scene = new GameObject(name).AddComponent(Type.GetType(name, true), script =>
        {
            foreach (FieldInfo field in script.GetType().GetFields(Fields))
                if (field.FieldType == typeof(TMP_InputField))
                    field.SetValue(script, new TMP_InputField());
        });
        return scene;
    }

    /// <summary>As Unity does, an exception in a script is logged and the player goes on.</summary>
    private static void Call(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
        }
    }

    private static double Apply(string command)
    {
        string[] words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return 0;
        double waitUntil = 0;
        Call(() =>
        {
            switch (words[0])
            {
                case "type":
                    ((TMP_InputField)scene.GetType().GetField(words[1], Fields).GetValue(scene)).text = words.Length > 2 ? words[2] : "";
                    break;
                case "press":
                    object[] arguments = words.Length > 2 ? new object[] { int.Parse(words[2]) } : null;
                    scene.GetType().GetMethod(words[1], BindingFlags.Instance | BindingFlags.Public).Invoke(scene, arguments);
                    break;
                case "wait":
                    waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Debug.LogError("Unknown command: " + command);
                    break;
            }
        });
        return waitUntil;
    }

    private static void Show()
    {
        if (scene is WarBoard board)
        {
            for (int y = 8; y >= 0; y--)
            {
                var row = new StringBuilder();
                for (int x = 0; x < 9; x++)
                {
                    WarBoardPiece piece = board.WarBoardPieces[x, y];
                    char letter = piece == null ? '.' : "FAHMEW"[(int)piece.type - 1];
                    row.Append(piece != null && piece.team == 1 ? char.ToLower(letter) : letter);
                }
                Console.WriteLine(row);
            }
        }
        else
        {
            foreach (FieldInfo field in scene.GetType().GetFields(Fields))
                if (field.GetValue(scene) is TMP_InputField input)
                    Console.WriteLine(field.Name + ": " + input.text);
        }
        Console.Out.Flush();
    }
}
