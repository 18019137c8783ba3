/*
 * Base scene that keeps named sections in a serializable dictionary and switches between them.
 * PreInit hides the scene's canvas group and pre-initialises every section. ChangeSection then
 * hides the current section and starts the next one's show coroutine, keeping at most one change
 * and one show coroutine alive. ShowWill and DimissWill set the scene canvas with a 0.1 duration
 * and wait 0.1 seconds; DismissDone hides all sections.
 */
using System.Collections;
using System.Collections.Generic;
using LineBomb.Sound;
using UnityEngine;

namespace FENLEVIA.Base
{
    [System.Serializable]
    public class SectionDictionary : SerializableDictionary<string, SectionBase>{}
    
    public abstract class SceneBase : CanvasRootObject
    {
        [SerializeField] protected SectionDictionary _sectionDictionary;
        
        private Coroutine _sectionCoroutine;
        protected string currSection;
        protected Coroutine changeCoroutine;

        private Coroutine _showSceneRoutine;

        public override void PreInit()
        {
            base.PreInit();
            SetActiveCanvasGroup(false, 0);
            currSection = null;
            if(_sectionDictionary.Count > 0)
            {
                foreach (var section in _sectionDictionary)
                {
                    section.Value.PreInit();
                }
            }
        }

        protected void AllHideSections()
        {
            foreach (var pair in _sectionDictionary)
            {
                pair.Value.SetActiveCanvasGroup(false, 0);
            }
        }

        public virtual IEnumerator ShowWill()
        {
            SetActiveCanvasGroup(true, 0.1f);
            yield return new WaitForSeconds(0.1f);
        }

        public virtual void ShowDone()
        {
        }

        public virtual IEnumerator DimissWill()
        {
            SetActiveCanvasGroup(false, 0.1f);
            yield return new WaitForSeconds(0.1f);
        }

        public virtual void DismissDone()
        {
            AllHideSections();
        }

        public abstract void OnPressedBackKey();

        
        public void ChangeSection(string nextSection)
        {
            // An unknown key is logged and ignored, and the current section stays as it is.
            if (_sectionDictionary.ContainsKey(nextSection) == false)
            {
                Debug.LogError("Section key is wrong!: " + nextSection);
                return;
            }

            // A pending change is stopped, so only the latest request takes effect.
            if (changeCoroutine != null)
            {
                StopCoroutine(changeCoroutine);
                changeCoroutine = null;
            }
            
            changeCoroutine = StartCoroutine(ChangeSectionCoroutine(currSection, nextSection));
        }

        /// <summary>
        /// Hides shown sections with zero duration but leaves currSection set, so the next
        /// ChangeSection hides that section again.
        /// </summary>
        public void HideAllSection()
        {
            foreach (var pair in _sectionDictionary)
            {
                if (pair.Value.IsShown)
                {
                    pair.Value.HideSection(0f);
                }
            }
        }
        
        private IEnumerator ChangeSectionCoroutine(string hide, string show)
        {
            // Nothing is hidden on the first change, while currSection is still null from PreInit.
            // Nothing is hidden either when the requested section is already current, and its show
            // runs again.
            if (!string.IsNullOrEmpty(hide) && hide != show)
            {
                _sectionDictionary[hide].HideSection();
            }
            currSection = show;
            
            // The previous section's show routine is stopped before the new one starts; both run
            // on this scene, not on the section.
            if (_showSceneRoutine != null)
            {
                StopCoroutine(_showSceneRoutine);
            }
            _showSceneRoutine = StartCoroutine(_sectionDictionary[show].ShowSection());
            yield break;
        }
    }
}
