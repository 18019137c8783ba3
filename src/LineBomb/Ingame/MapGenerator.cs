/*
 * Builds the road ahead of the character by appending direction patterns to a Map and handing the
 * new segments to ObstacleManager to fill. PreInitMapGenerator must run first, since it caches the
 * settings and direction weights that AddPoints reads. InitMapGenerator seeds the points and
 * starts MapUpdate. Each frame MapUpdate counts down IgnoreGenTime, and once it goes negative and
 * the map asks for more, it calls AddPointAndObstacles. That call trims 20% of the old points,
 * appends new ones, and shifts every stored distance back by the trimmed length.
 */
using System.Collections;
using System.Collections.Generic;
using LineBomb.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using UnityEngine;

namespace LineBomb.Ingame
{
	/// <summary>
	/// 인게임의 맵을 생성하고 조작하는 데에 사용합니다.
	/// </summary>
	public class MapGenerator : Singleton<MapGenerator>
	{
		#region 내부 클래스

		/// <summary>
		/// Describes one appended pattern: its direction and, once filled in, the curve distances
		/// at its start (x) and end (y).
		/// </summary>
		public class PointRandomInfo
		{
			public NormalPathDirection direction;
			public Vector2 minMaxDistance;
		}

		#endregion

		#region 내부 변수
		[SerializeField]
		private Map _map;
		private GameSetting _gameSetting;
		private ObstacleManager _obstacleManager;
		private Character _character;

		private MapDirectionDictionary _mapDirectionDictionary;

		/// <summary>
		/// Set after ReleaseMapGenerator empties the map, so OnShowWillTitle rebuilds it only once.
		/// </summary>
		private bool _isAllDeltedMap;

		/// <summary>
		/// The first OnShowWillTitle is skipped because InitMapGenerator has already seeded points.
		/// </summary>
		private bool _isFirst = true;
		#endregion

		#region 프로퍼티
		/// <summary>
		/// When set, the next generated batch begins with a straight pattern;
		/// AddPointPatternAndObstaclePattern clears it after use.
		/// </summary>
		public bool IsNextCurveStraight { private get; set; }

		/// <summary>
		/// While non-negative, MapUpdate decrements it instead of generating; 0 still blocks for
		/// one frame.
		/// </summary>
		public float IgnoreGenTime { get; set; }

		public Map Map
		{
			get { return _map; }
		}

		#endregion

		#region 함수

		#region 라이프 사이클
		public void PreInitMapGenerator()
		{
			_obstacleManager = Singleton<ObstacleManager>.Instance;
			_gameSetting = SdbInstance<GameSetting>.Get();

			_mapDirectionDictionary = _gameSetting.mapDirectionDictionary;

			_map.PreInit();
		}

		public void InitMapGenerator(Character character)
		{
			_character = character;
			_map.InitMap(character);

            AddPoints(3);
			StartCoroutine(MapUpdate());
        }

        public void ReleaseMapGenerator()
		{
			// A ratio of 1 removes every obstacle pattern and point.
			_obstacleManager.DeleteLastPatternFromMap(_map, 1);
			_map.DeletePointsByRatio(1);
			_isAllDeltedMap = true;

			IgnoreGenTime = 0;
		}

		public void OnShowWillTitle()
		{
			if (_isFirst)
			{
				_isFirst = false;
				return;
			}

            if (!_isAllDeltedMap) return;
            AddPoints(3);
			_isAllDeltedMap = false;
		}

		public void OnRestartedGame()
		{
            ReleaseMapGenerator();

			// The map was just emptied, so nothing is trimmed; 1.5 weight of bare road comes
			// first, then 4 weight with obstacles.
			AddPoints(1.5f);
			PointRandomInfo[] addedInfoList = AddPointPatternAndObstaclePattern(4, false);

			_obstacleManager.AddObstacleAndItemsOnNewPoints(_map, addedInfoList);
		}
		#endregion

