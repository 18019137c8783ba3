/*
 * Gem pickup that rolls a gem amount each time it is initialized, and on contact plays sound and
 * particles, shows the amount as floating text, hands itself back to ItemManager and adds the
 * amount to the run's gem total.
 */
using FENLEVIA.Effect;
using LineBomb.Ingame;
using FENLEVIA.Libraries;
using LineBomb.Sound;
using UnityEngine;

namespace LineBomb.Ingame
{
	public class GemItem : ItemBase
	{
		private int _gemCount;

		public override void Init()
		{
			base.Init();

			// Float Range includes both ends, so the odds are about 60% for 3 gems, 30% for 5 and
			// 10% for 8; a roll of 0.75 fails the first test and gives 5.
			var prob = UnityEngine.Random.Range(0f, 1f);

			if(prob <= 0.6f)
			{
				_gemCount = 3;
			}
			else if(prob <= 0.9f)
			{
				_gemCount = 5;
			}
			else
			{
				_gemCount = 8;
			}
		}

		protected override void OnTriggerdItem()
		{
			base.OnTriggerdItem();

			SoundManager.Instance.PlayEffect(EffectSound.GetGemItem);
			EffectManager.Instance.FireParticle(EffectType.GemItem, transform.position);
			// The text particle is raised 0.1 above the item so the amount shows slightly over the
			// pickup burst.
			EffectManager.Instance.FireTextParticle(EffectType.TextEffect, _gemCount.ToString(), new Vector2(transform.position.x, transform.position.y + 0.1f));

			ItemManager.Instance.PushItem(this);
			FENLEVIA.Libraries.Singleton<IngameController>.Instance.GetGems += _gemCount;
		}
	}
}
