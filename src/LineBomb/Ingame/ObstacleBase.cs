/*
 * Base for pooled obstacles. PreInit restores the scale seen on first use, and InitObstacle resets
 * the sprite and picks a collider outline by spawn index. BlowUpObstacle plays hit effects,
 * disables the collider and animates the sprite away. When the fade ends it returns the obstacle
 * to ObstacleFactory, whose push calls Release to reset the graphic.
 */
using System.Collections.Generic;
using DG.Tweening;
using LineBomb.Base;
using LineBomb.Sound;
using FENLEVIA.Effect;
using FENLEVIA.Libraries;
using UnityEngine;

namespace LineBomb.Ingame
{
	[System.Serializable]
	public class ObstacleCollInfo
	{
		/// <summary>
		/// Collider outline for one spawn variant; InitObstacle selects it by spawnIdx.
		/// </summary>
		public Vector2[] points;

		public ObstacleCollInfo(Vector2[] points)
		{
			this.points = points;
		}
	}

	/// <summary>
	/// 장애물의 가장 기초가 되는 객체입니다.
	/// 장애물의 Collider와 Sprite를 초기화하는 내용을 담고 있습니다.
	/// </summary>
	public class ObstacleBase : MPObject
	{
		#region 내부 사용 변수
		public List<ObstacleCollInfo> pointsArrayList = new List<ObstacleCollInfo>();
		

		[SerializeField]
		protected SpriteRenderer _graphicSpriteRenderer;

		[SerializeField]
		protected PolygonCollider2D _polygonCollider2D;

		[SerializeField]
		protected Vector2 _offsetYRandomRange;

		[SerializeField]
		protected Transform _graphicTrs;

		[SerializeField]
		public ObstacleType obstacleType;

		private Vector2 _cachedScale;	

		private bool _isFirstPreInit = true;
		#endregion

		#region 라이프 사이클
		public override void PreInit()
		{
			base.PreInit();

			// The first call records the starting scale, and later reuses restore it.
			if (_isFirstPreInit)
			{
				_isFirstPreInit = false;
				_cachedScale = transform.localScale;
			}
			else
			{
				transform.localScale = _cachedScale;
			}
		}
	
		public virtual void InitObstacle(Sprite[] obstacleSprites, int spawnIdx)
		{
			// Stops the move and rotation tweens BlowUpObstacle left running and undoes its offset
			// and fade.
			_graphicSpriteRenderer.transform.DOKill();
			_graphicSpriteRenderer.transform.localPosition = Vector3.zero;
			_graphicSpriteRenderer.color = Color.white;
			_graphicSpriteRenderer.sprite = obstacleSprites[0];
			_polygonCollider2D.enabled = true;
			// spawnIdx must be a valid index into pointsArrayList.
			_polygonCollider2D.points = pointsArrayList[spawnIdx].points;
		}

		public override void Release()
		{
			base.Release();
			_graphicTrs.DOKill();
			_graphicTrs.localScale = Vector3.one;
			_graphicSpriteRenderer.transform.localRotation = Quaternion.identity;
		}
		#endregion

		public virtual void OnTransformed(float lineWidth) { }

		public virtual float GetRandomOffsetY()
		{
			// Both bounds are lowered by 0.1, so a range of (0.5, 1.5) yields 0.4 to 1.4.
			return Random.Range(_offsetYRandomRange.x - 0.1f, _offsetYRandomRange.y - 0.1f);
		}

		public virtual void BlowUpObstacle(
			bool isShowCrashSprite = true,
			bool isDeleteObstacleList = true,
			bool isOnSound = true)
		{
			if (isOnSound)
			{
				Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ObstacleHit);
			}

			if (isShowCrashSprite)
			{
				Singleton<EffectManager>.Instance.FireParticle(
					EffectType.CrashEffect,
					Singleton<IngameController>.Instance.GetCharacter().transform.position);
			}

			Singleton<EffectManager>.Instance.FireParticle(
				EffectType.CrashParticle,
				transform.position);

			// Turning off the collider stops a second hit during the fly-off animation.
			_polygonCollider2D.enabled = false;

			_graphicTrs.DOKill();
			_graphicTrs.localScale = Vector3.one;
			int upPower = 6;
			// Flies up 6 and left 3 over 0.2 s while spinning 300–360°, then fades over 0.4 s
			// before being pushed back to the pool.
			_graphicSpriteRenderer.transform.DOBlendableLocalMoveBy(
				new Vector3(-3f, upPower, 0), 0.2f).SetRelative();

			_graphicSpriteRenderer.transform.DOBlendableRotateBy(
				new Vector3(0, 0, Random.Range(300f, 360f)), 0.2f);
			_graphicSpriteRenderer.DOFade(0, 0.4f).OnComplete(
				() =>
				{
					Singleton<ObstacleFactory>.Instance.PushObstacle(this);
				});

			// Removal from the active list happens at once, before the delayed return to the pool.
			if (isDeleteObstacleList)
			{
				Singleton<ObstacleManager>.Instance.obstacleList.Remove(this);
			}
		}
	}
}