		/// <summary>
		/// Draws directions until their weight reaches addCount, where Left or Right count 1 and
		/// Straight counts 0.5, so it can overshoot. For addCount 3, Straight, Left, Left, Right
		/// gives 0.5, 1.5, 2.5, 3.5, which is four patterns. Only the first draw can be forced
		/// straight.
		/// </summary>
		private PointRandomInfo[] AddPoints(float addCount, bool isNextMustStraight = false, bool reCalc = true)
		{
			float addedPointCount = 0;
			List<NormalPathDirection> directionList = new List<NormalPathDirection>();
			while (addedPointCount < addCount)
			{
				NormalPathDirection newDirection =
                    isNextMustStraight ?
					NormalPathDirection.Straight :
                    GameUtil.GetRandomPath(_mapDirectionDictionary);

				isNextMustStraight = false;

				switch (newDirection)
				{
					case NormalPathDirection.Left:
					case NormalPathDirection.Right:
						addedPointCount += 1;
						break;
					case NormalPathDirection.Straight:
						addedPointCount += 0.5f;
						break;
				}

				directionList.Add(newDirection);
			}
			PointRandomInfo[] addedInfoArray = new PointRandomInfo[directionList.Count];
			for (int i = 0; i < directionList.Count; i++)
			{
				NormalPathDirection direction = directionList[i];
				_map.AppendNewPointPattern(
					direction,
					true,
					false
				);
				addedInfoArray[i] = new PointRandomInfo()
				{
					direction = direction
				};
			}
			// Callers pass false so the map is recalculated once, after their own trimming.
			if (reCalc)
				_map.RecalcMap();

            return addedInfoArray;
		}

		private IEnumerator MapUpdate()
		{
			while (true)
			{
				if (IgnoreGenTime >= 0)
				{
					IgnoreGenTime -= Time.deltaTime;
				}
				else if (_map.IsCreateNew() && !GlobalValue.ignoreMapGene)
                {
                    AddPointAndObstacles();
                }
				yield return null;
			}
		}

		public void AddPointAndObstacles(bool isDeleteLast = true)
		{
			// Trimming calls are ignored during the cooldown; calls with isDeleteLast false bypass
			// it.
			if (IgnoreGenTime >= 0 && isDeleteLast) return;
			if (isDeleteLast)
				IgnoreGenTime = 0.5f;
			// The title screen and the tutorial get a shorter 1.1 weight and no obstacles; normal
			// play gets 2.
			PointRandomInfo[] addedInfoList = AddPointPatternAndObstaclePattern(
				_obstacleManager.ObstacleSpawnState == ObstacleSpawnState.Title || Singleton<IngameController>.Instance.IsTutorial ?
					1.1f : 2f, isDeleteLast);
			if (_obstacleManager.ObstacleSpawnState == ObstacleSpawnState.Ingame && !Singleton<IngameController>.Instance.IsTutorial)
				_obstacleManager.AddObstacleAndItemsOnNewPoints(_map, addedInfoList);
		}

		private PointRandomInfo[] AddPointPatternAndObstaclePattern(
			float addPointCount,
			bool deleteLastPattern = true)
		{
			float deletedDistance = 0;
			if (deleteLastPattern)
				deletedDistance = _map.DeletePointsByRatio(0.2f);

			PointRandomInfo[] addedInfoList = AddPoints(addPointCount, IsNextCurveStraight, false);
			int addedCount = addedInfoList.Length;
			IsNextCurveStraight = false;

			// Trimming shortens the curve from its start, so the character, stage spawn positions
			// and LastDistance move back by the same length to keep their places.
			_character.CharacterDistance -= deletedDistance;
			if (GlobalValue.gameType == GameType.Stage)
			{
				List<float> spawnPosList = GlobalValue.spawnPosList;
				for (int i = 0; i < spawnPosList.Count; i++)
				{
					spawnPosList[i] -= deletedDistance;
				}
			}
			_character.LastDistance -= deletedDistance;

			if (deleteLastPattern)
			{
				_obstacleManager.DeleteLastPatternFromMap(_map, 0.2f);
				Singleton<ItemManager>.Instance.DeleteLastItemFromMap(_map, 0.2f);
			}
			// Recalculating after both deletion and addition lets BgMath give distances for the
			// final curve.
			_map.RecalcMap();

			// Takes the new patterns as the last addedCount points. With 10 points and 3 added,
			// curIdx starts at 6, giving segments 6–7, 7–8 and 8–9.
			int curIdx = _map.BgCurve.Points.Length - 1 - addedCount;
			for (int i = 0; i < addedCount; i++)
			{
				addedInfoList[i].minMaxDistance.x = _map.BgMath.GetDistance(curIdx);
				addedInfoList[i].minMaxDistance.y = _map.BgMath.GetDistance(curIdx + 1);
				curIdx++;
			}

			return addedInfoList;
		}
		#endregion

	}
}
