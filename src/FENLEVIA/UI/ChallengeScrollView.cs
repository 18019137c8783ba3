/*
 * Grid of challenge cells backed by an array of ChallengeModel. PreInitChallengeScrollView sets
 * the cell count from the challenge stage table. RefreshChallengeScrollView rebuilds every
 * challenge's state from the player's cleared index, scrolls near the current challenge and asks
 * the adapter to redraw. UpdateCellViewsHolder fills each visible cell from Data, but only once
 * isInit is set.
 */
using frame8.ScrollRectItemsAdapter.Util.GridView;
using LineBomb.Ingame;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using UnityEngine;

namespace FENLEVIA.UI
{
	public class ChallengeScrollView : GridAdapter<GridParams, ChallengeViewsHolder>
	{
        [SerializeField] RectTransform _contentTrs;

		public ChallengeModel[] Data { get; private set; }

        GameSetting _gameSetting;

        public void PreInitChallengeScrollView()
        {
            _gameSetting = SdbInstance<GameSetting>.Get();
            _CellsCount = _gameSetting.challengeStages.dataArray.Length;
            GlobalValue.challengeCount = _CellsCount;

            if(Libraries.GameUtil.IsIphoneX())
            {
                // On iPhone X class devices the view is made 150 units shorter.
                GetComponent<RectTransform>().sizeDelta -= new Vector2(0f, 150f);
            }
        }

        bool isInit;

        public void InitChallengeScrollView()
        {
            isInit = true;
        }

        public void ReleaseChallengeScrollView()
        {
            isInit = false;
        }

        public void RefreshChallengeScrollView()
        {
            Data = new ChallengeModel[_CellsCount];
            int lastChallengeColumn = Data.Length - 1;

			int clearedChallengeIdx = Singleton<GameDataManager>.Instance.userInfo.clearedChallengeIdx;
            // The current challenge is the one after the last cleared, clamped to the grid. A
            // cleared index of -1 gives 0, and once the last challenge is cleared it stays
            // Challenging.
            int curChallengeColumn = Mathf.Clamp(clearedChallengeIdx + 1, 0, lastChallengeColumn);

            for (int i = 0; i < Data.Length; i++)
            {
                ChallengingState challengingState = ChallengingState.Cleared;
                if (i == curChallengeColumn)
                {
                    challengingState = ChallengingState.Challenging;
                }
                else if (i > curChallengeColumn)
                {
                    challengingState = ChallengingState.Locked;
                }

                Data[i] = CreateChallengeModel(i, challengingState);
            }

            // Scrolls by rows of three cells at 340 units per row, stopping one row above the
            // current challenge. With 30 cells and current 11: 11/3-1 = 2, the upper bound is
            // 31/3-4 = 6, so y = 680.
            _contentTrs.anchoredPosition = new Vector2(0f,(340 * Mathf.Clamp(curChallengeColumn / 3 - 1, 0, ((_CellsCount + 1) / 3 - 4))));
            // Each call adds another 100 units to the content height.
            _contentTrs.sizeDelta = new Vector2(_contentTrs.sizeDelta.x, _contentTrs.sizeDelta.y + 100);
            Refresh();
        }

		protected override void UpdateCellViewsHolder(ChallengeViewsHolder viewsHolder)
		{
            if(!isInit)
            {
                return;
            }

			ChallengeModel data = Data[viewsHolder.ItemIndex];

			// ItemIndex serves as the challenge index that the cell shows and reports on press.
			viewsHolder.challengeCell.InitChallengeCell(viewsHolder.ItemIndex, data.challengingState, OnPressedChallengingButton);
		}

        void OnPressedChallengingButton(int cellIdx)
        {
            GlobalValue.gameType = GameType.Stage;
            GlobalValue.currChallengeIdx = cellIdx;
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.InGame, true, false, false);
        }

        ChallengeModel CreateChallengeModel(int idx, ChallengingState challengingState)
        {
			return new ChallengeModel()
			{
				challengeIdx = idx,
				challengingState = challengingState								
			};
        }
    }
}
