/*
 * Declares eleven curve kinds as a plain enum, numbered 0 through 10 in order.
 */
namespace alviRa.Unity.Tween
{
  public enum CurveType
  {
    Linear, Jelly, InBack, InSine, InCubic, OutSine, OutBack, OutCirc, OutCubic, JellyReverse, InQuart
  }
}
