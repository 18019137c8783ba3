/*
 * Decides which collectible items are placed along each newly generated stretch of track, and
 * where they go. ItemSpawnProcess reads the obstacle spawn infos for a stretch and builds three
 * candidate lists: walkable windows on the left side, walkable windows on the right side, and
 * single jump points. It then asks GetCanSpawnItemFindAllTypes which item types are due, pops each
 * due item from its pool and hands it to Map.AddItem. A type that finds no free spot is kept in
 * _cantSpawnList and retried on the next call. PreInitItemManager must run first to build the
 * pools and lists, and OnStartedGame resets the per-run fever and challenge state. ClearAllItems
 * and DeleteLastItemFromMap send placed items back to their pools.
 */
#region namespaces

using FENLEVIA.Data;
using FENLEVIA.Extensions;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace LineBomb.Ingame
{
    public class ItemManager : Singleton<ItemManager>
    {
        /// <summary>
        /// Every key of _itemDictionary, in its enumeration order. GetCanSpawnItemFindAllTypes
        /// walks this list, but its switch only produces Fever and Gem; any other type adds
        /// nothing.
        /// </summary>
        private readonly List<ItemType> _itemTypeList = new List<ItemType>();
        /// <summary>
        /// Item types that were due but could not be placed in the last ItemSpawnProcess call. They
        /// are appended to the next call's due list, and ClearAllItems empties this list.
        /// </summary>
        private readonly List<ItemType> _cantSpawnList = new List<ItemType>();
        /// <summary>
        /// Items that are currently popped and placed. PopItem adds to this list, and PushItem
        /// removes from it.
        /// </summary>
        private readonly List<ItemBase> _itemList = new List<ItemBase>();

        [SerializeField]
        private ItemDictionary _itemDictionary;

        /// <summary>
        /// One pool per key of _itemDictionary. PopItem and PushItem index this dictionary by item
        /// type, so a type that has no entry throws KeyNotFoundException.
        /// </summary>
        Dictionary<ItemType, ObjectPool<ItemBase>> _itemObjectPool;

        private GameSetting _gameSetting;
        /// <summary>
        /// Walk windows for the left side, each holding a min and max track distance. The list is
        /// cleared and rebuilt on every ItemSpawnProcess call.
        /// </summary>
        private List<ObstacleItemSpawnInfo> _canLandWalkPosMinMaxListLeft;
        private List<ObstacleItemSpawnInfo> _canLandWalkPosMinMaxListRight;
        /// <summary>
        /// Jump points, each with equal min and max values. Only the x value is read when an item
        /// is placed.
        /// </summary>
        private List<ObstacleItemSpawnInfo> _canLandJumpPosList;
        /// <summary>
        /// The most recent obstacle seen on each side during the current ItemSpawnProcess pass,
        /// used to measure the gap to the next obstacle on that side.
        /// </summary>
        private ObstacleSpawnInfo _lastObstacleSpawnInfoLeft;
        private ObstacleSpawnInfo _lastObstacleSpawnInfoRight;
        /// <summary>
        /// Track distances of the items placed on walk windows during the current pass.
        /// IsOverlapItem checks new positions against them.
        /// </summary>
        private List<float> _itemSpawnDistanceList;

        /// <summary>
        /// Must run before any other member. It reads GameSetting, creates one pool per dictionary
        /// entry named after its item type and given this transform, and creates the working lists.
        /// </summary>
        public void PreInitItemManager()
        {
            _gameSetting = SdbInstance<GameSetting>.Get();

            _itemObjectPool = new Dictionary<ItemType, ObjectPool<ItemBase>>();
            foreach (var item in _itemDictionary)
            {
                _itemObjectPool.Add(item.Key, new ObjectPool<ItemBase>(item.Value, item.Key.ToString(), transform));
                _itemTypeList.Add(item.Key);
            }

            _lastObstacleSpawnInfoLeft = null;
            _lastObstacleSpawnInfoRight = null;
            _canLandWalkPosMinMaxListLeft = new List<ObstacleItemSpawnInfo>();
            _canLandWalkPosMinMaxListRight = new List<ObstacleItemSpawnInfo>();
            _canLandJumpPosList = new List<ObstacleItemSpawnInfo>();
            _itemSpawnDistanceList = new List<float>();
        }

        public void ClearAllItems()
        {
            // Iterates backwards because PushItem removes each item from _itemList inside the
            // loop.
            for (int i = _itemList.Count - 1; i >= 0; i--)
            {
                var item = _itemList[i];
                PushItem(item);
            }

            _itemList.Clear();

            // A pending Gem had already reset MeterForGem to 0 at the moment it became due.
            // Setting the meter back to the interval makes the Gem due again on the next check,
            // instead of after a full interval.
            if (_cantSpawnList.Contains(ItemType.Gem))
            {
                IngameController.Instance.MeterForGem = _gameSetting.gemSpawnMeterInterval;
            }

            _cantSpawnList.Clear();
        }

        /// <summary>
        /// The score at which the next Normal-mode Fever is added. A value of 0 means no Fever is
        /// scheduled.
        /// </summary>
        private int _nextSpawnItemDistancePos;
        /// <summary>
        /// The scheduled score of the last Fever added. The Ignore state lasts until the score
        /// passes this value plus feverIgnoreSpawnMeter.
        /// </summary>
        private int _ignoreStartDistancePos;
        private FeverSpawnState _feverSpawnState;

        /// <summary>
        /// Normal-mode Fever cycle. FirstIgnore lasts until the score reaches
        /// feverIgnoreFirstSpawnMeter. CanSpawn schedules a Fever and waits for it. Ignore follows
        /// each Fever.
        /// </summary>
        private enum FeverSpawnState
        {
            FirstIgnore,
            CanSpawn,
            Ignore,
        }

        public void OnStartedGame()
        {
            // _itemSpawned starts false only in Stage mode, where it guards the single challenge
            // Fever.
            _itemSpawned = GlobalValue.gameType != GameType.Stage;

            _feverSpawnState = FeverSpawnState.FirstIgnore;
            _nextSpawnItemDistancePos = 0;
            _ignoreStartDistancePos = 0;
            // The challenge info is looked up by currChallengeIdx only in Stage mode. Every other
            // mode leaves it null, and then the non-Normal Fever branch adds nothing.
            _currChallModeInfo = GlobalValue.gameType == GameType.Stage ? _gameSetting.challengeModeInfoList[GlobalValue.currChallengeIdx] : null;
        }

        private ChallengeModeInfo _currChallModeInfo;

        private bool _itemSpawned;

        /// <summary>
        /// Returns the item types that are due now and, as a side effect, advances the Fever and
        /// Gem state. Each call therefore consumes a due Fever or Gem even if the caller never
        /// places it; ItemSpawnProcess covers this by storing unplaced types in _cantSpawnList.
        /// </summary>
        private List<ItemType> GetCanSpawnItemFindAllTypes(int spawnedObstacleCount)
        {
            var list = new List<ItemType>();

            var score = IngameController.Instance.Score;
            foreach (var itemType in _itemTypeList)
            {
                switch (itemType)
                {
                    case ItemType.Fever:
                        switch (GlobalValue.gameType)
                        {
                            case GameType.Normal:
                                // In Normal mode, all three checks below can run on one pass, so a
                                // state change made here is acted on immediately.
                                if (_feverSpawnState == FeverSpawnState.FirstIgnore && score >= _gameSetting.feverIgnoreFirstSpawnMeter)
                                {
                                    _feverSpawnState = FeverSpawnState.CanSpawn;
                                }
                                if (_feverSpawnState == FeverSpawnState.Ignore && score > _ignoreStartDistancePos + _gameSetting.feverIgnoreSpawnMeter)
                                {
                                    _feverSpawnState = FeverSpawnState.CanSpawn;
                                }

                                if (_feverSpawnState == FeverSpawnState.CanSpawn && _nextSpawnItemDistancePos == 0)
                                {
                                    // Random.Range returns an int here, and its int overload
                                    // excludes the maximum, hence the +1. For example, score 50
                                    // with feverSpawnRandomRange 10 schedules a score from 50 to
                                    // 60 inclusive.
                                    _nextSpawnItemDistancePos = Random.Range(score,
                                        score + _gameSetting.feverSpawnRandomRange + 1);
                                }

                                // The comparison is strict, so a Fever scheduled for the current
                                // score is not added on the same pass. Ignore is then counted from
                                // the scheduled score, not from the current one.
                                if (_nextSpawnItemDistancePos != 0 && score > _nextSpawnItemDistancePos)
                                {
                                    list.Add(ItemType.Fever);
                                    _feverSpawnState = FeverSpawnState.Ignore;
                                    _ignoreStartDistancePos = _nextSpawnItemDistancePos;
                                    _nextSpawnItemDistancePos = 0;
                                }
                                break;
                            default:
                                if (_currChallModeInfo == null)
                                {
                                    break;
                                }

                                if (_currChallModeInfo.itemCount == 1)
                                {
                                    // The float cast avoids integer division. For example, 11 of
                                    // 20 obstacles gives 0.55, the first pass above half, which
                                    // adds the challenge's single Fever.
                                    var ratio = (float)spawnedObstacleCount / GlobalValue.currChallengeMaxObstacleCount;
                                    if (ratio > 0.5f && !_itemSpawned)
                                    {
                                        list.Add(ItemType.Fever);
                                        _itemSpawned = true;
                                    }

                                }
                                break;
                        }
                        break;
                    case ItemType.Gem:
                        // The meter is zeroed when the Gem becomes due, not when it is placed.
                        // This is why ClearAllItems restores the meter for a Gem that is still
                        // pending.
                        if (IngameController.Instance.MeterForGem >= _gameSetting.gemSpawnMeterInterval)
                        {
                            IngameController.Instance.MeterForGem = 0;
                            list.Add(ItemType.Gem);
                        }
                        break;
                }
            }

            return list;
        }

        /// <summary>
        /// The caller must either place the returned item or return it with PushItem, because the
        /// item is already tracked in _itemList.
        /// </summary>
        public ItemBase PopItem(ItemType itemType)
        {
            var item = _itemObjectPool[itemType].Pop();
            item.Init();
            _itemList.Add(item);

            return item;
        }

        public void PushItem(ItemBase item)
        {
            // Release runs before the item goes back to the pool, and the pool is chosen by the
            // item's own itemType.
            item.Release();
            _itemList.Remove(item);
            _itemObjectPool[item.itemType].Push(item);
        }

        /// <summary>
        /// Runs once per new stretch and has two passes. The first walks obstacleSpawnInfoList,
        /// measures gaps between consecutive obstacles on each side, and fills the three candidate
        /// lists. The second places each due item: it picks a random available spawn kind, then a
        /// random window or point of that kind, and consumes it so that no second item uses it.
        /// </summary>
        public void ItemSpawnProcess(List<ObstacleSpawnInfo> obstacleSpawnInfoList, List<ObstacleSpawnInfo> smallonBigObstacleSpawnInfoList, ObstacleSpawnInfo prevObstacleSpawnInfo, int spawnedObstacleCount, Map map)
        {
            // All per-pass state starts empty, so gaps are never measured across two calls.
            _lastObstacleSpawnInfoLeft = null;
            _lastObstacleSpawnInfoRight = null;

            _canLandWalkPosMinMaxListLeft.Clear();
            _canLandWalkPosMinMaxListRight.Clear();
            _canLandJumpPosList.Clear();

            var skipLeft = false;
            var skipRight = false;
            for (int i = 0; i < obstacleSpawnInfoList.Count; i++)
            {
                var spawnInfo = obstacleSpawnInfoList[i];
                var leftDistance = 0f;
                var rightDistance = 0f;

                // Non-inverse and both-sided obstacles count for the left side, and the gap is
                // measured edge to edge.
                if (!spawnInfo.isInverse || spawnInfo.isBoth)
                {
                    if (_lastObstacleSpawnInfoLeft != null)
                    {
                        leftDistance = GetBetweenDistance(spawnInfo, _lastObstacleSpawnInfoLeft);
                    }

                    // A gap over 3 adds a walk window unless a skip is pending. A gap under 2.5
                    // sets this side's skip flag for the next wide gap and clears the other side's
                    // flag. A gap from 2.5 to 3, or a first obstacle whose distance stays 0,
                    // changes nothing.
                    if (leftDistance > 3f)
                    {
                        if (skipLeft)
                        {
                            skipLeft = false;
                        }
                        else
                        {
                            // For example, a previous obstacle at 9 and a current one at 15.5,
                            // each with half width 1, give a gap of 4.5 and a window from 10 to
                            // 14.5.
                            _canLandWalkPosMinMaxListLeft.Add(new ObstacleItemSpawnInfo(spawnInfo, GetMinMaxDistance(_lastObstacleSpawnInfoLeft, spawnInfo)));
                        }
                    }
                    else if (leftDistance < 2.5f && leftDistance > 0f)
                    {
                        skipLeft = true;
                        skipRight = false;
                    }

                    _lastObstacleSpawnInfoLeft = spawnInfo;
                }

                // Mirrors the left-side rules for inverse and both-sided obstacles.
                if (spawnInfo.isInverse || spawnInfo.isBoth)
                {
                    if (_lastObstacleSpawnInfoRight != null)
                    {
                        rightDistance = GetBetweenDistance(spawnInfo, _lastObstacleSpawnInfoRight);
                    }

                    if (rightDistance > 3f)
                    {
                        if (skipRight)
                        {
                            skipRight = false;
                        }
                        else
                        {
                            _canLandWalkPosMinMaxListRight.Add(new ObstacleItemSpawnInfo(spawnInfo, GetMinMaxDistance(_lastObstacleSpawnInfoRight, spawnInfo)));
                        }
                    }
                    else if (rightDistance < 2.5f && rightDistance > 0f)
                    {
                        skipRight = true;
                        skipLeft = false;
                    }

                    _lastObstacleSpawnInfoRight = spawnInfo;
                }

                // A one-sided obstacle that cannot be jumped leaves the opposite side walkable. A
                // window of plus or minus 1 around it is added to that side's list; for example,
                // an obstacle at 20 gives a window from 19 to 21.
                if (!spawnInfo.isJumpable && !spawnInfo.isBoth)
                {
                    if (!spawnInfo.isInverse)
                    {
                        _canLandWalkPosMinMaxListRight.Add(new ObstacleItemSpawnInfo(spawnInfo, new Vector2(
                            spawnInfo.spawnDistancePos - 1f,
                            spawnInfo.spawnDistancePos + 1f)));
                    }
                    else
                    {
                        _canLandWalkPosMinMaxListLeft.Add(new ObstacleItemSpawnInfo(spawnInfo, new Vector2(
                            spawnInfo.spawnDistancePos - 1f,
                            spawnInfo.spawnDistancePos + 1f)));
                    }
                }

                // A one-sided jumpable obstacle becomes a jump point only if all of these hold: a
                // neighbour is jumpable, both neighbours are on the other side, no same-side
                // obstacle two steps away is within 2.5, and both neighbours are more than 2.5
                // away, measured centre to centre.
                if (!spawnInfo.isBoth && spawnInfo.isJumpable)
                {
                    // The first and last entries lack a neighbour, so they are skipped. Each
                    // continue in this block also skips the HoleSpike and BothSmallSpike step
                    // below for that entry.
                    if (i == 0 || i == obstacleSpawnInfoList.Count - 1)
                    {
                        continue;
                    }

                    var currInverse = spawnInfo.isInverse;

                    var prevObstacle = obstacleSpawnInfoList[i - 1];
                    var nextObstacle = obstacleSpawnInfoList[i + 1];

                    ObstacleSpawnInfo nextNextObstacle = null;
                    ObstacleSpawnInfo prevPrevObstacle = null;

                    if (i < obstacleSpawnInfoList.Count - 2)
                    {
                        nextNextObstacle = obstacleSpawnInfoList[i + 2];
                    }

                    if (i > 1)
                    {
                        prevPrevObstacle = obstacleSpawnInfoList[i - 2];
                    }

                    if (prevObstacle.isJumpable || nextObstacle.isJumpable)
                    {
                        if (prevObstacle.isInverse != currInverse && nextObstacle.isInverse != currInverse)
                        {
                            if (nextNextObstacle != null)
                            {
                                if (nextNextObstacle.spawnDistancePos - spawnInfo.spawnDistancePos < 2.5f && nextNextObstacle.isInverse == currInverse)
                                {
                                    continue;
                                }
                            }

                            if (prevPrevObstacle != null)
                            {
                                if (spawnInfo.spawnDistancePos - prevPrevObstacle.spawnDistancePos < 2.5f && prevPrevObstacle.isInverse == currInverse)
                                {
                                    continue;
                                }
                            }

                            if (spawnInfo.spawnDistancePos - prevObstacle.spawnDistancePos > 2.5f &&
                                nextObstacle.spawnDistancePos - spawnInfo.spawnDistancePos > 2.5f)
                            {
                                _canLandJumpPosList.Add(new ObstacleItemSpawnInfo(spawnInfo, new Vector2(spawnInfo.spawnDistancePos, spawnInfo.spawnDistancePos)));
                            }
                        }
                    }
                }

                // HoleSpike and BothSmallSpike entries that reach this point always add a jump
                // point at their own distance.
                if (spawnInfo.obstacleType == ObstacleType.HoleSpike || spawnInfo.obstacleType == ObstacleType.BothSmallSpike)
                {
                    if (!prevObstacleSpawnInfo.isJumpable && spawnInfo.obstacleType != ObstacleType.HoleSpike && spawnInfo.obstacleType != ObstacleType.BothSmallSpike)
                    {
                        spawnInfo.isInverse = !prevObstacleSpawnInfo.isInverse;
                    }

                    _canLandJumpPosList.Add(new ObstacleItemSpawnInfo(spawnInfo, new Vector2(spawnInfo.spawnDistancePos, spawnInfo.spawnDistancePos)));
                }
            }

            // Small obstacles stacked on big ones are added as jump points without any gap check.
            foreach (var spawnInfo in smallonBigObstacleSpawnInfoList)
            {
                _canLandJumpPosList.Add(new ObstacleItemSpawnInfo(spawnInfo, new Vector2(spawnInfo.spawnDistancePos, spawnInfo.spawnDistancePos)));
            }

            var canSpawnList = GetCanSpawnItemFindAllTypes(spawnedObstacleCount);
            // Types left over from the last pass are appended after the newly due ones, so they
            // are placed last.
            canSpawnList.AddRange(_cantSpawnList);
            var canSpawnItemTypes = new List<ItemSpawnType>();

            if (_canLandWalkPosMinMaxListLeft.Count > 0)
            {
                canSpawnItemTypes.Add(ItemSpawnType.Left);
            }

            if (_canLandWalkPosMinMaxListRight.Count > 0)
            {
                canSpawnItemTypes.Add(ItemSpawnType.Right);
            }

            if (_canLandJumpPosList.Count > 0)
            {
                canSpawnItemTypes.Add(ItemSpawnType.Jump);
            }

            // Cleared before placement, because overlap checks compare only against this pass's
            // items and _cantSpawnList is refilled below.
            _itemSpawnDistanceList.Clear();
            _cantSpawnList.Clear();

            //어쩔 수 없이 스폰 못하면 _cantSpawnList에 넣어두고 다음번에 바로 스폰한다
            if (canSpawnItemTypes.Count == 0)
            {
                _cantSpawnList.AddRange(canSpawnList);
                return;
            }

            for (int i = 0; i < canSpawnList.Count; i++)
            {
                var itemType = canSpawnList[i];
                // Once every spawn kind has run out, this type and all the types after it are kept
                // for the next pass.
                if (canSpawnItemTypes.Count == 0)
                {
                    for (int j = i; j < canSpawnList.Count; j++)
                    {
                        _cantSpawnList.Add(canSpawnList[j]);
                    }
                    return;
                }

                var itemSpawnType = canSpawnItemTypes.GetRandom();
                var item = PopItem(itemType);
                // Half the sprite width trims both ends of a walk window so the whole sprite fits.
                // For example, a window from 10 to 14.5 with half width 0.5 draws from 10.5 to 14.
                var width = item.GetItemSpriteWidth() * 0.5f;

                switch (itemSpawnType)
                {
                    case ItemSpawnType.Left:
                        var minMaxLeft = _canLandWalkPosMinMaxListLeft.GetRandom();
                        var randomLeft = Random.Range(minMaxLeft.minMaxDistance.x + width, minMaxLeft.minMaxDistance.y - width);
                        // On overlap, the item returns to its pool and its type is retried next
                        // pass. The window is not consumed, so a later item can still use it.
                        if (!IsOverlapItem(randomLeft, width))
                        {
                            // Left windows place the item with isInverse false, and right windows
                            // with isInverse true.
                            map.AddItem(item, randomLeft, false);
                            _canLandWalkPosMinMaxListLeft.Remove(minMaxLeft);
                            if (_canLandWalkPosMinMaxListLeft.Count == 0)
                            {
                                canSpawnItemTypes.Remove(ItemSpawnType.Left);
                            }

                            _itemSpawnDistanceList.Add(randomLeft);
                        }
                        else
                        {
                            PushItem(item);
                            _cantSpawnList.Add(itemType);
                        }
                        break;
                    case ItemSpawnType.Right:
                        var minMaxRight = _canLandWalkPosMinMaxListRight.GetRandom();
                        var randomRight = Random.Range(minMaxRight.minMaxDistance.x + width, minMaxRight.minMaxDistance.y - width);
                        if (!IsOverlapItem(randomRight, width))
                        {
                            map.AddItem(item, randomRight, true);
                            _canLandWalkPosMinMaxListRight.Remove(minMaxRight);
                            if (_canLandWalkPosMinMaxListRight.Count == 0)
                            {
                                canSpawnItemTypes.Remove(ItemSpawnType.Right);
                            }

                            _itemSpawnDistanceList.Add(randomRight);
                        }
                        else
                        {
                            PushItem(item);
                            _cantSpawnList.Add(itemType);
                        }
                        break;
                    case ItemSpawnType.Jump:
                        var jump = _canLandJumpPosList.GetRandom();
                        // Jump points skip the overlap check and are not recorded in
                        // _itemSpawnDistanceList. The item goes on the obstacle's own side, with
                        // the jump offset.
                        map.AddItem(item, jump.minMaxDistance.x, jump.obstacleSpawnInfo.isInverse, true);
                        _canLandJumpPosList.Remove(jump);
                        if (_canLandJumpPosList.Count == 0)
                        {
                            canSpawnItemTypes.Remove(ItemSpawnType.Jump);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 땅에(오브젝트 사이) 놓을수있는 위치 계산
        /// </summary>
        /// <param name="a">스폰된 위치중 뒤쪽</param>
        /// <param name="b">스폰된 위치중 앞쪽</param>
        private float GetBetweenDistance(ObstacleSpawnInfo a, ObstacleSpawnInfo b)
        {
            // Gap from the far edge of b to the near edge of a. The result is negative when the
            // two obstacles overlap.
            return a.spawnDistancePos - a.skinWidthHalf - (b.spawnDistancePos + b.skinWidthHalf);
        }

        private Vector2 GetMinMaxDistance(ObstacleSpawnInfo prev, ObstacleSpawnInfo curr)
        {
            // Returns (min, max): the span from prev's trailing edge to curr's leading edge, the
            // same span GetBetweenDistance measures.
            return new Vector2(prev.spawnDistancePos + prev.skinWidthHalf, curr.spawnDistancePos - curr.skinWidthHalf);
        }

        private bool IsOverlapItem(float distance, float itemSpriteHalfWidth)
        {
            // Both spans use the same half width. The spans overlap unless one lies wholly before
            // the other. For example, with half width 0.5 and an item placed at 12, a candidate at
            // 12.8 overlaps, while 13.1 does not because 12.6 > 12.5.
            foreach (var itemSpawnDistance in _itemSpawnDistanceList)
            {
                if (!(distance + itemSpriteHalfWidth < itemSpawnDistance - itemSpriteHalfWidth) &&
                    !(distance - itemSpriteHalfWidth > itemSpawnDistance + itemSpriteHalfWidth))
                {
                    return true;
                }
            }

            return false;
        }

        public void DeleteLastItemFromMap(Map map, float ratio)
        {
            // Matches are collected first, because PushItem removes from _itemList, which the
            // foreach is enumerating.
            var deleteList = new List<ItemBase>();

            foreach (var item in _itemList)
            {
                // Items at or before the given fraction of the current curve length are returned
                // to their pools.
                if (map.GetRatioByClosetPosition(item.transform.position) <= ratio)
                {
                    deleteList.Add(item);
                }
            }

            for (int i = deleteList.Count - 1; i >= 0; i--)
            {
                PushItem(deleteList[i]);
            }
        }
    }
}
