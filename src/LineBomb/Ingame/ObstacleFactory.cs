/*
 * Keeps one object pool per obstacle type, built from the serialized prefab dictionary. Popping
 * reinitialises an obstacle, pushing releases it, and the obstacle's type picks its pool.
 */
using System.Collections.Generic;
using FENLEVIA.Libraries;
using UnityEngine;

namespace LineBomb.Ingame
{
	public class ObstacleFactory : Singleton<ObstacleFactory>
	{
		#region 변수 선언
		[SerializeField]
		private ObstacleDictionary _obstacleDictionary;
		private Dictionary<ObstacleType, ObjectPool<ObstacleBase>> _obstacleObjectPool;
		#endregion

		#region 프로퍼티

		public FlagObstacle FlagObstacle { get; private set; }
		#endregion

		#region 라이프 사이클
		public void InitObstacleFactory()
		{
			_obstacleObjectPool = new Dictionary<ObstacleType, ObjectPool<ObstacleBase>>();
			foreach (KeyValuePair<ObstacleType, ObstacleBase> keyObstaclePair in _obstacleDictionary)
			{
				// Each type pools up to 20 instances, FlagSpike only one.
				int maxLength = 20;
				if (keyObstaclePair.Key == ObstacleType.FlagSpike)
				{
					maxLength = 1;
				}

				_obstacleObjectPool.Add(
					keyObstaclePair.Key,
					new ObjectPool<ObstacleBase>(
						keyObstaclePair.Value,
						keyObstaclePair.Key.ToString(),
						transform,
						maxLength));

				if (keyObstaclePair.Key == ObstacleType.FlagSpike)
				{
					// The one flag instance is created now and parked in its pool, so FlagObstacle
					// is usable before any spawn.
					FlagObstacle = (FlagObstacle)_obstacleObjectPool[ObstacleType.FlagSpike].Pop(false);
					_obstacleObjectPool[ObstacleType.FlagSpike].Push(FlagObstacle, false);
				}
			}
		}
		#endregion

		public ObstacleBase PopObstacle(ObstacleType obstacleType)
		{
			var popedObstacleBase = _obstacleObjectPool[obstacleType].Pop();
			popedObstacleBase.PreInit();
			return popedObstacleBase;
		}

		public void PushObstacle(ObstacleBase obstacleBase)
		{
			obstacleBase.Release();
			_obstacleObjectPool[obstacleBase.obstacleType].Push(obstacleBase);
		}

		public ObstacleBase GetObstaclePrefab(ObstacleType obstacleType)
		{
			return _obstacleDictionary[obstacleType];
		}
	}
}
