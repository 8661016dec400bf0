/*
 * Shows the battle result panel. OnOpen caches the Animator and disables it. SetResult hides the
 * opposite side's Cycle child, so only the given team's one stays. OnShow re-enables the Animator,
 * so the animation starts only when the panel is shown, not when it opens.
 */
using System.Collections;
using System.Threading.Tasks;
using MemeWar.Runtime.Modules.Audio;
using MemeWar.Runtime.Modules.Input;
using MemeWar.Runtime.Modules.Resources;
using UnityEngine;
using alviRa.Unity.ResourceManagement;
using alviRa.Unity.Modules.UI;
using alviRa.Unity.Tween;

namespace MemeWar.Runtime.Battle
{
    [UIPath("UI/ResultUI")]
    public class ResultUI : UIPanel
    {
        private Animator animator;
        
        protected override Task OnOpen()
        {
            animator = GetComponent<Animator>();
            animator.enabled = false;
            return base.OnOpen();
        }
        
        public void SetResult(TeamType teamType)
        {
            // A value other than Left or Right hides neither child.
            switch (teamType)
            {
                case TeamType.Left:
                    GetGameObject("Cycle/Right").SetActive(false);
                    break;
                case TeamType.Right:
                    GetGameObject("Cycle/Left").SetActive(false);
                    break;
            }
        }

        
        protected override IEnumerator OnShow()
        {
            animator.enabled = true;
            yield break;
        }
    }
}
