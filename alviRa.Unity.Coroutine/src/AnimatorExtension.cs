/*
 * Starts a coroutine that waits out the rest of the current layer-0 animation loop, then may
 * disable the animator.
 */
using System.Collections;
using UnityEngine;
using alviRa.Unity;
using Coroutine = alviRa.Unity.Coroutine;

public static class AnimatorExtension
{
    static public Coroutine WaitUntilFinished(this Animator self, bool disableWhenFinished = false) => CoroutineStarter.Start(WaitUntilFinishedProcess(self, disableWhenFinished));
    static private IEnumerator WaitUntilFinishedProcess(Animator animator, bool disableWhenFinished)
    {
        var info = animator.GetCurrentAnimatorStateInfo(0);

        // This is the time left in the current loop. With length 2 s and normalizedTime 1.25, the
        // wait is 2 × (1 − 0.25) = 1.5 s of scaled time.
        yield return Coroutine.Wait(info.length * (1 - (info.normalizedTime - (int)info.normalizedTime)));

        if (disableWhenFinished) animator.enabled = false;
    }
}
