// Stand-in for the Unity player: not the engine. It starts the game as Unity would (every project assembly loaded,
// then the [RuntimeInitializeOnLoadMethod] methods called phase by phase), runs the frame loop in real time, turns
// the characters typed on standard input into key presses, and shows on the console what a player would see and
// hear. The stand-in parts print most of that themselves (scene loads, texts set, audio, 2D physics, Debug); this
// adds the panels shown and hidden with the texts they show, images turning a plain colour (a card turning white is
// playable) and where the main camera goes. Esc quits.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Player
{
    /// <summary>Unity's order of the start phases.</summary>
    private static readonly RuntimeInitializeLoadType[] phases =
    {
        RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
        RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad,
        RuntimeInitializeLoadType.AfterSceneLoad
    };

    private static readonly ConcurrentQueue<char> typed = new ConcurrentQueue<char>();

    private static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start();
        new Thread(Read) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        float last = 0f;
        while (true)
        {
            char? key = typed.TryDequeue(out char c) ? c : null;
            if (key == '\u001b') return;
            float now = (float)clock.Elapsed.TotalSeconds;
            Frame(now - last, key);
            last = now;
            Thread.Sleep(15);
        }
    }

    /// <summary>Every project assembly is loaded first, then the start methods run in Unity's phase order.</summary>
    public static void Start()
    {
        StandIn.Install();
        List<Assembly> assemblies = new[] { "alviRa.*.dll", "MemeWar.*.dll" }
            .SelectMany(pattern => Directory.GetFiles(AppContext.BaseDirectory, pattern))
            .Select(dll => Assembly.Load(Path.GetFileNameWithoutExtension(dll))).Append(typeof(StandIn).Assembly).ToList();
        var methods =
            from assembly in assemblies
            from type in assembly.GetTypes()
            from method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            let attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()
            where attribute != null
            orderby Array.IndexOf(phases, attribute.loadType)
            select method;
        foreach (MethodInfo method in methods.ToList()) method.Invoke(null, null);
    }

    /// <summary>One frame, with a typed character as a press in it and its release after it; then what the screen shows.</summary>
    public static void Frame(float deltaTime, char? key = null)
    {
        if (key != null) Keyboard.current.Press(Keyboard.KeyOf(key.Value));
        StandIn.Step(deltaTime);
        if (key != null) Keyboard.current.Release(Keyboard.KeyOf(key.Value));
        WatchScreen();
        WatchCamera();
    }

    /// <summary>Standard input, a key at a time from a terminal; the game runs on after the input ends.</summary>
    private static void Read()
    {
        while (true)
        {
            int c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar;
            if (c < 0) return;
            typed.Enqueue((char)c);
        }
    }

    private static readonly Dictionary<string, bool> panelsShown = new Dictionary<string, bool>();
    private static readonly Dictionary<Graphic, string> colours = new Dictionary<Graphic, string>();

    private static readonly (Color, string)[] plainColours =
    {
        (Color.white, "white"), (Color.grey, "grey"), (Color.black, "black")
    };

    /// <summary>
    /// The panels on the UI canvas: a panel is shown while it is active and not faded out; a shown panel is printed
    /// with its active texts, and then each image on it when it turns a plain colour.
    /// </summary>
    private static void WatchScreen()
    {
        GameObject canvas = GameObject.Find("UI Canvas");
        if (canvas == null) return;
        foreach (Transform panel in canvas.transform)
        {
            string name = panel.name.Split(' ')[0];
            CanvasGroup group = panel.GetComponent<CanvasGroup>();
            Graphic graphic = panel.GetComponent<Graphic>();
            bool visible = panel.gameObject.activeInHierarchy && (group == null || group.alpha > 0f) && (graphic == null || group != null || graphic.color.a > 0f);
            if (panelsShown.TryGetValue(name, out bool was) ? was != visible : visible)
            {
                string texts = string.Join(" | ", panel.GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)));
                Console.WriteLine(visible ? $"UI: {name} shown {texts}".TrimEnd() : $"UI: {name} hidden");
            }
            panelsShown[name] = visible;

            foreach (Graphic item in panel.GetComponentsInChildren<Graphic>(true).Where(g => g != graphic && !(g is TMP_Text)))
            {
                string colour = !visible || !item.gameObject.activeInHierarchy ? null
                    : plainColours.FirstOrDefault(c => c.Item1.Equals(item.color)).Item2 ?? colours.GetValueOrDefault(item);
                if (colour != null && colour != colours.GetValueOrDefault(item)) Console.WriteLine($"UI: {name}/{PathBelow(item.transform, panel)} turns {colour}");
                colours[item] = colour;
            }
        }
    }

    private static string PathBelow(Transform transform, Transform root) =>
        transform.parent == root ? transform.name : PathBelow(transform.parent, root) + "/" + transform.name;

    private static Vector3? cameraFrom, cameraLast;

    /// <summary>Reports each move of the main camera when it comes to rest: a drop, or a shake that ends where it began.</summary>
    private static void WatchCamera()
    {
        Camera camera = Camera.main;
        if (camera == null) return;
        Vector3 now = camera.transform.position;
        if (cameraLast is Vector3 last && now != last) cameraFrom ??= last;
        else if (cameraFrom is Vector3 from)
        {
            Console.WriteLine(from == now ? $"Camera: shook at {now}" : $"Camera: moved from {from} to {now}");
            cameraFrom = null;
        }
        cameraLast = now;
    }
}
