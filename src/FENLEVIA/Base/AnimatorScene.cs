/*
 * Scene that adds In and Out animator states to the SceneBase show and dismiss steps. The Animator
 * is enabled for each transition coroutine and disabled only in ShowDone and DismissDone, so those
 * must be called after the coroutines finish.
 */
using System.Collections;
using UnityEngine;

namespace FENLEVIA.Base
{
    public abstract class AnimatorScene : SceneBase
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private string _animationIn = "In";
        [SerializeField] private string _animationOut = "Out";

        protected AnimatorScene()
        {
        }

        public override IEnumerator ShowWill()
        {
            _animator.enabled = true;
            yield return base.ShowWill();
            // The In state starts only after the base canvas reveal and its 0.1 second wait are
            // done.
            _animator.Play(_animationIn, -1, 0f);
            yield return null;
            yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
        }

        public override void ShowDone()
        {
            base.ShowDone();
            _animator.enabled = false;
        }

        public override IEnumerator DimissWill()
        {
            yield return base.DimissWill();
            _animator.enabled = true;
            // Out plays after the base canvas hide and its 0.1 second wait, then its own length is
            // waited out.
            _animator.Play(_animationOut, -1, 0f);
            yield return null;
            yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
        }

        public override void DismissDone()
        {
            base.DismissDone();
            _animator.enabled = false;
        }
    }
}
