using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using alviRa.Unity;
using alviRa.Unity.Modules.Input;
using Tests.Resources;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Input
{
    /// <summary>
    /// Creates one key for each of the asset's "Fire" and "Any" actions, inside the group that the
    /// module creates for the "Player" map.
    /// </summary>
    public class PlayerKeys : InputGroup
    {
        public readonly InputActionKey fire, any;

        public PlayerKeys()
        {
            fire = CreateInputActionKey("Fire");
            any = CreateInputActionKey("Any");
        }
    }

    public class TestInputModule : InputModuleBase
    {
        public readonly PlayerKeys keys;
        public readonly InputActionAxis move;

        /// <summary>
        /// The default constructor binds the asset's "Move" action. The other one lets a test name
        /// an action that the asset does not contain.
        /// </summary>
        public TestInputModule() : this("Move") { }

        public TestInputModule(string moveAction)
        {
            keys = CreateInputGroup<PlayerKeys>("Player");
            move = CreateInputActionAxis("Player", moveAction);
        }

        // Runtime.Initialize (other tests) creates every module: this one binds only when a test asks.
        protected override Task Initialize() => Task.CompletedTask;

        public Task Bind() => base.Initialize();
    }

    public class InputTests : IDisposable
    {
        /// <summary>
        /// A JSON fragment appended to each negative and positive binding below, marking it as part
        /// of the composite before it.
        /// </summary>
        private const string Part = "\"isPartOfComposite\":true";
        /// <summary>
        /// Fire is bound to A and Any to any key. Move is fed by two 1D axis composites: left and
        /// right arrows, and Q and E.
        /// </summary>
        private readonly TempAssets assets = new TempAssets("InputActionAsset.inputactions", @"{""name"":""Controls"",""maps"":[{""name"":""Player"",
""actions"":[{""name"":""Fire"",""type"":""Button""},{""name"":""Any"",""type"":""Button""},{""name"":""Move"",""type"":""Value""}],
""bindings"":[{""path"":""<Keyboard>/a"",""action"":""Fire""},{""path"":""<Keyboard>/anyKey"",""action"":""Any""},
{""name"":""Arrows"",""path"":""1DAxis"",""action"":""Move"",""isComposite"":true},
{""name"":""negative"",""path"":""<Keyboard>/leftArrow"",""action"":""Move""," + Part + @"},
{""name"":""positive"",""path"":""<Keyboard>/rightArrow"",""action"":""Move""," + Part + @"},
{""name"":""Keys"",""path"":""1DAxis"",""action"":""Move"",""isComposite"":true},
{""name"":""negative"",""path"":""<Keyboard>/q"",""action"":""Move""," + Part + @"},
{""name"":""positive"",""path"":""<Keyboard>/e"",""action"":""Move""," + Part + @"}]}]}");
        private readonly List<string> log = new List<string>();

        public void Dispose() => assets.Dispose();

        /// <summary>
        /// Creates the module and runs its Bind through TempAssets.Run before returning it.
        /// </summary>
        private static TestInputModule Bound()
        {
            var module = new TestInputModule();
            TempAssets.Run(module.Bind());
            return module;
        }

        private static void Tap(Key key)
        {
            Keyboard.current.Press(key);
            Keyboard.current.Release(key);
        }

        [Fact]
        public void KeyAxisAndPointerActionsFireFromStandInInput()
        {
            var module = Bound();
            module.keys.fire.onDown.Add(() => log.Add("down"));
            module.keys.fire.onUp.Add(() => log.Add("up"));
            module.move.onChanged += value => log.Add("move " + value);
            module.screenPoint.onChanged += point => log.Add("point " + point);
            var anyKey = module.keys.any.onDown.WaitInput();

            // Pressing A logs down and then up, and the same tap also completes the wait on the
            // any-key event.
            Tap(Key.A);
            // While the right arrow is held, Q brings the axis to -1. The releases that follow add
            // no further move entries to the log.
            Keyboard.current.Press(Key.RightArrow);
            Keyboard.current.Press(Key.Q);
            Keyboard.current.Release(Key.RightArrow);
            Keyboard.current.Release(Key.Q);
            Mouse.current.MoveTo(new Vector2(10, 20));
            Mouse.current.MoveTo(new Vector2(30, 40));

            Assert.True(anyKey.IsCompleted);
            Assert.Equal(new[] { "down", "up", "move 1", "move -1", "point (10.00, 20.00)", "point (30.00, 40.00)" }, log);
            Assert.Equal(new Vector2(30, 40), module.screenPoint.GetValue());
        }

        [Fact]
        public void KeyEventsRunNewestFirstWithOnceBlockingAsyncBlockingAndPermanentBlockers()
        {
            // Tap by tap: the newest listener runs first, giving once and then plain. The blocking
            // one-shot then stops plain for one tap. The permanent blocker stops everything until
            // it is removed, and then plain runs again while the wait completes.
            var down = Bound().keys.fire.onDown;
            down.Add(() => log.Add("plain"));
            down.AddOnce(() => log.Add("once"));
            Tap(Key.A);
            down.AddBlockOnce(() => log.Add("block"));
            Tap(Key.A);
            var blocker = down.AddBlock();
            Tap(Key.A);
            down.RemoveBlock(blocker);
            var waiting = down.WaitInput();
            Tap(Key.A);
            Assert.True(waiting.IsCompleted);

            var gate = new TaskCompletionSource<bool>();
            // While the async blocker's task is pending, the next tap reaches no listener. Once
            // the task completes and a frame has run, plain runs again.
            down.AddAsyncBlockingOnce(() => { log.Add("async"); return gate.Task; });
            Tap(Key.A);
            Tap(Key.A);
            gate.SetResult(true);
            Frames.Run(1);
            Tap(Key.A);

            // A faulted async blocker lets the listeners run again; a Clear during the call lets it end.
            var failing = new TaskCompletionSource<bool>();
            down.AddAsyncBlockingOnce(() => failing.Task);
            Tap(Key.A);
            failing.SetException(new System.Exception("listener failed"));
            Frames.Run(1);
            // Clear called inside a listener still lets the current call reach plain, but the next
            // tap finds no listeners.
            down.Add(() => { log.Add("clear"); down.Clear(); });
            Tap(Key.A);
            Tap(Key.A);

            Assert.Equal(new[] { "once", "plain", "block", "plain", "async", "plain", "clear", "plain" }, log);
        }

        [Fact]
        public void DisableStopsTheActionsAndUIInputButNotThePointer()
        {
            var module = Bound();
            module.keys.fire.onDown.Add(() => log.Add("down"));
            module.screenPoint.onChanged += point => log.Add("point");

            // Disabling stops the key actions and the event system's UI input module, but the
            // pointer still reports its moves.
            module.Disable();
            Tap(Key.A);
            Mouse.current.MoveTo(new Vector2(5, 5));
            Assert.False(Runtime.eventSystem.inputModule.enabled);
            module.Enable();
            Tap(Key.A);

            Assert.Equal(new[] { "point", "down" }, log);
            Assert.True(Runtime.eventSystem.inputModule.enabled);
        }

        [Fact]
        public void BindingFailsOnAnActionMissingFromTheAsset()
        {
            // The asset has no "Jump" action, so binding faults with an ArgumentException wrapped
            // inside the task's AggregateException.
            var bind = new TestInputModule("Jump").Bind();
            Frames.Until(() => bind.IsCompleted, 5f);
            Assert.IsType<ArgumentException>(bind.Exception.InnerException);
        }
    }
}
