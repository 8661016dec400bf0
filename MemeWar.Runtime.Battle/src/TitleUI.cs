/*
 * Title panel at UI depth 88 that cycles its tips text alpha while open and fades out when hidden.
 * OnOpen caches the CanvasGroup and text and starts the cycling tween. OnHide hides the tips and
 * waits for the group fade toward 0. OnClose stops the tween.
 */
using System.Collections;
using System.Threading.Tasks;
using MemeWar.Runtime.Modules.Audio;
using MemeWar.Runtime.Modules.Input;
using MemeWar.Runtime.Modules.Resources;
using TMPro;
using UnityEngine;
using alviRa.Unity.ResourceManagement;
using alviRa.Unity.Modules.UI;
using alviRa.Unity.Tween;

namespace MemeWar.Runtime.Battle
{
    [UIPath("UI/TitleUI")]
    [UIDepth(88)]
    public class TitleUI : UIPanel
    {
        private CanvasGroup canvasGroup;
        private TextMeshProUGUI text;
        private Tweener tweener;
        
        protected override Task OnOpen()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            text = GetComponent<TextMeshProUGUI>("Tips/Text");
            tweener = Tweener.DoCycle(0.2f, 1, 1.2f, value => text.alpha = value);
            return base.OnOpen();
        }
        
        protected override IEnumerator OnHide()
        {
            // The tips are switched off before the fade starts, so the cycling text is not visible
            // while the panel fades.
            GetGameObject("Tips").SetActive(false);
            yield return TweenCanvasGroup.DoFade(canvasGroup, 0, 2);
        }

        protected override Task OnClose()
        {
            tweener?.Stop();
            return base.OnClose();
        }
    }
}
