/*
 * When any trigger collider enters this item, it hands itself back to ItemManager, plays the fever
 * pickup sound and asks IngameController to start fever mode.
 */
using LineBomb.Ingame;
using FENLEVIA.Libraries;
using LineBomb.Sound;
using UnityEngine;

namespace LineBomb.Ingame
{
	public class FeverItem : ItemBase
	{
		protected override void OnTriggerdItem()
		{
			base.OnTriggerdItem();

			ItemManager.Instance.PushItem(this);
			FENLEVIA.Libraries.Singleton<SoundManager>.Instance.PlayEffect(EffectSound.GetFeverItem);

			FENLEVIA.Libraries.Singleton<IngameController>.Instance.OnStartFeverMode();
		}
	}
}
