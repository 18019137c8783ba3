/*
 * Runs each play session. PreInitIngameController must be called first: it loads the game and
 * common settings, prepares the obstacle and map generators, and creates the character and links
 * it to camera tracking and the map. A run then begins through OnStartGame or ResetGame;
 * OnDifficultyChanged steps through the stage order in Normal mode or loads one challenge stage
 * otherwise, and items call back for fever mode and gems. A death goes to OnCharacterDead, which
 * shows a continue popup on the first death, and OnGameEnded plays an end sequence before the
 * result popup.
 */
using DG.Tweening;
using LineBomb.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using LineBomb.Sound;
using FENLEVIA.Effect;
using FENLEVIA.Extensions;
using FENLEVIA.Native;
using FENLEVIA.UI;
using UI.Popup;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LineBomb.Ingame
{
	public class IngameController : Singleton<IngameController>
	{
		[SerializeField]
		private CameraTracking _cameraTracking;
		[SerializeField]
		private IngameSection _ingameSection;

		[SerializeField]
		private ParticleSystem _bgParticleSystem;
		[SerializeField]
		private GameObject _bgGradient;

		[SerializeField]
		private Text _debugText;

		/// <summary>
		/// Null until PreInitIngameController creates it; every method below dereferences it.
		/// </summary>
		public Character CurrCharacter { get; private set; }

		private FENLEVIA.Sdb.GameSetting _gameSetting;
		private CommonSetting _commonSetting;

		/// <summary>
		/// Set on the first death of a run; a later death with this set ends the game unless
		/// GlobalValue.isContinueFree is true.
		/// </summary>
		private bool _isContinued = false;

		/// <summary>
		/// Number of entries in the stage order, read once at pre-init and used as the wrap point
		/// for _currDifficultyIdx.
		/// </summary>
		private int _difficultyCount;
		private int _currDifficultyIdx;
		/// <summary>
		/// Counts every difficulty step and never wraps, so it keeps rising after
		/// _currDifficultyIdx loops back; it is the number shown as the stage text in Normal mode.
		/// </summary>
		private int _debugLevel;

		private int _score;

		public int Score
		{
			get
			{
				return _score;
			}

			// During the tutorial the score UI is not updated; OnEndedTutorial sets Score to 0
			// afterwards so the UI gets a fresh value.
			set
			{
				_score = value;

				if(!IsTutorial)
				{
					_ingameSection.OnChangedScore(_score);
				}
			}
		}

		/// <summary>
		/// Gems earned in the current run from gem items and stage clear rewards; ResetGameValues
		/// zeroes it.
		/// </summary>
		public int GetGems { get; set; }

		/// <summary>
		/// Loaded from userInfo.meterForGem when a run starts and written back on release or on a
		/// Normal reset, so its value carries across runs.
		/// </summary>
		public int MeterForGem { get; set; }

		public bool IsPlaying { get; private set; }
		public bool IsTutorial { get; private set; }

		/// <summary>
		/// Order matters: the generators are pre-initialized before the character exists, and
		/// camera tracking and the map generator need the new character.
		/// </summary>
		public void PreInitIngameController()
		{
			_gameSetting = FENLEVIA.Sdb.SdbInstance<FENLEVIA.Sdb.GameSetting>.Get();
			_commonSetting = FENLEVIA.Sdb.SdbInstance<CommonSetting>.Get();

			// 장애물 생성기 초기화
			ObstacleManager.Instance.PreInitObstacleManager();

			// 맵 생성기 초기화
			MapGenerator.Instance.PreInitMapGenerator();

			_difficultyCount = _gameSetting.stageOrder.dataArray.Length;

			CurrCharacter = CharacterFactory.Instance.CreateCharacter(_cameraTracking);
			_cameraTracking.InitCamTracking(CurrCharacter);
			MapGenerator.Instance.InitMapGenerator(CurrCharacter);
			ItemManager.Instance.PreInitItemManager();
		}

		public void ShowWillTitle()
		{
			_bgParticleSystem.Play();
			_bgGradient.SetActive(false);
			((IngameScene)GameSceneManager.Instance.GetScene(SceneType.InGame)).SetBlur(false);

			ObstacleManager.Instance.ShowWillTitle();
			MapGenerator.Instance.OnShowWillTitle();

			CurrCharacter.OnShowWillTitle();
			SkinManager.Instance.SetCharacterSkin(CurrCharacter, GameDataManager.Instance.userInfo.ballUsingId);
		}

		/// <summary>
		/// Leaves IsPlaying and IsTutorial alone; callers set those. MeterForGem is zeroed here, so
		/// callers that need it save it before and reload it after.
		/// </summary>
		private void ResetGameValues()
		{
			Score = 0;
			GetGems = 0;
			_debugLevel = 0;
			_currDifficultyIdx = 0;
			MeterForGem = 0;

			_isContinued = false;
		}

		public void OnStartGame()
		{
			GlobalValue.isClearStage = false;

			UserInfo userInfo = GameDataManager.Instance.userInfo;

			// Normal mode, or the very first play in any mode, takes the full start path with the
			// tutorial check; other modes restart through ResetGame.
			if(GlobalValue.gameType == GameType.Normal || userInfo.isPlayedTutorial == false)
			{
				// The handoff from the title scene is used once and routed to ResetGame.
				if(GlobalValue.isPassedTitleToStart == true)
				{
					GlobalValue.isPassedTitleToStart = false;// 타이틀씬에서 인게임으로 넘어오는 경우
					ResetGame();
					return;
				}

				_ingameSection.SetEnableIngameUi(true);
				MapGenerator.Instance.Map.SetEnableLine(true);
				_bgParticleSystem.Play();
				_bgGradient.SetActive(true);
				IsPlaying = true;

				CurrCharacter.OnStartedGame();

				// The tutorial flag is saved as soon as the tutorial starts, so it is shown only
				// once even if that run is abandoned.
				if(userInfo.isPlayedTutorial == false)
				{
					OnStartedTutorial();

					userInfo.isPlayedTutorial = true;
					userInfo.SaveData(nameof(userInfo.isPlayedTutorial));
				}

				// This runs after OnStartedTutorial, so its Score = 0 happens with IsTutorial set
				// and does not touch the score UI.
				ResetGameValues();
				// Reloaded here because ResetGameValues just zeroed it.
				MeterForGem = GameDataManager.Instance.userInfo.meterForGem;

				ObstacleManager.Instance.OnStartedGame();
				ItemManager.Instance.OnStartedGame();
				// With isFirst true the stage index stays at 0 and ball speed applies at once.
				OnDifficultyChanged(true);

				if(IsTutorial == false)
				{
					// In the tutorial the map gets no extra points or obstacles.
					MapGenerator.Instance.AddPointAndObstacles(false);
				}
			}
			else
			{
				ResetGame();
			}
		}

		private void OnStartedTutorial()
		{
			AdManager.Instance.IsShowBannerDuringBackground = false;

			IsTutorial = true;
			PopupManager.Instance.ShowPopup(PopupType.TutorialPopup, false, false);
		}

		public void OnEndedTutorial()
		{
			AdManager.Instance.IsShowBannerDuringBackground = true;

			IsTutorial = false;
			_ingameSection.ShowTopText("START!", 9);
			_ingameSection.SetStageText(_debugLevel);
			Score = 0;
		}

		/// <summary>
		/// Tears a run down to the idle state; MeterForGem is saved before ResetGameValues zeroes
		/// it, and the character gets a fixed 7f through the same setter that stages feed their
		/// Ballspeed.
		/// </summary>
		public void ReleaseGame()
		{
			Debug.Log("@@@@@RELEASE GAME~~@");

			_bgParticleSystem.Play();
			_bgGradient.SetActive(true);

			MapGenerator.Instance.Map.SetEnableLine(true);
			MapGenerator.Instance.ReleaseMapGenerator();
			SkinManager.Instance.SetDefaultSkin(FENLEVIA.Sdb.ColorType.Yellow, 0.4f);

			ItemManager.Instance.ClearAllItems();

			GameDataManager.Instance.userInfo.meterForGem = MeterForGem;
			GameDataManager.Instance.userInfo.SaveData(nameof(GameDataManager.Instance.userInfo.meterForGem));

			ResetGameValues();
			IsPlaying = false;

			CurrCharacter.SetValuesByCurrDifficulty(7f);
		}

		/// <summary>
		/// Restarts a run in place from any state: UI, skin, background, items and popups are reset
		/// before the difficulty and the managers restart.
		/// </summary>
		public void ResetGame()
		{
			FENLEVIA.Data.GlobalValue.isCharDistanceReset = true;
			FENLEVIA.Data.GlobalValue.isClearStage = false;

			CommonTopbar.Instance.HideAll(true);

			_ingameSection.SetEnableIngameUi(true);

			SkinManager.Instance.SetCharacterSkin(CurrCharacter, GameDataManager.Instance.userInfo.ballUsingId);
			_bgParticleSystem.Play();
			_bgGradient.SetActive(true);
			_ingameSection.SetActiveCanvasGroup(true, 0f);

			MapGenerator.Instance.Map.SetEnableLine(true);
			ItemManager.Instance.ClearAllItems();

			// Only Normal runs persist the meter; in other modes the run's changes are dropped
			// when MeterForGem is reloaded from user info below.
			if(GlobalValue.gameType == GameType.Normal)
			{
				GameDataManager.Instance.userInfo.meterForGem = MeterForGem;
				GameDataManager.Instance.userInfo.SaveData(nameof(GameDataManager.Instance.userInfo.meterForGem));
			}

			ResetGameValues();
			MeterForGem = GameDataManager.Instance.userInfo.meterForGem;
			
			_isContinued = false;
			IsPlaying = true;

			if(GlobalValue.gameType == GameType.Normal)
			{
				SkinManager.Instance.SetDefaultSkin(FENLEVIA.Sdb.ColorType.Yellow, 0.4f);
			}
			else
			{
				SkinManager.Instance.SetDefaultSkin(GlobalValue.currChallengeIdx, 0.4f);
			}

			((IngameScene)GameSceneManager.Instance.GetScene(SceneType.InGame)).SetBlur(false);
			PopupManager.Instance.PopHidePopup();

			// The difficulty is applied before the obstacle, item and map managers restart.
			OnDifficultyChanged(true);

			// Normal resets the character before the managers restart; Stage mode does it after
			// them.
			if(GlobalValue.gameType == GameType.Normal)
			{
				CurrCharacter.OnResetCharacter();
			}

			ObstacleManager.Instance.OnStartedGame();
			ItemManager.Instance.OnStartedGame();
			MapGenerator.Instance.OnRestartedGame();

			if(GlobalValue.gameType == GameType.Stage)
			{
				CurrCharacter.OnResetCharacter();
			}
		}


		/// <summary>
		/// In Normal mode each later call advances one step through stageOrder and picks a random
		/// StageData from that step's group; other modes always load challengeStageList at
		/// GlobalValue.currChallengeIdx.
		/// </summary>
		public void OnDifficultyChanged(bool isFirst = false, float willChangedDistancePos = 0f)
		{
			StageData newDifficulty;

			if(GlobalValue.gameType == GameType.Normal)
			{
				if(!isFirst)
				{
					_currDifficultyIdx++;
					_debugLevel++;
				}

				// The index grows by one, so reaching exactly _difficultyCount means the order ran
				// out. With 10 stages and repeatStartStageIndex 4, the step after index 9 wraps to
				// 4; a repeat index of 15 is clamped to 9.
				if(_currDifficultyIdx == _difficultyCount)
				{
					_currDifficultyIdx = Mathf.Clamp(_gameSetting.repeatStartStageIndex, 0, _difficultyCount - 1);
				}

				int group = _gameSetting.stageOrder.dataArray[_currDifficultyIdx].Stagegroups;

				newDifficulty = _gameSetting.stageGroupDictionary[group].GetRandom();

				// Obstacles switch to the new stage right away, even though the character's speed
				// change below may be deferred.
				ObstacleManager.Instance.SetValuesByCurrDifficulty(newDifficulty, isFirst);

				if(isFirst == true)
				{
					CurrCharacter.SetValuesByCurrDifficulty(newDifficulty.Ballspeed);
					OnChangedDebug(_currDifficultyIdx, group, _gameSetting.stageGroupDictionary[group].IndexOf(newDifficulty));
					
					if(IsTutorial == false)
					{
						_ingameSection.SetStageText(_debugLevel);
					}
				}
				else
				{
					// Later steps do not apply ball speed, skin color, stage text or the stage
					// clear gem reward now; they are wrapped in a callback handed to the character
					// with willChangedDistancePos, and the callback captures group and
					// newDifficulty.
					CurrCharacter.SetWillChangedDifficulty(willChangedDistancePos, () =>
					{
						OnChangedDebug(_debugLevel, group, _gameSetting.stageGroupDictionary[group].IndexOf(newDifficulty));
						SkinManager.Instance.SetNextColor();
						CurrCharacter.SetValuesByCurrDifficulty(newDifficulty.Ballspeed);
						_ingameSection.SetStageText(_debugLevel);

						GetGems += _gameSetting.stageClearRewardGems;
					});
				}
			}
			else
			{
				// Each call clears the shared spawn position list before the challenge stage is
				// loaded.
				GlobalValue.spawnPosList.Clear();

				_currDifficultyIdx = GlobalValue.currChallengeIdx;
				newDifficulty = _gameSetting.challengeStageList[_currDifficultyIdx];

				ObstacleManager.Instance.SetValuesByCurrDifficulty(newDifficulty, isFirst);

				CurrCharacter.SetValuesByCurrDifficulty(newDifficulty.Ballspeed);

				if(IsTutorial == false)
				{
					_ingameSection.SetStageText(_currDifficultyIdx);
				}

				OnChangedDebug(_currDifficultyIdx, 0, 0);
			}
		}

		/// <summary>
		/// Ignored once the character is dead; the BGM stays paused until OnEndFeverMode resumes
		/// it.
		/// </summary>
		public void OnStartFeverMode()
		{
			if(CurrCharacter.CharacterState == CharacterState.Dead)
			{
				return;
			}

			SoundManager.Instance.PauseBGM();
			SoundManager.Instance.PlayEffect(EffectSound.FeverSound);

			CurrCharacter.IsFeverMode = true;
			SkinManager.Instance.EnableFeverSkin(true);
		}

		public void OnEndFeverMode(bool blowObstacles = true)
		{
			SoundManager.Instance.ResumeBGM();

			CurrCharacter.IsFeverMode = false;
			SkinManager.Instance.EnableFeverSkin(false);

			if(blowObstacles == true)
			{
				// When it is asked to, ending fever blows up obstacles around the character's
				// current distance with a value of 20f.
				ObstacleManager.Instance.BlowUpObstales(MapGenerator.Instance.Map, CurrCharacter.CharacterDistance, 20f, true);
			}
		}

		/// <summary>
		/// The in-game UI is hidden on every death, whether a continue follows or the game ends.
		/// </summary>
		public void OnCharacterDead()
		{
			_ingameSection.SetEnableIngameUi(false);

			if(_isContinued && !FENLEVIA.Data.GlobalValue.isContinueFree)
			{
				OnGameEnded();
				return;
			}

			_isContinued = true;
			// Invoke looks the method up by name, so renaming DelayedContinue breaks it without a
			// compile error; the 0.8 second delay comes before the blurred continue popup.
			this.Invoke(nameof(DelayedContinue), 0.8f);
		}

		private void DelayedContinue()
		{
			((IngameScene)GameSceneManager.Instance.GetScene(SceneType.InGame)).SetBlur(true);
			PopupManager.Instance.ShowPopup(PopupType.ContinuePopup, false, true);
		}

		/// <summary>
		/// Revive clears obstacles around the character's distance with a value of 30 so play can
		/// resume.
		/// </summary>
		public void OnReviveCharacter()
		{
			_ingameSection.SetEnableIngameUi(true);
			SoundManager.Instance.PlayEffect(EffectSound.Continue);

			((IngameScene)GameSceneManager.Instance.GetScene(SceneType.InGame)).SetBlur(false);

			CurrCharacter.ReviveCharacter();
			ObstacleManager.Instance.BlowUpObstales(MapGenerator.Instance.Map, CurrCharacter.CharacterDistance, 30, false);
		}

		public void OnGameEnded(Vector2 clearStageParticlePos = default(Vector2))
		{
			IsPlaying = false;

			if(GlobalValue.gameType == GameType.Normal)
			{
				// The review counter goes up by one per Normal game until it reaches
				// showReviewCount + 1, then stays there; with showReviewCount 3 it stops at 4.
				if(GameDataManager.Instance.userInfo.reviewCount < _commonSetting.showReviewCount + 1)
				{
					GameDataManager.Instance.userInfo.reviewCount++;
					GameDataManager.Instance.userInfo.SaveData(nameof(GameDataManager.Instance.userInfo.reviewCount));
				}
			}
			else
			{
				// A cleared stage ends fever without blowing obstacles, shakes the flag and fires
				// the clear particle at the given position, which is the zero vector when none is
				// passed.
				if(GlobalValue.isClearStage == true)
				{
					OnEndFeverMode(false);
					ObstacleFactory.Instance.FlagObstacle.PlayShakeAnimation();
					
					EffectManager.Instance.FireParticle(EffectType.ClearStageParticle, clearStageParticlePos);
				}
			}

			CommonTopbar.Instance.HideAll(true);
			((IngameScene)GameSceneManager.Instance.GetScene(SceneType.InGame)).SetBlur(false);

			StartCoroutine(EndGameRoutine());
		}

		/// <summary>
		/// Two endings share the result popup: a loss (any Normal end, or an uncleared stage)
		/// explodes the line and obstacles, and a stage clear plays a victory run.
		/// </summary>
		private IEnumerator EndGameRoutine()
		{
			_bgGradient.SetActive(false);
			_bgParticleSystem.Clear();
			_bgParticleSystem.Stop();

			ItemManager.Instance.ClearAllItems();

			if(GlobalValue.gameType == GameType.Normal || GlobalValue.isClearStage == false)
			{
				_ingameSection.OnEndedGame();

				yield return new WaitForSeconds(0.4f);
				SoundManager.Instance.PlayEffect(EffectSound.GameOver);

				// Fires an explosion at each of the 10 line points returned near the character
				// before the line is hidden.
				Vector2[] worldPosList = MapGenerator.Instance.Map.GetPointWorldPosList(CurrCharacter.CharacterDistance, 10);

				foreach(var pos in worldPosList)
				{
					EffectManager.Instance.FireParticle(EffectType.LineExplodeParticle, pos);
				}

				MapGenerator.Instance.Map.SetEnableLine(false);
				ObstacleManager.Instance.BlowUpObstales(MapGenerator.Instance.Map, CurrCharacter.CharacterDistance, 20, false);

				yield return new WaitForSeconds(0.5f);
				// Half a second after the blast, the last obstacle pattern is removed from the
				// map.
				ObstacleManager.Instance.DeleteLastPatternFromMap(MapGenerator.Instance.Map, 1.0f);
			}
			else
			{
				_ingameSection.ShowTopText("NICE!", 12);

				// Map generation is switched off and the camera paused while the ball runs on at
				// speed 15 for 1.5 seconds; after that the character is marked dead and hidden.
				FENLEVIA.Data.GlobalValue.ignoreMapGene = true;
				_cameraTracking.IsPause = true;
				CurrCharacter.BallSpeed = 15f;

				yield return new WaitForSeconds(1.5f);

				CurrCharacter.CharacterState = CharacterState.Dead;
				CurrCharacter.IsVisible = false;

				_cameraTracking.IsPause = false;

				_ingameSection.OnEndedGame();
				MapGenerator.Instance.Map.SetEnableLine(false);
				ObstacleManager.Instance.DeleteLastPatternFromMap(MapGenerator.Instance.Map, 1);
			}

			// Both endings drop any hidden popup before showing the result popup.
			PopupManager.Instance.PopHidePopup();
			PopupManager.Instance.ShowPopup(PopupType.ResultPopup, true, true);
		}

		/// <summary>
		/// Returns true only outside the tutorial. During the tutorial any action other than
		/// availableTutoAction is rejected, and an accepted one is still reported as false after it
		/// is applied and counted in tutoCurrCount.
		/// </summary>
		public bool PressedCharActionProcess(CharacterAction action)
		{
			if(IsTutorial)
			{
				if(availableTutoAction != action)
				{
					return false;
				}

				CurrCharacter.PressedCharActionProcess(action, false);
				tutoCurrCount++;
			}
			else
			{
				CurrCharacter.PressedCharActionProcess(action, false);
			}

			return IsTutorial == false;
		}

		public Character GetCharacter()
		{
			return CurrCharacter;
		}

		/// <summary>
		/// Writes the level, group and index within the group to the debug label; challenge stages
		/// pass 0 for both group values.
		/// </summary>
		private void OnChangedDebug(int levelIdx, int group, int groupIdx)
		{
			_debugText.text = $"Level: {levelIdx}" +
				$"\nGroup: {group}" +
				$"\nGroupIdx: {groupIdx}";
		}

		#region 튜토리얼 정보

		/// <summary>
		/// Public so other code can set the allowed tutorial action and read the count;
		/// HideInInspector keeps them off the inspector.
		/// </summary>
		[HideInInspector]
		public CharacterAction availableTutoAction;
		[HideInInspector]
		public int tutoCurrCount;

		#endregion
	}
}
