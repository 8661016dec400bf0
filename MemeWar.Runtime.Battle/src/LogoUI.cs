using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using alviRa.Unity;
using alviRa.Unity.Modules.UI;
using alviRa.Unity.Tween;

namespace MemeWar.Runtime.Battle
{
    [UIPath("UI/LogoUI")]
    [UIDepth(99)]
    public class LogoUI : UIPanel
    {
        private static readonly float showTime = 2;

        private CanvasGroup canvasGroup;

        protected override Task OnOpen()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // Opening does not wait for the logo: it stays over the title for a while, then fades
            // out by itself.
            Updater.AddDelayCall(showTime, () => Hide());
            return base.OnOpen();
        }

        protected override IEnumerator OnHide()
        {
            yield return TweenCanvasGroup.DoFade(canvasGroup, 0, 1);
        }
    }
}
