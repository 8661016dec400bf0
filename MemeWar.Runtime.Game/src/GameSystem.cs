/*
 * Static access to one shared curtain panel: Initialize opens and stores it, and EnterCurtain and
 * ExitCurtain forward to it with a one-second default duration.
 */
using alviRa.Unity;
using alviRa.Unity.Tween;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using MemeWar.Runtime.Modules.UI;

namespace MemeWar.Runtime.Game
{
    public static class GameSystem
    {
        private const float defaultDuration = 1f;
        private static CurtainUI curtainUI;

        public static Tweener EnterCurtain(float duration = defaultDuration)
        {
            return curtainUI.Enter(duration);
        }

        public static Tweener ExitCurtain(float duration = defaultDuration)
        {
            return curtainUI.Exit(duration);
        }

        [RuntimeInitializeMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static async Task Initialize()
        {
            // The field stays unset until this open completes, so curtain calls must wait for it.
            curtainUI = await UIModule.OpenPanel<CurtainUI>();
        }
    }
}
