/*
 * Grid scroll view that lists every ball skin with its owned and in-use state.
 * PreInitBoomScrollView sets the cell count to the number of skin sprites and, on iPhone X,
 * shortens the view by 150 units. RefreshBallScrollView rebuilds Data from the user's owned list
 * and selected id, scrolls so the selected row is near the top, and asks the adapter to redraw,
 * which calls UpdateCellViewsHolder for each visible cell. Pressing a cell makes it the only
 * in-use model and saves its index as ballUsingId.
 */
using frame8.ScrollRectItemsAdapter.Util.GridView;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using System;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class BallScrollView : GridAdapter<GridParams, BallSkinViewsHolder>
    {
        [SerializeField] private RectTransform contentTrs;
        /// <summary>
        /// Gates UpdateCellViewsHolder; InitBallScrollView sets it and ReleaseBallScrollView clears
        /// it.
        /// </summary>
        private bool isInit;

        private CommonSetting _commonSetting;

        /// <summary>
        /// Indexed by skin id: element i describes skin i, which is also the grid item index.
        /// </summary>
        public BallSkinModel[] Data { get; private set; }

        public void PreInitBoomScrollView()
        {
            _commonSetting = FENLEVIA.Sdb.SdbInstance<CommonSetting>.Get();
            _CellsCount = _commonSetting.skinSprites.Length;

            if (GameUtil.IsIphoneX())
            {
                var r = GetComponent<RectTransform>();
                var sc = r.sizeDelta;
                sc = sc - new Vector2(0, 150);
                r.sizeDelta = sc;
                Debug.Log(sc);
            }
        }

        public void InitBallScrollView()
        {
            isInit = true;
        }

        public void ReleaseBallScrollView()
        {
            isInit = false;
        }

        public void RefreshBallScrollView()
        {
            this.Data = new BallSkinModel[_commonSetting.skinSprites.Length];

            var userInfo = Libraries.Singleton<GameDataManager>.Instance.userInfo;
            // 가지고 있는 것을 받아옵니다.
            var haveList = userInfo.ballIdList;
            int usingBallIdx = userInfo.ballUsingId;
            int usingCellIdx = 0;
            // A stored selection of -1 means none, and skin 0 is treated as selected in that case.
            if (usingBallIdx == -1)
                usingBallIdx = 0;

            for (int i = 0; i < this.Data.Length; ++i)
            {
                bool isHaving = false;
                bool isUsing = false;
                int itemIdx = i;
                if (itemIdx >= 0)
                {
                    if (haveList.Contains(itemIdx))
                        isHaving = true;
                }
                else
                    isHaving = true;
                if (usingBallIdx == itemIdx)
                    isUsing = true;
                if (isUsing)
                    usingCellIdx = i;

                this.Data[i] = CreateNewBoomSkinModel(itemIdx, _commonSetting.skinSprites[itemIdx], isUsing, isHaving);
            }

            // 현재 스킨이 잘 보이는 스크롤 위치로 가 준다.
            int usingCellLine = usingCellIdx / 3;
            // Rows hold 3 cells and are 340 units tall, and the view scrolls to one row above the
            // selected row, capped at ((count + 1) / 3) - 4 rows. With 30 skins and the selected
            // skin in cell 14: row 4, Clamp(3, 0, 6) = 3, so y = 1020.
            contentTrs.anchoredPosition = new Vector2(0, 340 * Mathf.Clamp(usingCellLine - 1, 0, ((_commonSetting.skinSprites.Length + 1) / 3) - 4));
            Refresh();
        }

        /// <summary>
        /// RandomSkin cells show the shared dice sprite and Skin cells show their own sprite; both
        /// pass OnPressedSkinButton as the press callback.
        /// </summary>
        protected override void UpdateCellViewsHolder(BallSkinViewsHolder viewsHolder)
        {
            if (!isInit)
                return;

            var boomSkinModel = this.Data[viewsHolder.ItemIndex];
            switch (boomSkinModel.skinButtonType)
            {
                case BallSkinButtonType.RandomSkin:
                    viewsHolder.ballSkinCell.InitBoomSkinCell(
                        viewsHolder.ItemIndex,
                        boomSkinModel.isHaving,
                        boomSkinModel.isUsing,
                        _commonSetting.diceSprite,
                        OnPressedSkinButton);
                    break;
                case BallSkinButtonType.Skin:
                    viewsHolder.ballSkinCell.InitBoomSkinCell(
                        viewsHolder.ItemIndex,
                        boomSkinModel.isHaving,
                        boomSkinModel.isUsing,
                        boomSkinModel.skinSprite,
                        OnPressedSkinButton);
                    break;
            }
        }

        /// <summary>
        /// The cell index doubles as the skin id because Data is indexed by skin id, so it is saved
        /// directly as ballUsingId; Refresh then redraws the cells with the new in-use flags.
        /// </summary>
        private void OnPressedSkinButton(int cellIdx)
        {
            foreach (var model in this.Data)
            {
                model.isUsing = false;
            }
            this.Data[cellIdx].isUsing = true;

            var userInfo = Libraries.Singleton<GameDataManager>.Instance.userInfo;
            userInfo.ballUsingId = cellIdx;
            userInfo.SaveData("ballUsingId");
            Refresh();
        }

        /// <summary>
        /// Changes only the model, and cells show the new flags the next time the adapter updates
        /// them.
        /// </summary>
        public void EditSkinDataModel(int idx, bool isHaving, bool isUsing)
        {
            var boomSkinModel = this.Data[idx];
            boomSkinModel.isHaving = isHaving;
            boomSkinModel.isUsing = isUsing;
        }

        private BallSkinModel CreateNewBoomSkinModel(int itemIdx, Sprite sprite, bool isUsing, bool isHaving)
        {
            return new BallSkinModel()
            {
                skinButtonType = BallSkinButtonType.Skin,
                skinIdx = itemIdx,
                skinSprite = sprite,
                isUsing = isUsing,
                isHaving = isHaving
            };
        }
    }
}
