using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using alviRa.Unity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Framework
{
    public class CoreTests
    {
        /// <summary>
        /// Runtime.Initialize creates every Module of every loaded assembly, once per process, so it runs in a child
        /// process (.probe/RuntimeProbe) that loads only alviRa.Unity and a few modules and routines, and starts as Unity does.
        /// </summary>
        [Fact]
        public void BootCreatesModulesByPriorityThenAwaitsRoutinesInOrder()
        {
            // When DOTNET_HOST_PATH is not set, dotnet is looked up on the path.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "RuntimeProbe.dll") },
                RedirectStandardOutput = true,
            };
            using Process probe = Process.Start(start);
            // The probe prints its log last as one comma-joined line, so only the last line is
            // compared.
            string[] lines = probe.StandardOutput.ReadToEnd().Trim().Split('\n');
            // Reading the output to its end before WaitForExit keeps the child from blocking on a
            // full pipe.
            probe.WaitForExit();

            // Exit code 0 means Runtime.initialized became true within 100 frames. Unmarked has no
            // "+" because no module is registered yet while it initializes. First and Second have
            // one because an earlier module is registered by then. The 2-frame routine "early"
            // finishes before initialized is true, and "late", with priority 5, runs after it.
            Assert.Equal(0, probe.ExitCode);
            // Unmarked first, then by priority; each waits for the one before; routines after all modules.
            Assert.Equal("Unmarked,First+,Second+,early:False,late:Unmarked,Second,initialized", lines[^1].Trim());
        }

        [Fact]
        public void UpdaterRunsUpdatesLateUpdatesDelayAndRepeatCalls()
        {
            var log = new List<string>();
            UpdateHandle update = Updater.AddUpdate(() => log.Add("u"));
            LateUpdateHandle late = Updater.AddLateUpdate(() => log.Add("l"));
            DelayCallHandle delay = Updater.AddDelayCall(0.25f, () => log.Add("d"));
            RepeatCallHandle repeat = Updater.AddRepeatCall(0.2f, () => log.Add("r"));
            bool completed = false;
            delay.onCompleted += () => completed = true;

            Frames.Run(4, 0.1f);
            // Each frame logs the update, then the late update, then any timed call. The repeat
            // call runs in frames 1 and 3 and the 0.25 s delay in frame 2, giving 11 entries over
            // 4 frames.
            Assert.Equal(new[] { "u", "l", "r", "u", "l", "d", "u", "l", "r", "u", "l" }, log);
            Assert.True(completed);

            update.Stop();
            late.Stop();
            repeat.Stop();
            Frames.Run(3, 0.1f);
            // With the three handles stopped and the delay call already run, no further entries
            // are added.
            Assert.Equal(11, log.Count);
        }

        [Fact]
        public void StoppedDelayCallNeitherRunsNorCompletes()
        {
            int calls = 0;
            DelayCallHandle handle = Updater.AddDelayCall(0.1f, () => calls++);
            handle.onCompleted += () => calls++;
            bool stopped = false;
            handle.onStopped += () => stopped = true;

            // Stopping before the first frame raises onStopped, but neither the call nor
            // onCompleted runs; either would increment calls.
            handle.Stop();
            Frames.Run(3, 0.1f);
            Assert.True(stopped);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void OwnersAndGroupsStopTheirCalls()
        {
            int calls = 0;
            var owner = new GameObject("owner");
            Updater.AddUpdate(_ => calls++, owner);
            Updater.AddRepeatCall(0.1f, () => calls++, owner);
            var group = new UpdateGroup();
            group.AddUpdate(() => calls++);
            group.AddDelayCall(0f, () => calls++);
            group.AddRepeatCall(0.1f, () => calls++);

            Frames.Run(1, 0.1f);
            // Frame 1 runs the owner's update and repeat call and the group's update, 0 s delay
            // and repeat call, which makes 5. The delay is then done, so frame 2 adds 4 for a
            // total of 9.
            Assert.Equal(5, calls);
            Frames.Run(1, 0.1f);
            Assert.Equal(9, calls);

            // Destroying the owner and stopping the group end all four remaining calls, so the
            // count stays at 9.
            Object.DestroyImmediate(owner);
            group.Stop();
            Frames.Run(2, 0.1f);
            Assert.Equal(9, calls);

            // A group stays usable after Stop.
            group.AddUpdate(() => calls++);
            Frames.Run(1, 0.1f);
            Assert.Equal(10, calls);
            group.Stop();

            var inactive = new GameObject("inactive");
            inactive.SetActive(false);
            // Adding a call owned by an inactive GameObject throws.
            Assert.Throws<Exception>(() => Updater.AddDelayCall(1f, () => { }, inactive));
            Object.DestroyImmediate(inactive);
        }

        /// <summary>
        /// Records each hook call. canDisable feeds disableable, so a test can make the unit refuse
        /// Disable.
        /// </summary>
        private class Unit : ControlUnit
        {
            public readonly List<string> log = new List<string>();
            public bool canDisable = true;
            protected override bool disableable => canDisable;
            protected override void OnEnable() => log.Add("enable");
            protected override void OnDisable() => log.Add("disable");
            protected override void OnRelease() => log.Add("release");
        }

        [Fact]
        public void ControlUnitHooksRunOnRealTransitionsAndNeverAfterRelease()
        {
            var unit = new Unit();
            unit.Enable();
            unit.Enable();
            unit.Reenable();
            unit.Disable();
            unit.Disable();
            unit.Enable();
            unit.Release();
            unit.Enable();
            // The second Enable and the second Disable log nothing. Reenable logs disable then
            // enable. Release on an enabled unit logs disable, then release. Enable after Release
            // logs nothing.
            Assert.Equal(new[] { "enable", "disable", "enable", "disable", "enable", "disable", "release" }, unit.log);
            Assert.False(unit.enabled);
        }

        [Fact]
        public void UndisableableUnitIgnoresDisableUntilReleased()
        {
            var unit = new Unit { canDisable = false };
            unit.Enable();
            unit.Disable();
            unit.Reenable();
            Assert.True(unit.enabled);
            unit.Release();
            Assert.False(unit.enabled);
            // With disableable false, Disable and Reenable log nothing and the unit stays enabled.
            // Release still leaves it disabled, yet only "release" is logged, not "disable".
            Assert.Equal(new[] { "enable", "release" }, unit.log);
        }
    }
}
