/*
 * Rotates a RectTransform about its z axis, either endlessly at a fixed rate or once toward a
 * target angle along the shorter or longer arc. Both public methods start an iterator through
 * CoroutineStarter and wrap it in a Tweener. Each iterator checks every frame whether the
 * RectTransform still exists and stops once it is gone.
 */
using System;
using System.Collections;
using UnityEngine;

namespace alviRa.Unity.Tween
{
    public static class TweenRectTransform
    {
        #region Rotate

        /// <summary>
        ///     在2D平面上旋转
        /// </summary>
        public static Tweener DoRotate2D(this RectTransform self, float zPreSecond)
        {
            // The returned tween never finishes by itself, because its loop has no exit other than
            // the RectTransform being destroyed.
            return new Tweener(CoroutineStarter.Start(DoRotate2DProcess(self, zPreSecond)));
        }

        /// <summary>
        ///     在2D平面上旋转到指定角度，nearest为true时根据起始角度走最短路径，否则走较长路径。
        /// </summary>
        public static Tweener DoRotate2DTo(this RectTransform self, float z, float duration, bool nearest = true)
        {
            // timeScale is passed as false, so this rotation always advances on unscaled time.
            return new Tweener(CoroutineStarter.Start(DoRotate2DToTargetProcess(self, z, duration, nearest, false)));
        }

        #endregion

        #region Internal

        internal static IEnumerator DoRotate2DToTargetProcess(RectTransform rectTransform, float targetZ,
            float duration, bool nearest, bool timeScale)
        {
            if (!rectTransform)
            {
                yield break;
            }

            var initialRotation = rectTransform.localEulerAngles;

            var time = 0f;
            var startValue = initialRotation.z;

            // Only the target angle goes through GetStandardAngle; the start comes straight from
            // localEulerAngles.
            targetZ = AngleUtility.GetStandardAngle(targetZ);

            var length = targetZ - startValue;

            var absLength = Math.Abs(length);

            float longLength;
            float shortLength;

            // For example, a start of 10 and a target of 350 give length 340, which is over 180.
            // longLength is then 340 and shortLength is -1 * (360 - 340) = -20, so with nearest
            // the rotation turns back through 0 to -10, which is the same as 350.
            if (absLength > 180)
            {
                longLength = length;
                shortLength = (length < 0 ? 1 : -1) * (360 - absLength);
            }
            else
            {
                shortLength = length;
                longLength = (length < 0 ? 1 : -1) * (360 - absLength);
            }

            length = nearest ? shortLength : longLength;

            while (time < duration)
            {
                // The angle is interpolated linearly in time; no curve is applied.
                initialRotation.z = startValue + length * time / duration;
                rectTransform.localRotation = Quaternion.Euler(initialRotation);
                yield return null;
                if (!rectTransform)
                {
                    yield break;
                }

                time += timeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            // The final assignment snaps to the standardised target so the last pose is exact.
            initialRotation.z = targetZ;
            rectTransform.localRotation = Quaternion.Euler(initialRotation);
        }

        internal static IEnumerator DoRotate2DProcess(RectTransform rectTransform, float zPreSecond)
        {
            var eulersPreSecond = new Vector3(0, 0, zPreSecond);

            while (true)
            {
                if (!rectTransform)
                {
                    yield break;
                }

                // zPreSecond is treated as degrees per second. Scaling it by the frame's
                // Time.deltaTime keeps the speed independent of the frame rate, and it follows
                // Time.timeScale.
                rectTransform.Rotate(eulersPreSecond * Time.deltaTime);
                yield return null;
            }
        }

        #endregion
    }
}
