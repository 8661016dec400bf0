/*
 * Generic contracts for arithmetic progressions over a value type: terms by index, closest-term
 * and index lookup, and intervals returned as IRange values with min, max and containment.
 */
using System;
using System.Collections.Generic;

namespace alviRa.Unity {
    internal interface IArithmeticProgression<T, K> where T : struct where K : IRange<T> {
        T first { get; }
        T commonDifference { get; }
        T this[Int32 index] { get; }
        K GetInterval(Int32 index);
        T GetClosestTerm(T value);
        Int32 GetTermIndex(T value);
        Int32 GetIntervalIndex(T value);
        T[] ToArray(Int32 length);
        /// <summary>
        /// Fills a caller-supplied array instead of allocating one.
        /// </summary>
        void ToArray(T[] result, Int32 length);
        void ToList(IList<T> result, Int32 length);
    }
    public interface IRange<T> {
        T min { get; }
        T max { get; }
        Boolean Contains(T value);
    }
}
