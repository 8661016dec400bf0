using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using alviRa.Unity;
using UnityEngine;

// Modules and startup routines of a small game; each records when it runs. Those that await frames would
// be overtaken by later ones if Runtime did not await them in priority order.
static class Probe
{
    public static readonly List<string> log = new List<string>();

    public static async Task Frames(int count)
    {
        for (int i = 0; i < count; i++) await Task.Yield();
    }

    static int Main()
    {
        // The host's start, as Unity's: the frame thread's context, then the [RuntimeInitializeOnLoadMethod]s.
        StandIn.Install();
        Runtime.onInitialized += () => log.Add("initialized");
        foreach (Type type in typeof(Runtime).Assembly.GetTypes())
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) method.Invoke(null, null);
        for (int frame = 0; frame < 100 && !Runtime.initialized; frame++) StandIn.Step(0.1f);
        Console.WriteLine(string.Join(",", log));
        return Runtime.initialized ? 0 : 1;
    }
}

abstract class ProbeModule : alviRa.Unity.Module
{
    protected override async Task Initialize()
    {
        await Probe.Frames(Delay);
        // A module is not registered while it initializes.
        Probe.log.Add(GetType().Name + (Runtime.GetModule<ProbeModule>() == null ? "" : "+"));
    }

    protected virtual int Delay => 0;
}

class Unmarked : ProbeModule { protected override int Delay => 1; }

[ModuleInitializationPriority(2)]
class Second : ProbeModule { }

[ModuleInitializationPriority(1)]
class First : ProbeModule { protected override int Delay => 3; }

static class Routines
{
    [RuntimeInitializeMethod(RuntimeInitializeLoadType.AfterSceneLoad, 5)]
    static void Late() => Probe.log.Add("late:" + Runtime.GetModule<ProbeModule>().GetType().Name + "," + Runtime.GetModule<Second>().GetType().Name);

    [RuntimeInitializeMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    static async Task Early()
    {
        await Probe.Frames(2);
        Probe.log.Add("early:" + Runtime.initialized);
    }
}
