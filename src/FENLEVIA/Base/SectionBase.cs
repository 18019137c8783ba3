/*
 * Scene panel whose visibility goes through its canvas group: PreInit hides it with zero duration,
 * ShowSection shows it with 0.1, and HideSection uses the given time. IsShown is set right after
 * each call.
 */
using System.Collections;
using UnityEngine;

namespace FENLEVIA.Base
{
    public class SectionBase : CanvasRootObject
    {
        public bool IsShown { get; protected set; }
        public virtual void PreInit()
        {
            SetActiveCanvasGroup(false, 0);
        }

        public virtual IEnumerator ShowSection()
        {
            SetActiveCanvasGroup(true, 0.1f);
            IsShown = true;
            yield break;
        }

        public virtual void HideSection(float time = 0.1f)
        {
            SetActiveCanvasGroup(false, time);
            IsShown = false;
        }
    }
}
