/*
 * Places obstacles along each newly generated stretch of map and passes the placed obstacles on to
 * the item spawner. PreInitObstacleManager builds the collections. SetValuesByCurrDifficulty fills
 * a pool of obstacle types and trimmed skin tables from a StageData row. OnStartedGame resets the
 * spacing state. AddObstacleAndItemsOnNewPoints then runs for each new stretch. It walks a
 * distance cursor forward and places obstacles until the pool or the stretch runs out. Leftover
 * distance, per-side run widths and first-obstacle flags persist between calls, so gaps stay
 * consistent across stretch boundaries. Later methods query or remove live obstacles kept in
 * obstacleList in spawn order.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FENLEVIA.Data;
using FENLEVIA.Extensions;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LineBomb.Ingame
{
	public class ObstacleManager : Singleton<ObstacleManager>
	{
		/// <summary>
		/// Pool that hands out obstacle instances with PopObstacle and takes them back with
		/// PushObstacle.
		/// </summary>
		[SerializeField] private ObstacleFactory _obstacleFactory;
		
		private MapGenerator _mapGenerator;
		/// <summary>
		/// AddObstacleAndItemsOnNewPoints returns at once unless this is Ingame.
		/// </summary>
		public ObstacleSpawnState ObstacleSpawnState { get; set; }

		private ObstacleSkinSetDictionary _obstacleSkinSetDic;
		private GameSetting _gameSetting;
		/// <summary>
		/// Holds one entry per obstacle still to place, so a random pick is weighted by remaining
		/// count. Entries are removed as obstacles spawn, and an empty list ends the difficulty.
		/// </summary>
		private List<ObstacleType> _currDifficultyObstacleList;
		/// <summary>
		/// Remaining count per type, decremented together with the list above.
		/// </summary>
		private Dictionary<ObstacleType, int> _currDifficultyObstacleCountDic;
		private StageData _currDifficulty;
		/// <summary>
		/// Per-type skin sets reduced to the shape indices allowed by the current difficulty.
		/// </summary>
		private Dictionary<ObstacleType, ObstacleSkinSetArray> _currDifficultySkinDic;
		/// <summary>
		/// Allowed shape indices per type, parsed from the difficulty's Skincode.
		/// </summary>
		private Dictionary<ObstacleType, List<int>> _skinArrayIdxArrayDic;
		private ObstacleSpawnDirChecker _obstacleSpawnDirChecker;
		
		public List<ObstacleBase> obstacleList;
		/// <summary>
		/// Distance left unused at the end of the previous stretch when the next obstacle did not
		/// fit. GetSpawnPosByObstacle pulls the next start back by this amount.
		/// </summary>
		private float _lastPointLeftDistance;
		/// <summary>
		/// While true, the next spawn position skips difficultyPreInterval. GetSpawnPosByObstacle
		/// clears it after one use.
		/// </summary>
		private bool _isFirstDifficulty;
		/// <summary>
		/// Set in Stage mode once the flag is placed, so it is placed once per difficulty.
		/// </summary>
		private bool _spawnedFlag;
		
		/// <summary>
		/// Must run before any other call, because every collection used later is created here.
		/// </summary>
		public void PreInitObstacleManager()
		{
			_gameSetting = SdbInstance<GameSetting>.Get();
			_obstacleSkinSetDic = _gameSetting.obstacleSkinSet.obstacleSkinSetDictionary;
			_mapGenerator = Singleton<MapGenerator>.Instance;
			obstacleList = new List<ObstacleBase>();
			_ignoreMinimalObstacleSpawnInfoList = new List<ObstacleSpawnInfo>();
			_currObstacleSpawnInfoList = new List<ObstacleSpawnInfo>();
			_currSmallonBigObstacleSpawnInfoList = new List<ObstacleSpawnInfo>();
			_currDifficultyObstacleCountDic = new Dictionary<ObstacleType, int>();
			_currDifficultySkinDic = new Dictionary<ObstacleType, ObstacleSkinSetArray>();
			_obstacleSpawnDirChecker = new ObstacleSpawnDirChecker(_gameSetting.maxDirStackCount);
			_currDifficultyObstacleList = new List<ObstacleType>();
			_skinArrayIdxArrayDic = new Dictionary<ObstacleType, List<int>>
			{
				{ObstacleType.SmallSpike, new List<int>()},
				{ObstacleType.BigSpike, new List<int>()},
				{ObstacleType.BothSmallSpike, new List<int>()},
				{ObstacleType.ThinSpike, new List<int>()},
				{ObstacleType.CircleSpike, new List<int>()},
				{ObstacleType.HoleSpike, new List<int>()},
				{ObstacleType.SmallMovingSpike, new List<int>()},
				{ObstacleType.FlagSpike, new List<int>()},
			};
			
			// Every type starts with a zero count.
			_currDifficultyObstacleCountDic = new Dictionary<ObstacleType, int>
			{
				{ObstacleType.SmallSpike, 0},
				{ObstacleType.BigSpike, 0},
				{ObstacleType.SmallMovingSpike, 0},
				{ObstacleType.CircleSpike, 0},
				{ObstacleType.HoleSpike, 0},
				{ObstacleType.ThinSpike, 0},
				{ObstacleType.BothSmallSpike, 0},
				{ObstacleType.FlagSpike, 0},
			};
			
			_obstacleFactory.InitObstacleFactory();
		}

		/// <summary>
		/// Leaving Ingame stops all obstacle spawning.
		/// </summary>
		public void ShowWillTitle()
		{
			ObstacleSpawnState = ObstacleSpawnState.Title;
			_lastPointLeftDistance = 0f;
		}

		/// <summary>
		/// Resets per-run spacing state. A type deferred from a previous run is dropped, and the
		/// run's spawn counter restarts.
		/// </summary>
		public void OnStartedGame()
		{
			_normalIgnoreLastDistance = 0f;
			_inverseIgnoreLastDistance = 0f;
			_lastPointLeftDistance = 0f;
			_ignoreMinimalObstacleSpawnInfoList.Clear();
			_currObstacleSpawnInfoList.Clear();
			_currSmallonBigObstacleSpawnInfoList.Clear();
			_forceSpawnObstacleType = ObstacleType.None;
			
			ObstacleSpawnState = ObstacleSpawnState.Ingame;
			_spawnedFlag = false;
			spawnedObstacleCount = 0;
		}

		/// <summary>
		/// Rebuilds the pool and the skin tables for a new difficulty, and resets the side-run
		/// state so the new difficulty starts fresh.
		/// </summary>
		public void SetValuesByCurrDifficulty(StageData currDifficulty, bool isFirst)
		{
			_isFirstDifficulty = isFirst;
			_currDifficultyObstacleCountDic.Clear();
			_currDifficultySkinDic.Clear();
			_normalIgnoreLastDistance = 0f;
			_inverseIgnoreLastDistance = 0f;
			_ignoreMinimalObstacleSpawnInfoList.Clear();
			_currDifficulty = currDifficulty;
			_currDifficultyObstacleList.Clear();
			_spawnedFlag = false;

			foreach (var skinIdxArray in _skinArrayIdxArrayDic)
			{
				skinIdxArray.Value.Clear();
			}
			
			// Skincode entries are separated by ", " and each has the form class-index. For
			// example, "s-2, b-0" allows shape 2 for SmallSpike, SmallMovingSpike and
			// BothSmallSpike, and shape 0 for BigSpike.
			var splitCodes = _currDifficulty.Skincode.Split(new string[] {", "}, System.StringSplitOptions.None);
			// No code letter maps to HoleSpike or FlagSpike, so they always get shape 0.
			_skinArrayIdxArrayDic[ObstacleType.HoleSpike].Add(0);
			_skinArrayIdxArrayDic[ObstacleType.FlagSpike].Add(0);
			if (splitCodes.Length > 0)
			{
				foreach (var splitCode in splitCodes)
				{
					if (string.IsNullOrEmpty(splitCode))
					{
						continue;
					}

					var splitCodeArray = splitCode.Split('-');
					var className = splitCodeArray[0];
					// An entry without '-' or with a non-numeric index throws here. Unknown class
					// letters fall through the switch and are ignored.
					var shapeIndex = int.Parse(splitCodeArray[1].Trim());
					switch (className)
					{
						case "s":
							_skinArrayIdxArrayDic[ObstacleType.SmallSpike].Add(shapeIndex);
							_skinArrayIdxArrayDic[ObstacleType.SmallMovingSpike].Add(shapeIndex);
							_skinArrayIdxArrayDic[ObstacleType.BothSmallSpike].Add(shapeIndex);
							break;
						case "b":
							_skinArrayIdxArrayDic[ObstacleType.BigSpike].Add(shapeIndex);
							break;
						case "ss":
							_skinArrayIdxArrayDic[ObstacleType.BothSmallSpike].Add(shapeIndex);
							break;
						case "t":
							_skinArrayIdxArrayDic[ObstacleType.ThinSpike].Add(shapeIndex);
							break;
						case "c":
							_skinArrayIdxArrayDic[ObstacleType.CircleSpike].Add(shapeIndex);
							break;
					}
				}
			}
			
			// 장애물 갯수를 딕셔너리로 저장
			_currDifficultyObstacleCountDic[ObstacleType.SmallSpike] = currDifficulty.Smallspike;
			_currDifficultyObstacleCountDic[ObstacleType.BigSpike] = currDifficulty.Bigspike;
			_currDifficultyObstacleCountDic[ObstacleType.SmallMovingSpike] = currDifficulty.Smallmovingspike;
			_currDifficultyObstacleCountDic[ObstacleType.CircleSpike] = currDifficulty.Circlespike;
			_currDifficultyObstacleCountDic[ObstacleType.HoleSpike] = currDifficulty.Holespike;
			_currDifficultyObstacleCountDic[ObstacleType.ThinSpike] = currDifficulty.Thinspike;
			_currDifficultyObstacleCountDic[ObstacleType.BothSmallSpike] = currDifficulty.Smallbothspike;

			// In Stage mode the flag gets a skin table but no pool entries, because SpawnFlag
			// places it separately. The Clear above leaves no FlagSpike key in other modes.
			if (GlobalValue.gameType == GameType.Stage)
			{
				_currDifficultyObstacleCountDic[ObstacleType.FlagSpike] = 0;
			}
			
			// Types with zero count are skipped except FlagSpike. FlagSpike still needs a skin
			// table for SpawnFlag.
			foreach (var obstacleCount in _currDifficultyObstacleCountDic)
			{
				if (obstacleCount.Value == 0 && obstacleCount.Key != ObstacleType.FlagSpike)
				{
					continue;
				}
				
				for (var i = 0; i < obstacleCount.Value; i++)
				{
					_currDifficultyObstacleList.Add(obstacleCount.Key);
				}
				
				var skinArrayIdxArray = _skinArrayIdxArrayDic[obstacleCount.Key];
				// With no indices from Skincode, every shape is allowed. For example, 3 sprites in
				// the first set gives indices 0, 1, 2.
				if (skinArrayIdxArray.Count == 0)
				{
					var skinArrayLength = GetSkinSet(obstacleCount.Key)[0].skinArray.Length;
					for (var i = 0; i < skinArrayLength; i++)
					{
						skinArrayIdxArray.Add(i);
					}
				}
				
				// Builds one sprite array per skin set (variant), each with one column per allowed
				// index. Column i therefore holds the same shape across all variants.
				var setArray = GetSkinSet(obstacleCount.Key);
				var skinSetArray = new ObstacleSkinSetArray
				{
					skinSetArray = new ObstacleSkinArray[setArray.Length]
				};
				for (var i = 0; i < setArray.Length; i++)
				{
					skinSetArray.skinSetArray[i] = new ObstacleSkinArray
					{
						skinArray = new Sprite[skinArrayIdxArray.Count]
					};
				}

				for (var i = 0; i < skinArrayIdxArray.Count; i++)
				{
					for (var skinSetIdx = 0; skinSetIdx < setArray.Length; skinSetIdx++)
					{
						// An index past a variant's length clamps to its last sprite. For example,
						// index 5 with 4 sprites picks sprite 3.
						skinSetArray.skinSetArray[skinSetIdx].skinArray[i] =
							setArray[skinSetIdx].skinArray[Mathf.Clamp(skinArrayIdxArray[i], 0, setArray[skinSetIdx].skinArray.Length - 1)];
					}
				}
				_currDifficultySkinDic.Add(obstacleCount.Key, skinSetArray);
			}
			
			// The next placed obstacle gets the pre-interval gap and is never merged at minimal
			// spacing.
			_isFirstObstacleInDifficulty = true;
			GlobalValue.currChallengeMaxObstacleCount = _currDifficultyObstacleList.Count;
		}

		/// <summary>
		/// SmallMovingSpike has no skin set of its own and borrows SmallSpike's. Other types
		/// missing from the dictionary throw KeyNotFoundException.
		/// </summary>
		private ObstacleSkinArray[] GetSkinSet(ObstacleType obstacleType)
		{
			if (obstacleType == ObstacleType.SmallMovingSpike)
			{
				return _obstacleSkinSetDic[ObstacleType.SmallSpike].skinSetArray;
			}
			else
			{
				return _obstacleSkinSetDic[obstacleType].skinSetArray;
			}
		}

		/// <summary>
		/// Fills the span from NewAddStartMapPos to MapTotalDistance. Each pass picks a type,
		/// computes its position, handles curves, side runs and a possible opposite-side partner,
		/// and places it. The pass then advances the cursor to the obstacle's right edge.
		/// </summary>
		public void AddObstacleAndItemsOnNewPoints(Map map, MapGenerator.PointRandomInfo[] pointRandomInfos)
		{
			if (ObstacleSpawnState != ObstacleSpawnState.Ingame)
			{
				return;
			}
			
			var startDistancePos = map.NewAddStartMapPos;
			var currDistancePos = startDistancePos;
			var endDistancePos = map.MapTotalDistance;
			
			// These lists describe only this call's obstacles and are handed to ItemManager at the
			// end.
			if (_currObstacleSpawnInfoList.Count > 0)
			{
				_currObstacleSpawnInfoList.Clear();
			}

			if (_currSmallonBigObstacleSpawnInfoList.Count > 0)
			{
				_currSmallonBigObstacleSpawnInfoList.Clear();
			}
			
			while (currDistancePos < endDistancePos)
			{
				if (_currDifficultyObstacleList.Count == 0)
				{
					break;
				}
				
				// A type deferred from a curve is tried first if it is still in the pool. None
				// means only the flag remains.
				var randKey = GetRandomObstacleType(_forceSpawnObstacleType);
				if (randKey == ObstacleType.None)
				{
					break;
				}
				
				bool isAddSpike = false;
				_forceSpawnObstacleType = ObstacleType.None;

				// A CircleSpike may pair with an opposite-side SmallSpike at 50% odds. A BigSpike
				// pairs with SmallSpike or SmallMovingSpike at 80% odds. The partner type is left
				// in _oppsiteObstacleType.
				switch (randKey)
				{
					case ObstacleType.CircleSpike:
						if (IsAnyHaveSpike(out _oppsiteObstacleType, ObstacleType.SmallSpike))
						{
							isAddSpike = GameUtil.GetBoolRandom();
						}
						break;
					case ObstacleType.BigSpike:
						if (IsAnyHaveSpike(out _oppsiteObstacleType, ObstacleType.SmallSpike, ObstacleType.SmallMovingSpike))
						{
							isAddSpike = Random.Range(0f, 1f) < 0.8f;
						}
						break;
				}

				var skinSet = GetSpritesByObstacleType(randKey, out var skinIdx);
				var skinWidthHalf = GetSkinWidthHalf(randKey, skinSet);

				// These are snapshotted because GetSpawnPosByObstacle reads the leftover and
				// clears _isFirstDifficulty. A curve substitute must recompute its position from
				// the same state.
				var lastPointLeftDistance = _lastPointLeftDistance;
				var isFirstDifficulty = _isFirstDifficulty;
				var spawnDistancePos = GetSpawnPosByObstacle(randKey, startDistancePos, currDistancePos, skinWidthHalf, _gameSetting.obstacleGlobalSettingDictionary[randKey].additionalWidth, out var obstacleInterval);
				// If the obstacle's centre lands past the end, the loop remembers the gap and
				// stops. For example, end 100, cursor 90 and spawn 104 leave 10, which the next
				// call subtracts from its start.
				_lastPointLeftDistance = spawnDistancePos > endDistancePos ? endDistancePos - currDistancePos : 0;

				if (_lastPointLeftDistance > 0)
				{
					break;
				}
				
				var obstacleSpawnInfo = new ObstacleSpawnInfo(GameUtil.GetBoolRandom(), IsJumpable(randKey), IsBothObstacle(randKey) || isAddSpike, randKey);
				
				// Finds the point segment containing the spawn position. Any non-straight
				// direction counts as a curve.
				var curPointInfo = GetCurPointInfo(spawnDistancePos, pointRandomInfos, out var randomPointIdx);
				var isCurvePoint = curPointInfo.direction != NormalPathDirection.Straight;
				
				if (isCurvePoint)
				{
					// BigSpike and SmallMovingSpike are not placed on curves. The type is deferred
					// to the next pick, the generator is asked to make the next curve straight,
					// and another type is swapped in.
					if (randKey == ObstacleType.BigSpike || randKey == ObstacleType.SmallMovingSpike)
					{
						isAddSpike = false;
						_forceSpawnObstacleType = randKey;
						_mapGenerator.IsNextCurveStraight = true;
						
						if (IsHaveObstacleTypeInCurrDifficulty(out randKey, ObstacleType.SmallSpike, ObstacleType.SmallSpike, ObstacleType.BothSmallSpike, ObstacleType.ThinSpike, ObstacleType.CircleSpike, ObstacleType.HoleSpike))
						{
							_oppsiteObstacleType = ObstacleType.None;
							obstacleSpawnInfo.isBoth = IsBothObstacle(randKey);
							obstacleSpawnInfo.isJumpable = IsJumpable(randKey);

							skinSet = GetSpritesByObstacleType(randKey, out skinIdx);
							skinWidthHalf = GetSkinWidthHalf(randKey, skinSet);

							// Restores the snapshot so the substitute's position is measured from
							// the same start as the rejected type.
							_lastPointLeftDistance = lastPointLeftDistance;
							_isFirstDifficulty = isFirstDifficulty;
							spawnDistancePos = GetSpawnPosByObstacle(randKey, startDistancePos, currDistancePos, skinWidthHalf, _gameSetting.obstacleGlobalSettingDictionary[randKey].additionalWidth, out obstacleInterval);
							_lastPointLeftDistance = 0;

							if (spawnDistancePos > endDistancePos)
							{
								_lastPointLeftDistance = endDistancePos - currDistancePos;
							}
						}
						else
						{
							// With no substitute available, the loop stops. In Normal mode the
							// pool is also emptied, which triggers the difficulty change further
							// below.
							Debug.Log("Can't Spawn, endDistancePos: " + endDistancePos + ", pointRandomInfos[randomPointIdx + 1].minMaxDistance.x: " + pointRandomInfos[randomPointIdx].minMaxDistance.x);
							_forceSpawnObstacleType = ObstacleType.None;
							
							if (GlobalValue.gameType == GameType.Normal)
							{
								_currDifficultyObstacleList.Clear();
							}

							break;
						}
					}
				}
				
				if (_lastPointLeftDistance > 0)
				{
					break;
				}
				
				// Records the obstacle's side. When IsOverCount reports too long a run on that
				// side, the obstacle is flipped and the stack restarts with the new side.
				_obstacleSpawnDirChecker.AddDirStack(obstacleSpawnInfo.isInverse, obstacleSpawnInfo.isBoth);
				if (_obstacleSpawnDirChecker.IsOverCount(obstacleSpawnInfo.isInverse))
				{
					obstacleSpawnInfo.isInverse = !obstacleSpawnInfo.isInverse;
					_obstacleSpawnDirChecker.Clear();
					_obstacleSpawnDirChecker.AddDirStack(obstacleSpawnInfo.isInverse, false);
				}
				
				// A merged obstacle uses the tighter minimal interval instead of the full one. The
				// first obstacle of a difficulty is never merged.
				bool isIgnore = IsAddIgnoreList(obstacleSpawnInfo) && !_isFirstObstacleInDifficulty;
				var skinAdditionalWidthHalf = _gameSetting.obstacleGlobalSettingDictionary[randKey].additionalWidth / 2f;
				if (isIgnore)
				{
					// Replaces the full interval with a minimal one. For example, with spawn 50,
					// interval 12, minimal interval 3, additional width 2 and minimal additional
					// 1, the gap is drawn from [4,5). A draw of 4.5 gives spawn 42.5.
					spawnDistancePos -= obstacleInterval;
					
					var obstacleGlobalSetting = _gameSetting.obstacleGlobalSettingDictionary[randKey];
					var minIgnoreInterval = _currDifficulty.Obstacleminimalinterval + obstacleGlobalSetting.additionalWidth / 2f;
					var additionalIgnoreInterval = _currDifficulty.Obstacleminimaladditional;
					var obstacleIgnoreMinSpawnInterval = Random.Range(minIgnoreInterval, minIgnoreInterval + additionalIgnoreInterval);
						
					// Grows the width of the current merged run on this side, which
					// SetObstacleMinMaxByIgnoreInfo uses below.
					var obstacleAllWidth = obstacleIgnoreMinSpawnInterval + skinWidthHalf * 2f + skinAdditionalWidthHalf;
					spawnDistancePos = spawnDistancePos + obstacleIgnoreMinSpawnInterval;
					if (obstacleSpawnInfo.isInverse)
					{
						_inverseIgnoreLastDistance += obstacleAllWidth;
					}
					else
					{
						_normalIgnoreLastDistance += obstacleAllWidth;
					}
				}
				else
				{
					// The merged run is broken, so history and widths restart. A one-sided
					// obstacle starts the new run on its own side with its own width.
					_ignoreMinimalObstacleSpawnInfoList.Clear();
					_normalIgnoreLastDistance = 0f;
					_inverseIgnoreLastDistance = 0f;

					if (!obstacleSpawnInfo.isBoth)
					{
						if (obstacleSpawnInfo.isInverse)
						{
							_inverseIgnoreLastDistance += (skinWidthHalf * 2f + skinAdditionalWidthHalf);
						}
						else
						{
							_normalIgnoreLastDistance += (skinWidthHalf * 2f + skinAdditionalWidthHalf);
						}
					}
				}
				
				obstacleSpawnInfo.SetObstacleMinMaxByIgnoreInfo(obstacleSpawnInfo.isInverse ? _inverseIgnoreLastDistance : _normalIgnoreLastDistance, skinWidthHalf * 2f + skinAdditionalWidthHalf, skinWidthHalf);
				
				// History that IsAddIgnoreList inspects on the next pass.
				_ignoreMinimalObstacleSpawnInfoList.Add(obstacleSpawnInfo);
				obstacleSpawnInfo.skinWidthHalf = skinWidthHalf;
				obstacleSpawnInfo.spawnDistancePos = spawnDistancePos;
				obstacleSpawnInfo.obstacleType = randKey;
				_currObstacleSpawnInfoList.Add(obstacleSpawnInfo);
				spawnedObstacleCount++;
				_currDifficultyObstacleCountDic[randKey]--;
				// List.Remove drops a single matching entry, keeping the list in step with the
				// count.
				_currDifficultyObstacleList.Remove(randKey);

				// Both-side status is reset to the type's own value. A paired main obstacle stays
				// false here and becomes true once its partner is placed.
				obstacleSpawnInfo.isBoth = IsBothObstacle(randKey);
				if (isAddSpike)
				{
					obstacleSpawnInfo.isBoth = false;
				}

				var obstacleBase = _obstacleFactory.PopObstacle(randKey);
				obstacleBase.InitObstacle(skinSet, skinIdx);
				obstacleList.Add(obstacleBase);
				// The width passed for the main obstacle is half its sprite plus half its
				// additional width.
				map.AddObstacle(obstacleBase, spawnDistancePos, obstacleSpawnInfo, randKey, skinWidthHalf + skinAdditionalWidthHalf);

				// In Stage mode each placed obstacle records a position. For a pair, the main
				// position is recorded twice.
				if (GlobalValue.gameType == GameType.Stage)
				{
					GlobalValue.spawnPosList.Add(spawnDistancePos);
				}
				
				// Places the partner on the opposite side, within the main obstacle's span, and
				// consumes it from the pool.
				if (isAddSpike)
				{
					var subRandKey = _oppsiteObstacleType;
					if (subRandKey == ObstacleType.None)
					{
						subRandKey = ObstacleType.SmallSpike;
					}
					
					var subObstacleBase = _obstacleFactory.PopObstacle(subRandKey);
					var subObstacleSpawnInfo = new ObstacleSpawnInfo(!obstacleSpawnInfo.isInverse, IsJumpable(subRandKey), false, subRandKey);
					var subAdditionalWidthHalf = _gameSetting.obstacleGlobalSettingDictionary[subRandKey].additionalWidth / 2f;
					
					skinSet = GetSpritesByObstacleType(subRandKey, out skinIdx);
					subObstacleBase.InitObstacle(skinSet, skinIdx);
					obstacleList.Add(subObstacleBase);
					
					var subSkinWidthHalf = skinSet[0].bounds.size.x / 2f;
					
					// Keeps the partner fully inside the main obstacle. For example, a main at 50
					// with half width 3 and a partner half width 1 give a range of [48,52].
					var rand = Random.Range(spawnDistancePos - skinWidthHalf + subSkinWidthHalf, spawnDistancePos + skinWidthHalf - subSkinWidthHalf);
					// A moving partner is centred on the main obstacle instead.
					if (subRandKey == ObstacleType.SmallMovingSpike)
					{
						rand = spawnDistancePos;
					}
					
					subObstacleSpawnInfo.spawnDistancePos = rand;
					map.AddObstacle(subObstacleBase, rand, subObstacleSpawnInfo, subRandKey, (subSkinWidthHalf * 2f) + subAdditionalWidthHalf);
					
					spawnedObstacleCount++;
					_currDifficultyObstacleCountDic[subRandKey]--;
					_currDifficultyObstacleList.Remove(subRandKey);

					obstacleSpawnInfo.isBoth = true;
					
					_currSmallonBigObstacleSpawnInfoList.Add(subObstacleSpawnInfo);
					
					if (GlobalValue.gameType == GameType.Stage)
					{
						GlobalValue.spawnPosList.Add(spawnDistancePos);
					}
				}

				// After a pair or a both-side obstacle, IsAddIgnoreList refuses to merge the next
				// one.
				_isPrevBigAndSmallObstacle = isAddSpike || IsBothObstacle(randKey);
				// Moves the cursor to the right edge, so the next interval is measured from here.
				currDistancePos = spawnDistancePos + skinWidthHalf + skinAdditionalWidthHalf;
				_prevObstacleSpawnInfo = obstacleSpawnInfo;

				if (_isFirstObstacleInDifficulty)
				{
					_isFirstObstacleInDifficulty = false;
				}

				// Clears the leftover so later positions start from the cursor.
				_lastPointLeftDistance = 0f;
			}

			// In Stage mode the flag is placed once, after the pool is empty.
			if (GlobalValue.gameType == GameType.Stage && _currDifficultyObstacleList.Count == 0 && !_spawnedFlag)
			{
				_spawnedFlag = SpawnFlag(map, startDistancePos,ref currDistancePos, endDistancePos);
			}
			
			Singleton<ItemManager>.Instance.ItemSpawnProcess(_currObstacleSpawnInfoList,
				_currSmallonBigObstacleSpawnInfoList, _prevObstacleSpawnInfo, spawnedObstacleCount, map);

			// Remaining BigSpikes cannot go on curves, so the next curve is requested straight.
			if (IsOnlyHavingStraightObstacle())
			{
				_mapGenerator.IsNextCurveStraight = true;
			}
			
			// Saves the unused tail for the next call's start and also stores it on the map.
			_lastPointLeftDistance = endDistancePos - currDistancePos;
			map.LastPointLeftDistance = _lastPointLeftDistance;
			
			// In Normal mode an empty pool ends the difficulty at the cursor position.
			if (_currDifficultyObstacleList.Count == 0 && GlobalValue.gameType == GameType.Normal)
			{
				Singleton<IngameController>.Instance.OnDifficultyChanged(false, currDistancePos);
			}
		}

		/// <summary>
		/// Places the FlagSpike after the last obstacle and returns true, or returns false if it
		/// does not fit in this stretch. A later call then retries.
		/// </summary>
		private bool SpawnFlag(Map map, float startDistancePos, ref float currDistancePos, float endDistancePos)
		{
			var skinSet = GetSpritesByObstacleType(ObstacleType.FlagSpike, out var skinIdx);
			var skinWidthHalf = GetSkinWidthHalf(ObstacleType.FlagSpike, skinSet);
			
			var spawnDistancePos = GetSpawnPosByObstacle(ObstacleType.FlagSpike, startDistancePos, currDistancePos, skinWidthHalf, _gameSetting.obstacleGlobalSettingDictionary[ObstacleType.FlagSpike].additionalWidth, out _);
			_lastPointLeftDistance = spawnDistancePos > endDistancePos ? endDistancePos - currDistancePos : 0;

			if (currDistancePos > endDistancePos)
			{
				return false;
			}

			if (_lastPointLeftDistance > 0)
			{
				return false;
			}
			
			var obstacleSpawnInfo = new ObstacleSpawnInfo(false, IsJumpable(ObstacleType.FlagSpike), false, ObstacleType.FlagSpike);
			
			var obstacleBase = _obstacleFactory.PopObstacle(ObstacleType.FlagSpike);
			obstacleBase.InitObstacle(skinSet, skinIdx);
			obstacleList.Add(obstacleBase);
			map.AddObstacle(obstacleBase, spawnDistancePos, obstacleSpawnInfo, ObstacleType.FlagSpike, skinWidthHalf);
			
			// The cursor advances by half the flag width only, without any additional width.
			currDistancePos = spawnDistancePos + skinWidthHalf;
			GlobalValue.spawnPosList.Add(spawnDistancePos);
			return true;
		}

		/// <summary>
		/// HoleSpike uses the fixed holeSpikeWidth setting. Other types use half the first sprite's
		/// bounds width, and 0 when no sprites are passed.
		/// </summary>
		private float GetSkinWidthHalf(ObstacleType pickedRandObstacleKey, Sprite[] skinSprites = null)
		{
			if (pickedRandObstacleKey == ObstacleType.HoleSpike)
			{
				return _gameSetting.holeSpikeWidth / 2f;
			}
			else
			{
				if (skinSprites != null)
				{
					return skinSprites[0].bounds.size.x / 2f;
				}
				else
				{
					return 0f;
				}
			}
		}

		/// <summary>
		/// Returns the first point whose max distance reaches the position. For example, maxes 10,
		/// 20, 30 and position 15 give index 1. A position past all of them gets the last point.
		/// </summary>
		private MapGenerator.PointRandomInfo GetCurPointInfo(float spawnPosDistance,
			MapGenerator.PointRandomInfo[] pointRandomInfos, out int randomPointIdx)
		{
			for (var index = 0; index < pointRandomInfos.Length; index++)
			{
				var pointInfo = pointRandomInfos[index];
				if (spawnPosDistance <= pointInfo.minMaxDistance.y)
				{
					randomPointIdx = index;
					return pointInfo;
				}
			}

			randomPointIdx = pointRandomInfos.Length - 1;
			return pointRandomInfos.GetLast();
		}

		/// <summary>
		/// Accumulated widths of the current merged run on each side.
		/// </summary>
		private float _normalIgnoreLastDistance;
		private float _inverseIgnoreLastDistance;
		/// <summary>
		/// Obstacles in the current merged run, oldest first.
		/// </summary>
		private List<ObstacleSpawnInfo> _ignoreMinimalObstacleSpawnInfoList;

		/// <summary>
		/// Decides whether the current obstacle may use the minimal interval. Both-side obstacles
		/// and obstacles right after a pair never qualify, and an empty history always does.
		/// Otherwise the answer depends on jumpability and side. An opposite-side non-jumpable
		/// obstacle earlier in the run blocks merging. A side switch needs enough gap between the
		/// latest two obstacles on the relevant side.
		/// </summary>
		private bool IsAddIgnoreList(ObstacleSpawnInfo currObstacleSpawnInfo)
		{
			if (currObstacleSpawnInfo.isBoth || _isPrevBigAndSmallObstacle)
			{
				return false;
			}
			
			if (_ignoreMinimalObstacleSpawnInfoList.Count == 0)
			{
				return true;
			}
			
			var prevInfo = _ignoreMinimalObstacleSpawnInfoList.GetLast();
			
			if (prevInfo.isBoth)
			{
				return false;
			}
			
			// The gap required on a side switch. For example, a pattern interval of 2 with default
			// 3 gives 3.
			var ignoreInterval = Mathf.Max(_currDifficulty.Patternminimalinterval, _gameSetting.defaultInterval);
			if (currObstacleSpawnInfo.isJumpable)
			{
				if (prevInfo.isInverse == currObstacleSpawnInfo.isInverse)
				{
					foreach (var ignoreMinimalObstacleSpawnInfo in _ignoreMinimalObstacleSpawnInfoList)
					{
						if (ignoreMinimalObstacleSpawnInfo.isJumpable == false)
						{
							if (ignoreMinimalObstacleSpawnInfo.isInverse != currObstacleSpawnInfo.isInverse)
							{
								return false;
							}
						}
					}
					
					return true;
				}
				else
				{
					if (prevInfo.isJumpable)
					{
						var prevInfos = new List<ObstacleSpawnInfo>();
						// Walks backward from the entry before prevInfo, so prevInfos[0] is the
						// closest earlier obstacle on prevInfo's side.
						for (var i = _ignoreMinimalObstacleSpawnInfoList.Count - 2; i >= 0; i--)
						{
							if (i < 0)
							{
								break;
							}
							
							var ignoreMinimalObstacleSpawnInfo = _ignoreMinimalObstacleSpawnInfoList[i];
							if (ignoreMinimalObstacleSpawnInfo.isInverse == prevInfo.isInverse)
							{
								prevInfos.Add(ignoreMinimalObstacleSpawnInfo);
							}
						}

						if (prevInfos.Count < 1)
						{
							return true; 
						}
						
						var lastNotCurrDirInfo = prevInfos[0];
						
						if (prevInfo.obstacleMin - lastNotCurrDirInfo.obstacleMax < ignoreInterval)
						{
							return false;
						}
						
						return true;
					}
					else
					{
						// The previous obstacle is not jumpable, so the gap is checked on the
						// current obstacle's side instead.
						var prevInfos = new List<ObstacleSpawnInfo>();
						for (var i = _ignoreMinimalObstacleSpawnInfoList.Count - 2; i >= 0; i--)
						{
							if (i < 0)
							{
								break;
							}
							
							var ignoreMinimalObstacleSpawnInfo = _ignoreMinimalObstacleSpawnInfoList[i];
							if (ignoreMinimalObstacleSpawnInfo.isInverse == currObstacleSpawnInfo.isInverse)
							{
								prevInfos.Add(ignoreMinimalObstacleSpawnInfo);
							}
						}

						if (prevInfos.Count < 1)
						{
							return true; 
						}
						
						var lastSimilarDirInfo = prevInfos[0];
						
						if (currObstacleSpawnInfo.obstacleMin - lastSimilarDirInfo.obstacleMax < ignoreInterval)
						{
							return false;
						}
						
						return true;
					}
				}
			}
			else
			{
				// A non-jumpable obstacle merges only if the run has no non-jumpable obstacle on
				// the opposite side and the previous one is jumpable with enough gap.
				foreach (var ignoreMinimalObstacleSpawnInfo in _ignoreMinimalObstacleSpawnInfoList)
				{
					if (ignoreMinimalObstacleSpawnInfo.isJumpable == false)
					{
						if (ignoreMinimalObstacleSpawnInfo.isInverse != currObstacleSpawnInfo.isInverse)
						{
							return false;
						}
					}
				}
				
				if (prevInfo.isJumpable)
				{
					var prevInfos = new List<ObstacleSpawnInfo>();
					for (var i = _ignoreMinimalObstacleSpawnInfoList.Count - 2; i >= 0; i--)
					{
						if (i < 0)
						{
							break;
						}
						
						var ignoreMinimalObstacleSpawnInfo = _ignoreMinimalObstacleSpawnInfoList[i];
						if (ignoreMinimalObstacleSpawnInfo.isInverse == prevInfo.isInverse)
						{
							prevInfos.Add(ignoreMinimalObstacleSpawnInfo);
						}
					}
					
					if (prevInfos.Count < 1)
					{
						return true; 
					}
					
					var lastNotCurrDirInfo = prevInfos[0];
					
					if (prevInfo.obstacleMin - lastNotCurrDirInfo.obstacleMax < ignoreInterval)
					{
						return false;
					}
					
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Only the small spikes and unlisted types such as FlagSpike count as jumpable.
		/// </summary>
		private bool IsJumpable(ObstacleType obstacleType)
		{
			switch (obstacleType)
			{
				case ObstacleType.SmallSpike:
				case ObstacleType.SmallMovingSpike:
					return true;
				case ObstacleType.BigSpike:
				case ObstacleType.BothSmallSpike:
				case ObstacleType.ThinSpike:
				case ObstacleType.CircleSpike:
				case ObstacleType.HoleSpike:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// These two types occupy both sides of the line.
		/// </summary>
		private bool IsBothObstacle(ObstacleType obstacleType)
		{
			switch (obstacleType)
			{
				case ObstacleType.BothSmallSpike:
				case ObstacleType.HoleSpike:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// A type pushed off a curve, which GetRandomObstacleType tries first on the next pick.
		/// </summary>
		private ObstacleType _forceSpawnObstacleType;
		private bool _isPrevBigAndSmallObstacle;
		private bool _isFirstObstacleInDifficulty;
		private List<ObstacleSpawnInfo> _currObstacleSpawnInfoList;
		private List<ObstacleSpawnInfo> _currSmallonBigObstacleSpawnInfoList;
		/// <summary>
		/// Counts obstacles across the whole run, including partners, and is passed to ItemManager.
		/// </summary>
		private int spawnedObstacleCount;

		/// <summary>
		/// Returns the forced type if it is still pooled, and None when only the flag is left.
		/// Otherwise it draws list entries until one has a positive count. For example, the list
		/// [Small, Small, Big] yields Small with probability 2/3.
		/// </summary>
		private ObstacleType GetRandomObstacleType(ObstacleType forceSpawnObstacleType = ObstacleType.None)
		{
			if (forceSpawnObstacleType != ObstacleType.None)
			{
				if (_currDifficultyObstacleList.Contains(forceSpawnObstacleType))
				{
					return forceSpawnObstacleType;
				}
			}

			if (_currDifficultyObstacleList.Count == 1 && _currDifficultyObstacleList.Contains(ObstacleType.FlagSpike))
			{
				return ObstacleType.None;
			}
			while (true)
			{
				var randKey = _currDifficultyObstacleList.GetRandom();
				if (_currDifficultyObstacleCountDic[randKey] > 0)
				{
					return randKey;
				}
			}
		}
		
		/// <summary>
		/// Partner type chosen by IsAnyHaveSpike for a paired obstacle.
		/// </summary>
		private ObstacleType _oppsiteObstacleType;
		/// <summary>
		/// Picks uniformly among the given types that still have a positive count, and returns
		/// false with None if there are none.
		/// </summary>
		private bool IsAnyHaveSpike(out ObstacleType randomPickSpike, params ObstacleType[] obstacleTypes)
		{
			var obstacleTypeList = new List<ObstacleType>();
			foreach (var oppsiteObstacleType in obstacleTypes)
			{
				if (_currDifficultyObstacleCountDic.ContainsKey(oppsiteObstacleType) && 
				    _currDifficultyObstacleCountDic[oppsiteObstacleType] > 0)
				{
					obstacleTypeList.Add(oppsiteObstacleType);
				}
			}

			if (obstacleTypeList.Count > 0)
			{
				randomPickSpike = obstacleTypeList.GetRandom();
				return true;
			}
			else
			{
				randomPickSpike = ObstacleType.None;
				return false;
			}
		}
		
		/// <summary>
		/// Last main obstacle's info, kept across calls. It is used to avoid consecutive both-side
		/// obstacles and is passed to ItemManager.
		/// </summary>
		private ObstacleSpawnInfo _prevObstacleSpawnInfo;
		/// <summary>
		/// Chooses a curve substitute among the given types with a positive count. Both-side types
		/// are excluded right after a both-side obstacle. With no candidate it returns false and
		/// defaultType.
		/// </summary>
		private bool IsHaveObstacleTypeInCurrDifficulty(out ObstacleType randomObstacleType, ObstacleType defaultType, params ObstacleType[] obstacleTypes)
		{
			var obstacleTypeList = new List<ObstacleType>();
			for (var index = 0; index < obstacleTypes.Length; index++)
			{
				var obstacleType = obstacleTypes[index];
				if (_currDifficultyObstacleCountDic.ContainsKey(obstacleType) && _currDifficultyObstacleCountDic[obstacleType] > 0)
				{
					obstacleTypeList.Add(obstacleType);
				}
			}

			if (_prevObstacleSpawnInfo != null && _prevObstacleSpawnInfo.isBoth)
			{
				obstacleTypeList.Remove(ObstacleType.BothSmallSpike);
				obstacleTypeList.Remove(ObstacleType.HoleSpike);
			}

			randomObstacleType = obstacleTypeList.Count > 0 ? obstacleTypeList.GetRandom() : defaultType;
			return obstacleTypeList.Count > 0;
		}

		/// <summary>
		/// Picks a random allowed column and gathers that column's sprite from every variant. The
		/// out index is then replaced by the number after the last '_' in the first sprite's name,
		/// and a non-numeric suffix throws.
		/// </summary>
		private Sprite[] GetSpritesByObstacleType(ObstacleType obstacleType, out int randomSkinIdx)
		{
			var set = _currDifficultySkinDic[obstacleType];
			
			var arrayLength = set.skinSetArray[0].skinArray.Length;
			randomSkinIdx = Random.Range(0, arrayLength);
			
			var sprites = new Sprite[set.skinSetArray.Length];
			for (var i = 0; i < sprites.Length; i++)
			{
				sprites[i] = set.skinSetArray[i].skinArray[randomSkinIdx];
			}

			var spriteNames = sprites[0].name.Split('_');
			randomSkinIdx = int.Parse(spriteNames[spriteNames.Length - 1]);
			return sprites;
		}

		/// <summary>
		/// Returns the obstacle's centre as the start, plus the interval, plus half the width. For
		/// example, minInterval 2 and additional width 2 give minOverInterval 3. Candidates near
		/// 4.2, 5.5 and 3+4 default give interval 7, so start 20 with half width 1 gives 28.
		/// </summary>
		private float GetSpawnPosByObstacle(ObstacleType obstacleType, float startDistancePos, float currDistancePos,
			float skinWidthHalf, float additionalWidth, out float obstacleInterval)
		{
			// After a leftover, the start is pulled back from this stretch's start by the unused
			// tail. Otherwise the leftover is zero and the start is the cursor.
			var startPos =
				_lastPointLeftDistance > 0f ? startDistancePos - _lastPointLeftDistance : currDistancePos - _lastPointLeftDistance;
			
			var minObstacleInterval = _gameSetting.obstacleGlobalSettingDictionary[obstacleType].minInterval;
			// The first obstacle of the very first difficulty gets no pre-interval, because the
			// flag clears after one use.
			var preInterval = _isFirstObstacleInDifficulty ? _gameSetting.difficultyPreInterval : 0f;

			if (_isFirstDifficulty)
			{
				preInterval = 0f;
				_isFirstDifficulty = false;
			}
			
			var minOverInterval =
				preInterval + additionalWidth / 2f + minObstacleInterval;
			if (obstacleType == ObstacleType.FlagSpike)
			{
				// The flag uses a fixed extra gap of 5 instead of the random candidates.
				obstacleInterval = minOverInterval + 5f;
			}
			else
			{
				obstacleInterval = Mathf.Max(new []
				{
					minOverInterval + _currDifficulty.Obstacleminimalinterval +
					Random.Range(0f, _currDifficulty.Obstacleminimaladditional),
					minOverInterval + _currDifficulty.Patternminimalinterval +
					Random.Range(0f, _currDifficulty.Patternminimaladditional),
					minOverInterval + _gameSetting.defaultInterval,
				});
			}
			
			return startPos + obstacleInterval + skinWidthHalf;
		}

		/// <summary>
		/// True only when BigSpikes remain and every other type's count is zero.
		/// </summary>
		private bool IsOnlyHavingStraightObstacle()
		{
			var onlyHavingStraightObstacleCount = 0;
			foreach (var keyValue in _currDifficultyObstacleCountDic)
			{
				if (keyValue.Key == ObstacleType.BigSpike)
				{
					onlyHavingStraightObstacleCount += keyValue.Value;
				}
				else
				{
					if (keyValue.Value > 0)
					{
						return false;
					}
				}
			}

			return onlyHavingStraightObstacleCount > 0;
		}

		/// <summary>
		/// Counts obstacles at or before the given map ratio. It then releases that many from the
		/// front of obstacleList and returns them to the factory, relying on list order following
		/// spawn order along the map.
		/// </summary>
		public void DeleteLastPatternFromMap(Map map, float ratio)
		{
			var deleteCount = 0;
			foreach (var obstacleBase in obstacleList)
			{
				if (map.GetRatioByClosetPosition(obstacleBase.transform.position) <= ratio)
				{
					deleteCount++;
				}
			}

			for (var i = 0; i < deleteCount; i++)
			{
				obstacleList[i].Release();
				_obstacleFactory.PushObstacle(obstacleList[i]);
			}
			
			obstacleList.RemoveRange(0, deleteCount);
		}

		public ObstacleFactory GetObstacleFactory()
		{
			return _obstacleFactory;
		}

		/// <summary>
		/// True when the distance lies strictly within 90% of half the hole width around an enabled
		/// hole. For example, width 4 gives a window of ±1.8.
		/// </summary>
		public bool IsOnHole(float checkDistance)
		{
			var spikeWidthHalf = _gameSetting.holeSpikeWidth / 2f;
			foreach (var obstacleBase in obstacleList)
			{
				if (obstacleBase.obstacleType != ObstacleType.HoleSpike)
				{
					continue;
				}

				if (!((HoleSpike) obstacleBase).IsEnableHole)
				{
					continue;
				}
				
				var holeSpikePos = obstacleBase.transform.position;
				var holeSpikeDistance = _mapGenerator.Map.GetDistanceByClosetPosition(holeSpikePos);
				if (checkDistance > holeSpikeDistance - spikeWidthHalf * 0.9f && checkDistance < holeSpikeDistance + spikeWidthHalf * 0.9f)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Blows up every obstacle except flags strictly within range of the centre distance. Hits
		/// are collected first because removing from a List while iterating it throws.
		/// </summary>
		public void BlowUpObstales(Map map, float centerPosDistance, float range, bool isShowCrashSprite = true)
		{
			var blowDatas = new List<ObstacleBase>();
			foreach (var obstacle in obstacleList)
			{
				if (obstacle.obstacleType == ObstacleType.FlagSpike)
				{
					continue;
				}
				
				var distance = map.GetDistanceByClosetPosition(obstacle.transform.position);
				if (centerPosDistance - range < distance && centerPosDistance + range > distance)
				{
					obstacle.BlowUpObstacle(isShowCrashSprite, false, false);
					blowDatas.Add(obstacle);
				}
			}

			foreach (var blowData in blowDatas)
			{
				obstacleList.Remove(blowData);
			}
		}

		/// <summary>
		/// True if any obstacle lies beyond minRatio of the map's total distance, for example past
		/// 160 with total 200 and ratio 0.8. It scans from the newest obstacle backward.
		/// </summary>
		public bool IsObstacleInRatio(Map map, float minRatio)
		{
			if (obstacleList.Count == 0)
			{
				return false;
			}
			
			for (var i = obstacleList.Count - 1; i >= 0; i--)
			{
				var obstacle = obstacleList[i];
				var distance = map.GetDistanceByClosetPosition(obstacle.transform.position);
			
				if (distance > map.MapTotalDistance * minRatio)
				{
					return true;
				}
			}

			return false;
		}
	}
}
