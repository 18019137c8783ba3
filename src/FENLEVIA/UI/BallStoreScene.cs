/*
 * Ball store scene. On show, it stops the background particles and opens either the BallGet or the
 * BallList section. The back key goes to the current section if that section implements
 * ISectionBackable, and otherwise returns to the Title scene.
 */
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.Libraries;
using UnityEngine;

namespace FENLEVIA.UI
{
public class BallStoreScene : Base.SceneBase
{
	#region Unity Callback
	[SerializeField]
	ParticleSystem _bgParticleSystem;
	#endregion

    public override void PreInit()
    {
        base.PreInit();
    }

	public override IEnumerator ShowWill()
	{
		Singleton<Native.AdManager>.Instance.IsShowBannerDuringBackground = false;

        _bgParticleSystem.Clear();
        _bgParticleSystem.Stop();

        if (Data.GlobalValue.isImmediatelyGetBall)
        {
            // One-shot flag: clearing it here makes the next visit open the list again.
            Data.GlobalValue.isImmediatelyGetBall = false;

            ChangeSection("BallGet");
        }
        else
        {
            ChangeSection("BallList");
        }

		yield return base.ShowWill();
	}

	public override void OnPressedBackKey()
	{
		Base.ISectionBackable backableSection = _sectionDictionary[currSection] as Base.ISectionBackable;

		if (backableSection != null)
		{
			backableSection.OnPressedBack();
			return;
		}

		Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Title, true, isCheckTransition: false, isSaveBeforeScene: false);
	}
    }

}
