using System.Collections.Generic;
using System.Linq;
using alviRa.Unity.Tween.Text;
using TMPro;
using UnityEngine;
using Xunit;
using Coroutine = alviRa.Unity.Coroutine;

namespace Tests.Tween
{
    public class TypewriterTests
    {
        private const float frame = 0.25f;

        private static TextMeshProUGUI NewText() => new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();

        private static Color32[] Corners(TextMeshProUGUI text) =>
            text.textInfo.characterInfo.Select(c => text.textInfo.meshInfo[0].colors32[c.vertexIndex + 2]).ToArray();

        private static byte[] Alphas(TextMeshProUGUI text) => Corners(text).Select(c => c.a).ToArray();

        [Fact]
        public void TypewriterEmitsGrowingStringsWithTheirRichTextClosed()
        {
            var tokens = new List<string>();
            bool completed = false;
            var typewriter = new Typewriter("a<color=#ff0000><b>b</b>c</color>d", 0.5f, true);
            typewriter.onUpdate += tokens.Add;
            typewriter.onCompleted += () => completed = true;

            typewriter.Start();
            Frames.Until(() => completed, 5f, frame);

            Assert.Equal(new[] { "a", "a<color=#ff0000><b>b</b></color>", "a<color=#ff0000><b>b</b>c</color>", "a<color=#ff0000><b>b</b>c</color>d" }, tokens);

            // A closing tag that does not match falls back to one string per character.
            tokens.Clear();
            completed = false;
            typewriter.Start("<b>x</i>");
            Frames.Until(() => completed, 5f, frame);
            Assert.Equal(new[] { "<", "<b", "<b>", "<b>x", "<b>x<", "<b>x</", "<b>x</i", "<b>x</i>" }, tokens);

            // Starting again during a run stops it: only the new run's strings follow, and it completes once.
            tokens.Clear();
            int completions = 0;
            typewriter.onCompleted += () => completions++;
            typewriter.Start("abc");
            Frames.Run(1, frame);
            typewriter.Start("xy");
            Frames.Run(12, frame);
            Assert.Equal(new[] { "a", "x", "xy" }, tokens);
            Assert.Equal(1, completions);
        }

        [Fact]
        public void StandardTypewriterRevealsPausesRestartsAndStops()
        {
            TextMeshProUGUI text = NewText();
            var typewriter = new StandardTypewriter(0.5f) { textMeshProUGUI = text };
            var events = new List<string>();
            typewriter.onCompleted += () => events.Add("completed");
            typewriter.onStopped += () => events.Add("stopped");

            // A character shows one interval after the one before it; tags are no characters and tint theirs.
            typewriter.Start("a<color=#ff0000>b</color>c");
            Frames.Run(3, frame);
            Assert.Equal(new byte[] { 255, 0, 0 }, Alphas(text));
            Assert.Equal(new Color32(255, 0, 0, 0), Corners(text)[1]);
            typewriter.Pause();
            Frames.Run(4, frame);
            Assert.Equal(new byte[] { 255, 0, 0 }, Alphas(text));
            typewriter.Unpause();
            Frames.Run(2, frame);
            Assert.Equal(new byte[] { 255, 255, 0 }, Alphas(text));

            // Starting again during a run keeps the new text and the text's own colour.
            typewriter.Start("xyz");
            Frames.Until(() => events.Contains("completed"), 5f, frame);
            Assert.Equal(new[] { "stopped", "completed" }, events);
            Assert.Equal("xyz", text.text);
            Assert.Equal(1f, text.color.a);
            Assert.Equal(new byte[] { 255, 255, 255 }, Alphas(text));

            typewriter.Start("again");
            Frames.Run(3, frame);
            typewriter.Stop();
            Assert.Equal(1f, text.color.a);
            Assert.Equal(new byte[] { 255, 255, 255, 255, 255 }, Alphas(text));

            // Started without a text, it reveals the component's own.
            typewriter.Start();
            Frames.Run(1, frame);
            Assert.Equal("again", text.text);

            // Started on another component, it leaves the first one's text shown.
            typewriter.Start(NewText(), "b");
            Assert.Equal(1f, text.color.a);
        }

        [Fact]
        public void FadeinTypewriterSweepsAcrossTheLinesPausesAndStops()
        {
            TextMeshProUGUI text = NewText();
            var typewriter = new FadeinTypewriter(text, false) { singleLineFadeinDuration = 1f, enableDebug = true };

            // The window sweeps a line of 10 characters in 1 s, then the next line.
            Coroutine run = typewriter.Start("abcdefghij\nkl");
            Frames.Run(2, frame);
            Color32[] corners = Corners(text);
            // Characters the window has passed are lit (white in debug colours), those it has not reached are clear.
            Assert.Equal(new Color32(255, 255, 255, 255), corners[2]);
            Assert.Equal(0, corners[12].a);

            typewriter.Pause();
            Frames.Run(4, frame);
            Assert.Equal(corners, Corners(text));
            typewriter.Unpause();
            Frames.Run(2, frame);
            Assert.Equal(0, Alphas(text)[12]);
            Frames.Run(3, frame);
            Assert.False(run.running);
            Assert.Equal(1f, text.color.a);
            Assert.All(Alphas(text), a => Assert.Equal(255, a));

            run = typewriter.Start("xy");
            Frames.Run(1, frame);
            typewriter.Stop();
            Assert.False(run.running);
            Assert.Equal(1f, text.color.a);
            Assert.All(Alphas(text), a => Assert.Equal(255, a));

            // Started on another component during a run, it leaves the first one's text shown.
            typewriter.Start("xy");
            Frames.Run(1, frame);
            typewriter.Start(NewText(), "zw", 0.1f, 1f);
            Assert.Equal(1f, text.color.a);
        }
    }
}
