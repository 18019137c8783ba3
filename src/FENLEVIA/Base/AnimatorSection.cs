/*
 * Section that starts its In animator state, runs the base show, waits one frame and then the
 * state's length, and then disables the Animator.
 */
using System.Collections;
using UnityEngine;

namespace FENLEVIA.Base
{
    public class AnimatorSection : SectionBase
    {
        [SerializeField] protected Animator sectionAnimator;
        [SerializeField] private string _animationIn = "In";

        public override IEnumerator ShowSection()
        {
            sectionAnimator.enabled = true;
            sectionAnimator.Play(_animationIn, -1, 0f);

            yield return base.ShowSection();
            yield return null;
            yield return new WaitForSeconds(sectionAnimator.GetCurrentAnimatorStateInfo(0).length);
            sectionAnimator.enabled = false;
        }
    }
}
