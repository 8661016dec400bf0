/*
 * Shakes the object it sits on by offsetting it around a fixed center each LateUpdate while a
 * countdown runs, then puts it back exactly on the center. Shake starts or extends that countdown.
 */
using UnityEngine;

namespace MemeWar.Runtime.Battle
{
    /// <summary>
    /// 主相机震动: 在震动开始时的位置附近抖动, 结束后回到该位置
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        private static readonly float strength = 0.15f;

        private Vector3 center;
        private float timeLeft;

        public void Shake(float duration)
        {
            // 震动中再次震动只延长时间, 中心不变
            if (timeLeft <= 0)
                center = transform.position;
            timeLeft = duration;
        }

        private void LateUpdate()
        {
            if (timeLeft <= 0)
                return;

            timeLeft -= Time.deltaTime;
            // Game time times 60 gives a fast wobble; the y wave runs 1.3 times faster than x, so
            // the path is not a circle.
            float t = Time.time * 60;
            transform.position = timeLeft > 0
                ? center + new Vector3(Mathf.Sin(t), Mathf.Cos(t * 1.3f), 0) * strength
                : center;
        }
    }
}
