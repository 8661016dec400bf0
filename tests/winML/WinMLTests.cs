/*
 * Round-trips an object graph through the winML serializer and through the
 * alviRa.Unity.Serialization wrappers, in text, file and async forms, then checks what comes back.
 * Graph.Fill builds values covering primitives, escaped text, flags, nullables, structs, records,
 * shared references, mixed lists and a nested generic, and Check compares a deserialized copy with
 * a freshly filled one while asserting that shared references are still shared. UnityGraph adds
 * Unity value types on top of that. Further tests read hand-written text, replay a deserialized
 * Process, and check the exceptions thrown for wrong kinds and reentrant calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using alviRa.Sequencing.Process;
using alviRa.Unity.Serialization;
using alviRa.winML;
using alviRa.winML.Exceptions;
using UnityEngine;
using Xunit;

namespace Tests.WinML
{
    /// <summary>
    /// Combinable values, so one field or dictionary key can hold several flags at once.
    /// </summary>
    [System.Flags] public enum Flags { None = 0, A = 1, B = 2, C = 4 }
    public struct Pt { public int x, y; }
    public class Box<T> { public T v; }
    public class Money { public int cents; public string currency; }
    public class Node { public string name; public Node child; public Node(string name) => this.name = name; }
    /// <summary>
    /// A record compares by value, so Equal passes while NotSame proves two instances were kept.
    /// </summary>
    public record Pair { public int a; }

    public class Graph
    {
        public int i; public long l; public float f; public double d; public bool b;
        public string s, nothing;
        public List<int> ints = new List<int>();
        public List<int> intsAgain;
        public Dictionary<Flags, Node> map;
        public Flags flags;
        public Node shared, nested;
        public List<Node> nodes;
        public int? some, none;
        public Pt pt;
        public Money money, moneyAgain;
        public List<object> mixed;
        public object nestedGeneric, box;
        [WinMLSerializable] private int hidden;
        [WinMLSerializable] private string secret;
        public Pair pair, equalPair;
        [WinMLSerializable] public int prop { get => hidden; set => hidden = value; }

        public virtual void Fill()
        {
            // One node is reached from the map, the end of the nested chain and the list; Check
            // asserts Same on each, so reference identity must survive. The string mixes quotes, a
            // comma, CRLF and a backslash to exercise escaping.
            var shared = new Node("shared");
            (i, l, f, d, b, s, flags) = (-7, long.MaxValue, 0.1f, 1e-300, true, "say \"hi\", then\r\nnew line \\ ok", Flags.A | Flags.C);
            map = new Dictionary<Flags, Node> { [Flags.A | Flags.B] = shared, [Flags.None] = null };
            this.shared = shared;
            nested = new Node("outer") { child = new Node("inner") { child = shared } };
            nodes = new List<Node> { shared, null };
            (some, pt, prop, secret) = (5, new Pt { x = 3, y = -4 }, 42, "kept");
            (pair, equalPair) = (new Pair { a = 1 }, new Pair { a = 1 });
            // One Money instance sits in two fields and is written by a custom function; Check
            // asserts they are still one object.
            money = moneyAgain = new Money { cents = 1250, currency = "EUR" };
            // List equality uses each element's Equals, so 1 read back as a long, or 3f as a
            // double, would fail.
            mixed = new List<object> { 1, 2L, 3f, "x", Flags.B, null };
            nestedGeneric = new Dictionary<string, List<int>> { ["k"] = new List<int> { 9 } };
            box = new Box<string> { v = "boxed" };
            ints.AddRange(new[] { 1, 2, 3 });
            // Aliases the list, so the copy must keep one list rather than write it twice.
            intsAgain = ints;
        }

        public virtual void Check()
        {
            // The instance being checked is the deserialized copy; a fresh Fill supplies the
            // expected values.
            var e = new Graph();
            e.Fill();
            // none is never set by Fill, so both sides must be null.
            Assert.Equal((e.i, e.l, e.f, e.d, e.b, e.s, e.flags, e.some, e.none, e.pt, e.prop),
                (i, l, f, d, b, s, flags, some, none, pt, prop));
            // A private field of a base class is kept; equal instances stay two.
            Assert.Equal("kept", secret);
            Assert.Equal(pair, equalPair);
            Assert.NotSame(pair, equalPair);
            Assert.Null(nothing);
            Assert.Equal(e.ints, ints);
            Assert.Same(ints, intsAgain);
            Assert.Same(shared, map[Flags.A | Flags.B]);
            Assert.Null(map[Flags.None]);
            Assert.Same(shared, nested.child.child);
            Assert.Equal("inner", nested.child.name);
            Assert.Same(shared, nodes[0]);
            Assert.Null(nodes[1]);
            Assert.Equal((1250, "EUR"), (money.cents, money.currency));
            Assert.Same(money, moneyAgain);
            Assert.Equal(e.mixed, mixed);
            Assert.Equal(9, ((Dictionary<string, List<int>>)nestedGeneric)["k"][0]);
            Assert.Equal("boxed", ((Box<string>)box).v);
        }
    }

    public class LogStep : GeneralStep
    {
        public string word;
        /// <summary>
        /// Appends its word to the List&lt;string&gt; that was handed to Play, so the list records
        /// the order in which steps ran.
        /// </summary>
        public override void Execute(ProcessContext processContext) => processContext.GetData<List<string>>().Add(word);
    }

    public class UnityGraph : Graph
    {
        public Rect rect;
        public Vector2Int cell;
        public AnimationCurve curve;

        public override void Fill()
        {
            base.Fill();
            (rect, cell, curve) = (new Rect(1.5f, -2, 30, 40), new Vector2Int(3, -4), new AnimationCurve());
            // Nonzero tangents and weights with weightedMode Both make the keyframe comparison
            // cover every field.
            curve.AddKey(new Keyframe(0, 1, 0.5f, -0.5f, 0.25f, 0.75f) { weightedMode = WeightedMode.Both });
            curve.AddKey(new Keyframe(2, 3, 0, 0, 0, 0));
        }

        public override void Check()
        {
            base.Check();
            var e = new UnityGraph();
            e.Fill();
            Assert.Equal((e.rect, e.cell), (rect, cell));
            Assert.Equal(e.curve.keys, curve.keys);
        }
    }

    public class WinMLTests
    {
        /// <summary>
        /// Builds and fills a graph, so each serialize call gets a fresh object.
        /// </summary>
        static T Make<T>() where T : Graph, new()
        {
            var graph = new T();
            graph.Fill();
            return graph;
        }

        /// <summary>
        /// Text, file and async forms; serializer and deserializer are WinML's or alviRa.Unity.Serialization's wrappers.
        /// </summary>
        static async Task<string> RoundTrips<T>(dynamic serializer, dynamic deserializer, string path) where T : Graph, new()
        {
            // The text form is returned so the caller can compare later writes with it.
            string text = serializer.Serialize(Make<T>());
            ((T)deserializer.Deserialize<T>(text)).Check();
            // Each form serializes its own fresh graph, so the checks do not depend on each other.
            serializer.Serialize(Make<T>(), path);
            ((T)deserializer.DeserializeFromFile<T>(path)).Check();
            ((T)await deserializer.DeserializeAsync<T>((string)await serializer.SerializeAsync(Make<T>()))).Check();
            await serializer.SerializeAsync(Make<T>(), path);
            ((T)await deserializer.DeserializeFromFileAsync<T>(path)).Check();
            return text;
        }

        /// <summary>
        /// One temp file shared by every test here; the hand-written test creates its directory
        /// before writing.
        /// </summary>
        static readonly string path = Path.Combine(Path.GetTempPath(), "winml-test", "graph.txt");

        [Fact]
        public async Task GraphRoundTripsThroughWinML()
        {
            var serializer = new WinMLSerializer();
            // Money is written as "cents,currency", e.g. "1250,EUR", and ReadMoney parses it back.
            serializer.AddSerializationFunction<Money>(m => m.cents + "," + m.currency);
            var deserializer = new WinMLDeserializer();
            deserializer.AddDeserializationFunction(ReadMoney);
            var text = await RoundTrips<Graph>(serializer, deserializer, path);

            // the parsed tree writes the same text back
            serializer.Serialize(deserializer.Deserialize(text), path);
            // The tree parsed without a target type, written to the file, matches the original
            // text exactly.
            Assert.Equal(text, File.ReadAllText(path));
            // Async parsing into object must give the same text back as well.
            Assert.Equal(text, serializer.Serialize(await deserializer.DeserializeAsync(text, typeof(object))));
        }

        [Fact]
        public async Task UnityGraphRoundTripsThroughSerializer()
        {
            // Same dynamic calls as the winML pair, but the wrappers register their functions
            // under different method names.
            var serializer = new Serializer();
            serializer.AddCustomSerializationFunction<Money>(m => m.cents + "," + m.currency);
            var deserializer = new Deserializer();
            deserializer.AddCustomDeserializationFunction(ReadMoney);
            await RoundTrips<UnityGraph>(serializer, deserializer, path);

            // A culture whose decimal separator is a comma writes the same text.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                await RoundTrips<UnityGraph>(serializer, deserializer, path);
            }
            finally
            {
                // Restored in finally so the culture change cannot leak into other tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// "1250,EUR" splits into "1250" and "EUR", giving cents 1250 and currency EUR.
        /// </summary>
        static Money ReadMoney(string text) => new Money { cents = int.Parse(text.Split(',')[0]), currency = text.Split(',')[1] };

        [Fact]
        public void HandWrittenMultiLineFileReads()
        {
            // Objects carry an id after "&"; "2 *" in the list refers back to the node written as
            // "& 2", which is why the list's first element must be the same node as the map value.
            // "4L" is accepted for a double, and the text between carets goes to ReadMoney.
            var text = @"Tests.WinML.Graph & 0 {
                i = 1, l = 2, f = 3, d = 4L, b = false,
                s = ""two
lines"",
                flags = Tests.WinML.Flags & A, B,
                map = < Tests.WinML.Flags , Tests.WinML.Node > & 1 (
                    Tests.WinML.Flags & B, C : Tests.WinML.Node & 2 { name = ""n"" }
                ),
                nodes = <Tests.WinML.Node> & 3 [ 2 * , null ],
                some = ? null,
                money = Tests.WinML.Money & 4 ^5,USD^
            }";
            // File.WriteAllText does not create missing directories.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            var deserializer = new WinMLDeserializer();
            deserializer.AddDeserializationFunction(ReadMoney);
            var g = deserializer.DeserializeFromFile<Graph>(path);
            // The \r is stripped because the verbatim string's line break depends on how this file
            // was saved.
            Assert.Equal((1, 2L, 3f, 4d, false, "two\nlines", Flags.A | Flags.B), (g.i, g.l, g.f, g.d, g.b, g.s.Replace("\r", ""), g.flags));
            Assert.Same(g.map[Flags.B | Flags.C], g.nodes[0]);
            Assert.Equal((null, 5, "USD"), (g.some, g.money.cents, g.money.currency));
        }

        [Fact]
        public void ProcessWithStepsRoundTripsAndPlays()
        {
            var process = new Process();
            ((StartStep)process.startStep).nextStepsList.Add("a");
            // Step b is muted, so its word is never logged, but its link to c is still followed: c
            // runs once from a and once through b, giving hello, world, world.
            process.AddStep(new LogStep { guid = "a", word = "hello", nextStepsList = { "b", "c" } });
            process.AddStep(new LogStep { guid = "b", word = "muted", muted = true, nextStepsList = { "c" } });
            process.AddStep(new LogStep { guid = "c", word = "world" });

            // Played after a round-trip, so the steps, the muted flag and the next-step links must
            // all survive serialization.
            var copy = new WinMLDeserializer().Deserialize<Process>(new WinMLSerializer().Serialize(process));
            var log = new List<string>();
            copy.Play(log);
            Assert.Equal(new[] { "hello", "world", "world" }, log);
        }

        [Fact]
        public void WrongKindAndReentrantCallsThrow()
        {
            // A long literal cannot be read as an int, yet it is accepted as a double, as the
            // check below shows.
            Assert.Throws<WinMLDataTypeException>(() => new WinMLDeserializer().Deserialize<int>("5L"));
            // A number where the string field s is expected is rejected.
            Assert.Throws<WinMLDataTypeException>(() => new WinMLDeserializer().Deserialize<Graph>("Tests.WinML.Graph&0{s=1}"));
            Assert.Equal(5d, new WinMLDeserializer().Deserialize<double>("5L"));

            var deserializer = new WinMLDeserializer();
            // The custom function calls back into the same deserializer, and that nested call
            // throws; the next plain call shows it is still usable.
            deserializer.AddDeserializationFunction(t => new Money { cents = deserializer.Deserialize<int>(t) });
            Assert.Throws<MultithreadingNotSupportedException>(() => deserializer.Deserialize<Money>("Tests.WinML.Money&0^1^"));
            Assert.Equal(3, deserializer.Deserialize<int>("3"));

            var serializer = new WinMLSerializer();
            // The same reentrant pattern on the serializer side throws the same exception.
            serializer.AddSerializationFunction<Money>(m => serializer.Serialize(m.cents));
            Assert.Throws<MultithreadingNotSupportedException>(() => serializer.Serialize(new Money()));

            // What has no winML form fails instead of being written empty, and each failure leaves the
            // serializer usable.
            Assert.Throws<System.Exception>(() => serializer.Serialize(new Box<int[]> { v = new[] { 1 } }));
            Assert.Throws<System.Exception>(() => serializer.Serialize(new Box<byte> { v = 7 }));
            Assert.Equal("5", serializer.Serialize(5));
        }
    }
}
