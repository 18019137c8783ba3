using LineBomb.Ingame;
using MP.Libraries;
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
			MP.Libraries.Singleton<SoundManager>.Instance.PlayEffect(EffectSound.GetFeverItem);

			MP.Libraries.Singleton<IngameController>.Instance.OnStartFeverMode();
		}
	}
}
