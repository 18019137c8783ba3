/*
 * Chooses which result banner to show after a game and lays banners out vertically. Each
 * InitResultBannerArea call collects every banner whose IsCanShow passes and keeps just one of
 * them, picked round-robin by a counter that persists across calls. It returns the kept banner's
 * height, so the popup can tell whether a banner will appear. ShowResultBannerArea and HideAll
 * then act on that kept list.
 */
using System;
using System.Collections.Generic;
using FENLEVIA.Base;
using UnityEngine;
using Random = UnityEngine.Random;

namespace UI.Popup
{
    [Serializable]
    public class ResultBannerDictionary : SerializableDictionary<ResultBannerType, ResultBannerBase>
    {
        
    }
    
    public class ResultBannerArea : MonoBehaviour
    {
        [SerializeField] private ResultBannerDictionary _resultbannerDic;
        
        private List<ResultBannerType> _currShowBannerTypes;
        private int _currTypeIdx;
        private int _tempTypeIdx;

        [SerializeField] private float _bannerMargin = 20;

        public void PreInit()
        {
            _currShowBannerTypes = new List<ResultBannerType>();
            
            foreach (var r in _resultbannerDic)
            {
                r.Value.PreInit();
            }
        }

        public float InitResultBannerArea()
        {
            _currShowBannerTypes.Clear();
            
            
            foreach (var r in _resultbannerDic)
            {
                if (r.Value.IsCanShow())
                {
                    _currShowBannerTypes.Add(r.Key);
                }
            }
            
            if (_currShowBannerTypes.Count == 0)
            {
                return 0;
            }

            // The eligible set can shrink between calls, so an out-of-range counter restarts at 0.
            // For example, eligible [A, B, C] gives A, B, C over three calls, and if only A
            // remains while the counter is 2, A is shown.
            if (_currTypeIdx >= _currShowBannerTypes.Count)
            {
                _currTypeIdx = 0;
            }
            
            var showType = _currShowBannerTypes[_currTypeIdx];
            _currShowBannerTypes.Clear();
            _currShowBannerTypes.Add(showType);
            _currTypeIdx++;

            var totalHeight = 0f;
            foreach (var r in _currShowBannerTypes)
            {
                _resultbannerDic[r].InitReusltBanner();
                totalHeight = totalHeight + _resultbannerDic[r].GetHeight();
            }

            
            return totalHeight;
        }

        public void ShowResultBannerArea(Action<bool> EndShowResultBanner)
        {
            var startShowPos = new Vector2(-Screen.width, 0);
            
            for (var n = 0; n < _currShowBannerTypes.Count; n++)
            {
                var show = _resultbannerDic[_currShowBannerTypes[n]];
                if (n > 0)
                {
                    // Banners after the first move down by half their own height, so their centers
                    // sit half of each height plus the margin apart.
                    startShowPos.y -= show.GetHeight() * 0.5f;
                }
                
                show.ShowResultBanner(startShowPos, n * 0.3f);

                startShowPos.y -= (show.GetHeight() * 0.5f + _bannerMargin);
            }
            
            // The callback runs at once with false, without waiting for the slide tweens.
            EndShowResultBanner(false);
        }

        public void HideAll()
        {
            foreach (var r in _currShowBannerTypes)
            {
                _resultbannerDic[r].HideResultBanner();
            }
        }
    }
}
