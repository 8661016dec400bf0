/*
 * A top-depth panel whose Image fades in with Enter and out with Exit; OnOpen must run first,
 * because it is the only place the image is fetched.
 */
using UnityEngine;
using UnityEngine.UI;
using alviRa.Unity;
using alviRa.Unity.Modules.UI;
using alviRa.Unity.Tween;
using System.Threading.Tasks;

namespace MemeWar.Runtime.Game
{
    [UIPath("UI/CurtainUI")]
    [UIDepth(9999)]
    public class CurtainUI : UIPanel
    {
        private Image image;

        protected override Task OnOpen()
        {
            image = GetComponent<Image>();
            // Lets clicks pass through the curtain.
            image.raycastTarget = false;
            return base.OnOpen();
        }

        public Tweener Enter(float duration)
        {
            return image.DoFade(1, duration);
        }

        public Tweener Exit(float duration)
        {
            return image.DoFade(0, duration, CurveType.InQuart);
        }
    }
}
