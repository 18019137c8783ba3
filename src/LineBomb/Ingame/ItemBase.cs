/*
 * Base for collectible map items. Init resets the scale, activates the object, starts an endless
 * bobbing tween and places and animates two particle transforms, while Release kills the tween and
 * deactivates the object. Every 2D trigger entry calls the overridable OnTriggerdItem hook, where
 * subclasses put their pickup effects.
 */
using DG.Tweening;
using LineBomb.Base;
using UnityEngine;

namespace LineBomb.Ingame
{
	public class ItemBase : MPObject
	{
		[SerializeField]
		private SpriteRenderer _renderer;

		[SerializeField]
		private Transform[] _itemParticles;
		[SerializeField]
		private Animator _itemAnimator;

		public ItemType itemType;

		public override void Init()
		{
			base.Init();
			
			this.transform.localScale = Vector3.one;
			gameObject.SetActive(true);

			// SetRelative with a yoyo loop bobs the sprite 0.2 below its current local position
			// and back every 0.6 seconds; Release kills the tween and zeroes the position so a
			// reused item starts from rest.
			_renderer.transform.DOLocalMoveY(-0.2f, 0.6f)
				.SetLoops(-1, LoopType.Yoyo)
				.SetRelative()
				.SetEase(Ease.InOutQuad);

			// Items with fewer than two particle transforms skip particle placement and the
			// animator start.
			if(_itemParticles.Length < 2)
			{
				return;
			}

			// Each particle is mirrored left or right at random on every Init.
			_itemParticles[0].localPosition = FENLEVIA.Libraries.GameUtil.GetBoolRandom() ? new Vector2(0.5f, 0.5f) : new Vector2(-0.5f, 0.5f);
			_itemParticles[1].localPosition = FENLEVIA.Libraries.GameUtil.GetBoolRandom() ? new Vector2(0.3f, -0.4f) : new Vector2(-0.3f, -0.4f);

			_itemParticles[0].localScale = new Vector2(0.65f, 0.65f);
			_itemParticles[1].localScale = new Vector2(0.4f, 0.4f);

			_itemAnimator.enabled = true;
			_itemAnimator.Play("ItemParticle", -1, 0);
		}

		public override void Release()
		{
			base.Release();

			_renderer.transform.DOKill();
			_renderer.transform.localPosition = Vector3.zero;
			gameObject.SetActive(false);

			_itemAnimator.enabled = false;
		}

		public float GetItemSpriteWidth()
		{
			return _renderer.sprite.bounds.size.x;
		}

		protected virtual void OnTriggerdItem()
		{
		}

		/// <summary>
		/// The other collider is not checked here, so every trigger entry counts as a pickup.
		/// </summary>
		private void OnTriggerEnter2D(Collider2D other)
		{
			OnTriggerdItem();
		}
	}

	[System.Serializable]
	public class ItemDictionary : SerializableDictionary<ItemType, ItemBase> { }

	public class ItemSpawnInfo
	{
		public ItemSpawnType itemSpawnType;
		public System.Collections.Generic.List<ObstacleItemSpawnInfo> list;
	}
}
