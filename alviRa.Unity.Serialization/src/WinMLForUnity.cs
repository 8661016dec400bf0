/*
 * Converts Vector2Int, Rect and AnimationCurve to and from comma-separated text and registers
 * these conversions on WinML serializers and deserializers. Writers fill a per-thread
 * StringBuilder with invariant-culture numbers. Readers cut the text into fields with SplitOnce,
 * which scans a span for the first separator without allocating substrings, and then parse each
 * field. A curve is written as keyframes of seven comma-separated fields joined by '|', so reading
 * splits on '|' first and then on commas. Each reader expects fields in the same order as its
 * writer.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using alviRa.winML;

namespace alviRa.Unity.Serialization
{
    internal static class WinMLForUnity
    {
        /// <summary>
        /// One builder per thread is shared by every serialization function here, so serializers
        /// running on other threads do not mix their text. Each function empties it first and copies
        /// the result out with ToString before returning.
        /// </summary>
        [ThreadStatic] private static StringBuilder stringBuilder;

        /// <summary>
        /// Numbers are written and read in the invariant culture, so a decimal comma never meets the
        /// field separator and the text reads the same on every machine.
        /// </summary>
        private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Called from each Serializer constructor, so every Serializer can handle these three
        /// Unity types.
        /// </summary>
        public static void AddToSerializer(WinMLSerializer winMLSerializer)
        {
            winMLSerializer.AddSerializationFunction<Rect>(RectSerializationFunction);
            winMLSerializer.AddSerializationFunction<Vector2Int>(Vector2IntSerializationFunction);
            winMLSerializer.AddSerializationFunction<AnimationCurve>(AnimationCurveSerializationFunction);
        }

        public static void AddToDeserializer(WinMLDeserializer winMLDeserializer)
        {
            winMLDeserializer.AddDeserializationFunction(RectDeserializationFunction);
            winMLDeserializer.AddDeserializationFunction(Vector2IntDeserializationFunction);
            winMLDeserializer.AddDeserializationFunction(AnimationCurveDeserializationFunction);
        }


        #region Vector2Int
        /// <summary>
        /// Writes "x,y", so (3, -4) becomes "3,-4". The builder is created the first time it is
        /// used on a thread and reset to length 0, because it still holds the text from the
        /// previous call.
        /// </summary>
        public static string Vector2IntSerializationFunction(Vector2Int vector2Int)
        {
            (stringBuilder ??= new StringBuilder(24)).Length = 0;
            stringBuilder.Append(vector2Int.x.ToString(culture));
            stringBuilder.Append(',');
            stringBuilder.Append(vector2Int.y.ToString(culture));
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Splits at the first comma and parses each half as an integer, so "3,-4" gives (3, -4).
        /// Null or comma-free text leaves both spans empty, so int.Parse throws a FormatException.
        /// </summary>
        public static Vector2Int Vector2IntDeserializationFunction(string text)
        {
            SplitOnce(text.AsSpan(), ',', out var xText, out var yText);
            
            return new Vector2Int(
                int.Parse(xText, NumberStyles.Integer, culture),
                int.Parse(yText, NumberStyles.Integer, culture)
            );
        }
        #endregion
        #region Rect
        /// <summary>
        /// Writes x, y, width and height in that order, so a Rect at (1.5, 2) with size 10 by 20
        /// becomes "1.5,2,10,20".
        /// </summary>
        public static string RectSerializationFunction(Rect rect)
        {
            (stringBuilder ??= new StringBuilder(24)).Length = 0;
            stringBuilder.Append(rect.x.ToString(culture));
            stringBuilder.Append(',');
            stringBuilder.Append(rect.y.ToString(culture));
            stringBuilder.Append(',');
            stringBuilder.Append(rect.width.ToString(culture));
            stringBuilder.Append(',');
            stringBuilder.Append(rect.height.ToString(culture));

            return stringBuilder.ToString();
        }

        public static Rect RectDeserializationFunction(string text)
        {
            // Takes fields from left to right: "1.5,2,10,20" gives x "1.5" and rest "2,10,20",
            // then y "2" and rest "10,20", then width "10" and height "20".
            SplitOnce(text.AsSpan(), ',', out var xText, out var remainingText);
            SplitOnce(remainingText, ',', out var yText, out remainingText);
            SplitOnce(remainingText, ',', out var widthText, out var heightText);

            // A missing field leaves an empty span, so float.Parse throws a FormatException.
            return new Rect(
                float.Parse(xText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                float.Parse(yText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                float.Parse(widthText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                float.Parse(heightText, NumberStyles.Float | NumberStyles.AllowThousands, culture)
            );
        }
        #endregion
        #region AnimationCurve
        /// <summary>
        /// Each keyframe becomes time,value,inTangent,outTangent,inWeight,outWeight,weightedMode
        /// followed by '|'. For example, a key at time 0 with value 1, zero tangents, weights 0.5
        /// and mode None becomes "0,1,0,0,0.5,0.5,None".
        /// </summary>
        public static string AnimationCurveSerializationFunction(AnimationCurve animationCurve)
        {
            (stringBuilder ??= new StringBuilder(24)).Length = 0;
            Keyframe[] keyframes = animationCurve.keys;
            int length = keyframes.Length;

            // An empty curve skips the loop and gives an empty string, which the reader turns back
            // into an empty curve.
            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    Keyframe keyframe = keyframes[i];
                    stringBuilder.Append(keyframe.time.ToString(culture));
                    stringBuilder.Append(',');
                    stringBuilder.Append(keyframe.value.ToString(culture));
                    stringBuilder.Append(',');
                    stringBuilder.Append(keyframe.inTangent.ToString(culture));
                    stringBuilder.Append(',');
                    stringBuilder.Append(keyframe.outTangent.ToString(culture));
                    stringBuilder.Append(',');
                    stringBuilder.Append(keyframe.inWeight.ToString(culture));
                    stringBuilder.Append(',');
                    stringBuilder.Append(keyframe.outWeight.ToString(culture));
                    stringBuilder.Append(',');
                    // StringBuilder writes the enum as its name, and AddKeyframe reads it back
                    // with Enum.Parse.
                    stringBuilder.Append(keyframe.weightedMode);
                    stringBuilder.Append('|');
                }
                
                // Drops the trailing '|' after the last keyframe. The length guard above matters
                // because setting Length to -1 on an empty builder would throw.
                stringBuilder.Length--;
            }

            return stringBuilder.ToString();
        }

        public static AnimationCurve AnimationCurveDeserializationFunction(string text)
        {
            // Null gives null and empty text gives an empty curve, matching what the writer
            // produces for an empty curve.
            if (text == null)
                return null;
            
            var animationCurve = new AnimationCurve();

            if (text.Length == 0)
                return animationCurve;
            
            ReadOnlySpan<char> remainingText = text.AsSpan();
            
            // Each pass treats the text before the next '|' as one keyframe. When no '|' is left,
            // SplitOnceReuse returns false and leaves remainingText as it was, so the last
            // keyframe is handled by the call below. For "a|b|c" the loop adds a and b, and c is
            // added afterwards.
            while (SplitOnceReuse(remainingText, '|', out var data, ref remainingText))
            {
                AddKeyframe(data);
            }
            AddKeyframe(remainingText);

            return animationCurve;

            // A local function that adds to the captured curve. It reuses its data parameter as
            // the rest of the fields while each field is split off, so the seventh field ends up
            // in weightedModeText.
            void AddKeyframe(ReadOnlySpan<char> data)
            {
                SplitOnce(data, ',', out var timeText, out data);
                SplitOnce(data, ',', out var valueText, out data);
                SplitOnce(data, ',', out var inTangentText, out data);
                SplitOnce(data, ',', out var outTangentText, out data);
                SplitOnce(data, ',', out var inWeightText, out data);
                SplitOnce(data, ',', out var outWeightText, out var weightedModeText);
                
                // A keyframe with fewer than seven fields leaves empty spans, so float.Parse
                // throws. Enum.Parse accepts the name written by the serializer and throws
                // ArgumentException for a name it does not know.
                var keyframe = new Keyframe(
                    float.Parse(timeText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                    float.Parse(valueText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                    float.Parse(inTangentText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                    float.Parse(outTangentText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                    float.Parse(inWeightText, NumberStyles.Float | NumberStyles.AllowThousands, culture),
                    float.Parse(outWeightText, NumberStyles.Float | NumberStyles.AllowThousands, culture)
                )
                {
                    weightedMode = (WeightedMode)Enum.Parse(typeof(WeightedMode), weightedModeText.ToString())
                };
                
                animationCurve.AddKey(keyframe);
            }
        }
        #endregion

        /// <summary>
        /// Unlike SplitOnce, on failure this leaves 'after' untouched, so the caller keeps the
        /// unsplit rest for its last step.
        /// </summary>
        private static bool SplitOnceReuse(ReadOnlySpan<char> textSpan, char separator, out ReadOnlySpan<char> before, ref ReadOnlySpan<char> after)
        {
            // Only the first separator counts; any later ones stay in 'after' for the caller's
            // next split.
            for (int i = 0; i < textSpan.Length; i++)
            {
                if (textSpan[i] == separator)
                {
                    before = textSpan[..i];
                    after = textSpan[(i + 1)..];
                    
                    return true;
                }
            }

            // 'before' must be assigned because it is an out parameter, while 'after' is a ref
            // parameter and keeps the caller's value.
            before = default;
            return false;
        }
        
        /// <summary>
        /// On success 'before' is the text before the first separator and 'after' is the text after it.
        /// With no separator, both are empty.
        /// </summary>
        private static bool SplitOnce(ReadOnlySpan<char> textSpan, char separator, out ReadOnlySpan<char> before, out ReadOnlySpan<char> after)
        {
            // Finds only the first separator, so callers can take fields one at a time by passing
            // 'after' back in.
            for (int i = 0; i < textSpan.Length; i++)
            {
                if (textSpan[i] == separator)
                {
                    before = textSpan[..i];
                    after = textSpan[(i + 1)..];
                    
                    return true;
                }
            }

            // Clearing 'after' as well means a missing field shows up as empty spans, which makes
            // the later Parse call throw.
            before = after = default;
            return false;
        }
    }
}
