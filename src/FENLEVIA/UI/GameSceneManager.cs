using System.Collections;
using FENLEVIA.Base;
using FENLEVIA.Libraries;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class GameSceneManager : Singleton<GameSceneManager>
    {
        [SerializeField] private SceneDictionary _sceneDictionary;

        private SceneType _saveBeforeScene = SceneType.None;
        private Coroutine _changeRoutine;

        public SceneType CurrSceneType { get; private set; }
        public bool IsTransition { get; private set; }

        public void PreInitGameSceneManager()
        {
            // None means there is no previous scene, so the first ChangeScene dismisses nothing.
            CurrSceneType = SceneType.None;
            foreach (var pair in _sceneDictionary)
            {
                pair.Value.PreInit();
            }
        }

        public SceneBase GetScene(SceneType type)
        {
            return _sceneDictionary[type];
        }

        public SceneBase GetCurrScene()
        {
            return _sceneDictionary[CurrSceneType];
        }

        /// <param name="isFadeThrough">true: 현재 씬이 다 사라진 뒤 다음 씬을 보여줌, false: 동시에 교차</param>
        /// <param name="isCheckTransition">true: 전환 중이면 무시, false: 진행 중인 전환을 끊고 바로 전환</param>
        /// <param name="isSaveBeforeScene">떠나는 씬을 기억해 ChangeSaveBeforeScene 으로 돌아옴</param>
        public void ChangeScene(SceneType type, bool isFadeThrough = false, bool isCheckTransition = true, bool isSaveBeforeScene = false)
        {
            if (isCheckTransition && IsTransition)
                return;

            // A new change stops the running one. IsTransition stays true until the new routine
            // ends.
            if (_changeRoutine != null)
                StopCoroutine(_changeRoutine);

            // Read before CurrSceneType is overwritten below.
            var prev = CurrSceneType == SceneType.None ? null : _sceneDictionary[CurrSceneType];
            // Any change without isSaveBeforeScene drops the saved scene, so only the latest
            // change can be returned to.
            _saveBeforeScene = isSaveBeforeScene ? CurrSceneType : SceneType.None;
            CurrSceneType = type;
            _changeRoutine = StartCoroutine(ChangeSceneRoutine(prev, _sceneDictionary[type], isFadeThrough));
        }

        public bool ChangeSaveBeforeScene()
        {
            if (_saveBeforeScene == SceneType.None)
                return false;

            // The return trip saves nothing, so pressing back again does not bounce between two
            // scenes.
            ChangeScene(_saveBeforeScene, true, false, false);
            return true;
        }

        /// <summary>
        /// Sections are hidden and the dismiss starts first. With fade-through, ShowWill waits for
        /// the dismiss; otherwise both run together. ShowDone runs only after both have finished.
        /// </summary>
        private IEnumerator ChangeSceneRoutine(SceneBase prev, SceneBase next, bool isFadeThrough)
        {
            IsTransition = true;
            Coroutine dismiss = null;
            if (prev != null)
            {
                prev.HideAllSection();
                dismiss = StartCoroutine(DismissRoutine(prev));
                if (isFadeThrough)
                    yield return dismiss;
            }

            yield return next.ShowWill();
            if (dismiss != null)
                yield return dismiss;

            next.ShowDone();
            IsTransition = false;
            _changeRoutine = null;
        }

        private IEnumerator DismissRoutine(SceneBase scene)
        {
            yield return scene.DimissWill();
            scene.DismissDone();
        }
    }
}
