/*
 * Moves a ball along a curved line by a distance value. Each frame, LateUpdate adds speed to that
 * distance, and the CharacterDistance setter calls ApplyCharacterDistance while Running.
 * ApplyCharacterDistance places and rotates the ball on one side of the line, counts steps toward
 * score and gems, ends stage games, fires a pending level-change callback and updates camera
 * tracking. PressedCharActionProcess starts a jump coroutine or flips sides, and it holds input
 * that arrives late in a jump until landing. Fever mode runs a timed coroutine that changes speed
 * and visuals, and it destroys obstacles instead of dying. InitCharacter must run first, because
 * it loads the settings and camera tracker that later calls read.
 */
using System.Collections;
using DG.Tweening;
using LineBomb.Base;
using LineBomb.Ingame;
using LineBomb.Sound;
using FENLEVIA.Data;
using FENLEVIA.Effect;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class Character : MPObject
{
    /// <summary>
    /// Distance units added per second in LateUpdate, which also scales the body spin. Difficulty,
    /// fever mode and the fever phases each overwrite it.
    /// </summary>
    [SerializeField] private float _constantSpeed;
    [SerializeField] private float _jumpPower; // 제자리에서 생성되는 점프 수치 높이
    [SerializeField] private float _jumpDistance; // 거리
    /// <summary>
    /// Compared with the fraction of the jump covered so far. For example, with 0.7 and a jump
    /// distance of 4, input is held once the ball is 2.8 units into the jump.
    /// </summary>
    [SerializeField] private float _inputThreshold; // 점프 중 인풋 가능 구간 임계치
    [SerializeField] private CircleCollider2D _charCollider;
    [SerializeField] private SpriteRenderer _bodyRenderer;
    [SerializeField] private ParticleSystem _feverParticleSystem;
    [SerializeField] private SpriteRenderer _glowSpriteRenderer;
    [SerializeField] private GameObject _highGlowEffect;
    [SerializeField] private TrailRenderer _feverTrailRenderer, _shadowTrailRenderer;
    [SerializeField] private ParticleSystem _normalParticleSystem;

    /// <summary>
    /// Writing this field directly skips the setter's repositioning. The jump tween relies on that
    /// and calls ApplyCharacterDistance itself.
    /// </summary>
    public float _characterDistance;
    /// <summary>
    /// Stays true until the first ResetValues, and LateUpdate does not advance distance while it is
    /// true.
    /// </summary>
    private bool _isFirst = true;
    private bool _isFeverMode;
    private bool _isVisible;
    private Coroutine _feverRoutine;
    /// <summary>
    /// The difficulty speed, kept so it can be restored when fever mode is turned off.
    /// </summary>
    private float _currDifficultySpeed;
    /// <summary>
    /// Steps counted in ApplyCharacterDistance while playing. Every fourth step adds score, and the
    /// count also decides when a pending level change fires.
    /// </summary>
    private int _totalMovementCharDistance;
    /// <summary>
    /// When true, the ball sits on the transform.up side of the line; when false, on the opposite
    /// side.
    /// </summary>
    private bool _isGravityRight; // 중력 방향

    private Coroutine _jumpingRoutine;

    /* 점프 */
    private bool _canCollectInputDuringJumping;
    /// <summary>
    /// Input held during the late part of a jump and replayed when the jump lands; a newer input
    /// replaces an older one.
    /// </summary>
    private CharacterAction _lastInputDuringJumping;

    /// <summary>
    /// Increased on every fourth counted step outside the tutorial, and reset to 0 by ResetValues.
    /// </summary>
    private int _realIngameMetor;

    /* Level Up */
    private float _willChangeLevelTotalDistance;
    /// <summary>
    /// Blend factor for moving toward the line position. A side switch sets it to 0.3, and it then
    /// grows by deltaTime, so the ball reaches its new side after about 0.7 seconds.
    /// </summary>
    private float _switchingLerp = 1f;
    private bool _willChangeLevel;
    private System.Action _changedAction;
    private GameSetting _gameSetting;

    private bool _isPlayingGame; // 게임 진행중
    private CameraTracking _camTracking;
    /// <summary>
    /// While true, KillCharacter returns at once. It is set when a stage score reaches its maximum.
    /// </summary>
    private bool _isUndyingMode;

    private Coroutine _updateDistanceRoutine;
    /// <summary>
    /// The tween that drives _characterDistance during a jump. It is killed when the ball lands or
    /// dies.
    /// </summary>
    private Tweener _jumpTween;

    public float CharacterDistance
    {
        get { return _characterDistance; }
        // Repositions only while Running. During a jump, the jump tween and path tween handle
        // placement.
        set
        {
            _characterDistance = value;

            if (CharacterState == CharacterState.Running)
            {
                ApplyCharacterDistance(value);
            }
        }
    }

    public float BallSpeed
    {
        get { return _constantSpeed; }
        set { _constantSpeed = value; }
    }

    public bool IsFeverMode
    {
        get => _isFeverMode;
        set
        {
            // Fever uses the configured fever speed. Turning it off restores the last difficulty
            // speed.
            _constantSpeed = value ? _gameSetting.feverSpeed : _currDifficultySpeed;

            _isFeverMode = value;

            if (value)
            {
                // Turning fever on while it is already running resets the visuals and restarts the
                // routine, so its timings start over.
                if (_feverRoutine != null)
                {
                    ResetFeverValues();
                    StopCoroutine(_feverRoutine);
                }

                _feverRoutine = StartCoroutine(FeverRoutine());
            }
            else
            {
                ResetFeverValues();

                if (_feverRoutine == null) return;

                StopCoroutine(_feverRoutine);
                _feverRoutine = null;
            }
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            // Shows or hides the body and the normal particles, and clears the shadow trail. When
            // shown, the trail time stays 0 until DelayTrailTime runs 0.2 seconds later, so the
            // trail records no points in that window.
            Debug.Log("ISVISIBLE: " + value);
            _isVisible = value;
            _bodyRenderer.enabled = _isVisible;

            if (value)
            {
                _shadowTrailRenderer.Clear();
                _shadowTrailRenderer.time = 0;
                _normalParticleSystem.Play();
                // Invoke finds DelayTrailTime by its name string, so renaming that method breaks
                // this delay.
                Invoke("DelayTrailTime", .2f);
            }
            else
            {
                _shadowTrailRenderer.Clear();
                _shadowTrailRenderer.time = 0;
                _normalParticleSystem.Stop();
            }
        }
    }

    private void DelayTrailTime()
    {
        _shadowTrailRenderer.time = 0.3f;
    }

    public CharacterState CharacterState { get; set; }
    public float LastDistance { get; set; }
    public float LineWidth { get; set; }
    public Quaternion CharRot { get; private set; }

    public void InitCharacter(CameraTracking camTracking)
    {
        // Needs a CameraTracking instance, because ApplyCharacterDistance calls SetTracking on it
        // every non-landing update.
        CharacterState = CharacterState.Running;

        _isGravityRight = true;
        _gameSetting = SdbInstance<GameSetting>.Get();
        _camTracking = camTracking;
        _isUndyingMode = false;
        Init();
    }

    private void StartMove()
    {
        IsVisible = true;
        CharacterState = CharacterState.Running;
    }

    public void OnStartedGame()
    {
        _isPlayingGame = true;
    }

    /// <summary>
    /// Resets for the title screen with _isPlayingGame false, so movement adds no score.
    /// </summary>
    public void OnShowWillTitle()
    {
        ResetValues();
        _isPlayingGame = false;
    }

    public void OnResetCharacter()
    {
        ResetValues();
        _isPlayingGame = true;
    }

    private void ResetValues()
    {
        // Clearing _isFirst lets LateUpdate start advancing the distance.
        _isFirst = false;
        _lastInputDuringJumping = CharacterAction.None;
        _canCollectInputDuringJumping = false;

        // The distance goes back to 10 only when the global flag asks for it, and the flag is
        // cleared either way. If the state is still Dead here, the setter skips repositioning
        // until LateUpdate runs after StartMove.
        if (GlobalValue.isCharDistanceReset)
            CharacterDistance = 10f;

        GlobalValue.isCharDistanceReset = false;

        LastDistance = 0;
        _realIngameMetor = 0;
        _totalMovementCharDistance = 0;
        _willChangeLevel = false;
        _changedAction = null;
        _willChangeLevelTotalDistance = 0f;
        _isUndyingMode = false;
        StartMove();
    }

    public void SetCharacterSkin(CharacterSkinInfo characterSkinInfo)
    {
        // particleColors must hold at least four entries. With RandomColor mode over a Fixed
        // gradient, each fever particle takes one of those four colors. The fever trail fades from
        // alpha 0.9 to 0.
        _bodyRenderer.sprite = characterSkinInfo.ballSprite;
        _glowSpriteRenderer.sprite = characterSkinInfo.glowSprite;
        var main = _feverParticleSystem.main;
        main.startColor = new ParticleSystem.MinMaxGradient
        {
            color = characterSkinInfo.particleColors[0],
            gradient = new Gradient
            {
                alphaKeys = new GradientAlphaKey[2]
                {
                    new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f)
                },
                colorKeys = new GradientColorKey[4]
                {
                    new GradientColorKey(characterSkinInfo.particleColors[0], 0.25f),
                    new GradientColorKey(characterSkinInfo.particleColors[1], 0.5f),
                    new GradientColorKey(characterSkinInfo.particleColors[2], 0.75f),
                    new GradientColorKey(characterSkinInfo.particleColors[3], 1f),
                },
                mode = GradientMode.Fixed
            },
            mode = ParticleSystemGradientMode.RandomColor
        };
        _feverTrailRenderer.colorGradient = new Gradient
        {
            alphaKeys = new GradientAlphaKey[2]
            {
                new GradientAlphaKey(0.9f, 0.0f), new GradientAlphaKey(0f, 1.0f)
            },
            colorKeys = new GradientColorKey[2]
            {
                new GradientColorKey(characterSkinInfo.feverTrailColor, 0.0f),
                new GradientColorKey(characterSkinInfo.feverTrailColor, 1.0f)
            }
        };
    }

    private void Update()
    {
        if (!_isVisible) return;

        // The A key flips sides through InverseCharacter, which ignores the key while the ball is
        // Dead or Jumping.
        if (Input.GetKeyDown(KeyCode.A))
        {
            InverseCharacter();
        }
    }

    private void LateUpdate()
    {
        if (!_isVisible) return;

        // The spin direction follows the gravity side, at speed × 50 degrees per second. For
        // example, a speed of 6 gives 300 degrees per second.
        _bodyRenderer.transform.Rotate(Vector3.forward * (_isGravityRight ? -1f : 1f) * _constantSpeed * 50f * Time.deltaTime);

        // A dead ball keeps spinning until it is hidden, but its distance stops.
        if (CharacterState == CharacterState.Dead) return;

        if (_isFirst) return;

        CharacterDistance += _constantSpeed * Time.deltaTime;

        // The hole check only runs while Running, so jumps pass over holes. Landings are checked
        // in JumpProcess instead, and fever mode ignores holes.
        if (CharacterState == CharacterState.Running && ObstacleManager.Instance.IsOnHole(CharacterDistance))
        {
            if (IsFeverMode) return;
            KillCharacter(DeathType.Falling);
        }
    }

    /// <summary>
    /// Runs in three phases. First, 1 second at speed 10 with the body and glow shown. Next, 4.5
    /// seconds at fever speed with the body hidden and the high glow active. Last, speed 10 while
    /// the glow scales to 0.5 and back over 1 second. Then it tells IngameController to end fever
    /// with obstacles blown.
    /// </summary>
    private IEnumerator FeverRoutine()
    {
        if (!IsFeverMode) yield break;

        _constantSpeed = 10f;
        _bodyRenderer.enabled = true;
        _glowSpriteRenderer.enabled = true;
        _highGlowEffect.SetActive(false);
        _feverTrailRenderer.enabled = true;
        _feverParticleSystem.Play();

        yield return new WaitForSeconds(1f);
        _constantSpeed = _gameSetting.feverSpeed;
        _glowSpriteRenderer.enabled = false;
        _bodyRenderer.enabled = false;
        _highGlowEffect.SetActive(true);

        yield return new WaitForSeconds(4.5f);
        _constantSpeed = 10f;
        _bodyRenderer.enabled = true;
        _glowSpriteRenderer.enabled = true;
        _highGlowEffect.SetActive(false);

        var glowSpriteTrs = _glowSpriteRenderer.transform;
        yield return glowSpriteTrs.DOScale(0.5f, 0.5f)
            .SetLoops(2, LoopType.Yoyo)
            .SetEase(Ease.Linear).WaitForCompletion();

        IngameController.Instance.OnEndFeverMode(blowObstacles: true);
    }

    private void ResetFeverValues()
    {
        _bodyRenderer.enabled = true;
        _glowSpriteRenderer.enabled = false;
        _highGlowEffect.SetActive(false);
        _feverTrailRenderer.enabled = false;
        // Kills the glow pulse tween, so a cancelled fever leaves no scale animation running.
        _glowSpriteRenderer.transform.DOKill();
        _feverParticleSystem.Stop();
    }

    private void ApplyCharacterDistance(float distance, bool endJump = false)
    {
        // The position is the line point at this distance, pushed toward the gravity side by half
        // the line width plus half the body sprite height. That height is scaled by the body's x
        // scale.
        var bgMath = MapGenerator.Instance.Map.BgMath;
        Vector3 tangent;
        var charPos = bgMath.CalcPositionAndTangentByDistance(distance, out tangent);
        var rotAngle = GameUtil.ContAngle(Vector3.up, tangent);
        // The sign of tangent.x chooses between 90 minus and 90 plus the angle, which gives the z
        // rotation that lines the object up with the tangent.
        var rotVector3 = new Vector3(0f, 0f, tangent.x >= 0 ? 90 - rotAngle : 90 + rotAngle);
        transform.rotation = Quaternion.Euler(rotVector3);
        CharRot = Quaternion.Euler(rotVector3);
        var upVec = transform.up * (!_isGravityRight ? -1f : 1f);
        charPos += upVec * (LineWidth / 2f + (_bodyRenderer.sprite.bounds.size.y * _bodyRenderer.transform.localScale.x / 2f));

        // At distance 0 the ball snaps into place with local rotation cleared, without blending.
        if (distance == 0)
        {
            transform.position = charPos;
            transform.localRotation = Quaternion.identity;
        }

        if (_isPlayingGame)
        {
            // Counts at most one step per call, once distance passes LastDistance by more than 1.
            // For example, LastDistance 10 and distance 11.2 count a step and move LastDistance to
            // 11.2.
            if (distance - LastDistance > 1f)
            {
                LastDistance = distance;
                _totalMovementCharDistance++;

                if (_totalMovementCharDistance % 4 == 0 && !IngameController.Instance.IsTutorial)
                {
                    _realIngameMetor++;

                    if (GlobalValue.gameType == GameType.Normal)
                        IngameController.Instance.Score += 1;

                    IngameController.Instance.MeterForGem++;
                }
            }

            // In stage mode, count ends as the last index whose spawn position is behind the ball.
            // For example, a list of [5, 8, 12] at distance 9 gives count 1 and meter 5, removes 5
            // and 8, and adds 2 to score.
            if (GlobalValue.gameType == GameType.Stage && IngameController.Instance.Score <= GlobalValue.currChallengeMaxObstacleCount)
            {
                var posList = GlobalValue.spawnPosList;

                var count = -1;

                for (var i = 0; i < posList.Count; i++)
                {
                    if (distance > posList[i])
                    {
                        count = i;
                    }
                }

                var meter = distance;

                if (count != -1)
                {
                    meter = posList[0];
                    posList.RemoveRange(0, count + 1);
                }

                // The outer check allows score up to the maximum, so the else branch only runs
                // when score equals the maximum and every spawn position has been passed.
                if (IngameController.Instance.Score < GlobalValue.currChallengeMaxObstacleCount)
                {
                    IngameController.Instance.Score += (count + 1);

                    if(IngameController.Instance.Score >= GlobalValue.currChallengeMaxObstacleCount)
                    {
                        _isUndyingMode = true;
                    }
                } else if (posList.Count == 0)
                {
                    // Clearing _isPlayingGame stops further scoring and prevents OnGameEnded from
                    // being called again.
                    _isPlayingGame = false;
                    GlobalValue.isClearStage = true;
                    var posititon = MapGenerator.Instance.Map.GetMapPositionByDistance(meter);
                    IngameController.Instance.OnGameEnded(posititon);
                }
            }
        }

        // The pending callback runs once, after the step count passes its target, and is then
        // cleared.
        if (_willChangeLevel && _totalMovementCharDistance > _willChangeLevelTotalDistance)
        {
            _willChangeLevel = false;

            if (_changedAction != null)
            {
                _changedAction();
                _changedAction = null;
            }
        }

        // On landing the ball snaps to the line. Otherwise the camera follows, and the position
        // blends toward the line only while Running, because during a jump the path tween owns the
        // position.
        if (endJump)
        {
            transform.position = charPos;
        }
        else
        {
            _camTracking.SetTracking(_characterDistance);

            if (CharacterState == CharacterState.Running)
            {
                transform.position = Vector3.Lerp(transform.position, charPos, _switchingLerp);
                _switchingLerp += Time.deltaTime;
                _switchingLerp = Mathf.Clamp(_switchingLerp, 0f, 1f); // 1의 속도로 변경되는 시간 1초
            }
        }
    }

    private void InverseCharacter()
    {
        // Switching sides is refused while Dead or Jumping, so a switch at landing needs the state
        // set to Running first.
        if (CharacterState == CharacterState.Dead || CharacterState == CharacterState.Jumping) return;

        SoundManager.Instance.PlayEffect(EffectSound.SwitchBall);
        _isGravityRight = !_isGravityRight;
        _switchingLerp = 0.3f;
        CharacterState = CharacterState.Running;
    }

    /// <summary>
    /// 점프가 실행 되어야함
    /// </summary>
    private void JumpCharacter()
    {
        if (CharacterState == CharacterState.Dead) return;

        // The state is set before the routine check, so a jump request during a jump only changes
        // the state and starts nothing.
        CharacterState = CharacterState.Jumping;

        if (_jumpingRoutine != null) return;

        SoundManager.Instance.PlayEffect(EffectSound.BallJump_AND);
        _jumpingRoutine = StartCoroutine(JumpProcess());
    }

    private IEnumerator JumpProcess()
    {
        _switchingLerp = 1f;
        var endDistance = (_characterDistance + _jumpDistance);
        var halfDistance = (_characterDistance + _jumpDistance * 0.5f);
        // The distance tween and the path tween share this duration. For example, a jump distance
        // of 4 at speed 8 gives 4 / 8 × 0.85 = 0.425 seconds.
        var jumpingTime = _jumpDistance / _constantSpeed * 0.85f;
        var bgMath = MapGenerator.Instance.Map.BgMath;
        Vector3 halfTangent;
        var halfPos = bgMath.CalcPositionAndTangentByDistance(halfDistance, out halfTangent); // t : tangent
        var halfPosDir = MapGenerator.Instance.Map.GetGravityDirection(halfDistance, !_isGravityRight);
        // The path's midpoint is the line point halfway along, lifted by _jumpPower away from the
        // line on the gravity side.
        halfPos += _jumpPower * halfPosDir;

        /* 시작 시 장애물 회전 적용 */
        Vector3 rotVector3;
        var endPos = bgMath.CalcPositionAndTangentByDistance(endDistance, out rotVector3);
        var obstacleSlope = GameUtil.ContAngle(Vector3.up, rotVector3);
        var rotVector = new Vector3(0f, 0f, rotVector3.x >= 0f ? 90 - obstacleSlope : 90 + obstacleSlope);
        // The rotation is set only to get the landing side's up vector for the end point. It is
        // then cleared before the path starts.
        transform.rotation = Quaternion.Euler(rotVector);
        var obstacleUpVec = transform.up * (!_isGravityRight ? -1f : 1f);
        endPos += obstacleUpVec * 0.95f;
        transform.localRotation = Quaternion.identity;
        var pathVec3 = new Vector3[] { halfPos, endPos };

        if (_updateDistanceRoutine != null)
        {
            StopCoroutine(_updateDistanceRoutine);
            _updateDistanceRoutine = null;
        }

        _canCollectInputDuringJumping = false;
        var diffDistance = endDistance - _characterDistance;
        var startDistance = _characterDistance;
        // Advances the distance linearly. Each update opens the input buffer once the jump passes
        // _inputThreshold, and runs ApplyCharacterDistance for rotation, scoring and camera, while
        // DOPath moves the transform.
        _jumpTween = DOTween.To(() => { return _characterDistance; },
            value => { _characterDistance = value; },
            endDistance, jumpingTime).SetEase(Ease.Linear).OnUpdate(() =>
            {
                var ratio = (_characterDistance - startDistance) / diffDistance;

                if (ratio >= _inputThreshold && _canCollectInputDuringJumping == false)
                {
                    _canCollectInputDuringJumping = true;
                }


                ApplyCharacterDistance(_characterDistance);
            });
        yield return transform.DOPath(pathVec3, jumpingTime, PathType.CatmullRom, PathMode.Sidescroller2D, 10).SetEase(Ease.Linear)
            .WaitForCompletion();

        // After the path finishes, the distance tween is killed and the exact end distance is
        // applied with a snap.
        _jumpTween.Kill();
        _canCollectInputDuringJumping = false;
        _characterDistance = endDistance;

        ApplyCharacterDistance(endDistance, true); // 점프 중 변경된 무게 중심을 적용하도록 업데이트

        // A landing on a hole kills the ball unless fever mode is on.
        if (ObstacleManager.Instance.IsOnHole(endDistance) && IsFeverMode == false)
        {
            KillCharacter(DeathType.Falling);
        }

        // Cleared before the buffered input replays, so a buffered Jump can start a new jump
        // routine.
        _jumpingRoutine = null;

        if (MapGenerator.Instance.Map.IsOverRatio() && CharacterState != CharacterState.Dead)
        {
            MapGenerator.Instance.AddPointAndObstacles(true);
        }

        // _canCollectInputDuringJumping is already false here, so the buffered action runs. A None
        // action returns the state to Running.
        PressedCharActionProcess(_lastInputDuringJumping, true);
    }

    private void KillCharacter(DeathType deathType)
    {
        // In undying mode nothing happens, not even stopping a jump.
        if (_isUndyingMode) return;
        
        if (_jumpingRoutine != null)
        {
            StopCoroutine(_jumpingRoutine);
            _jumpingRoutine = null;
            _jumpTween.Kill();
        }

        SoundManager.Instance.PlayEffect(EffectSound.BallDestroy);
        CharacterState = CharacterState.Dead;

        switch (deathType)
        {
            case DeathType.Falling:
                Vector3 rotVector3;
                MapGenerator.Instance.Map.BgMath.CalcPositionAndTangentByDistance(CharacterDistance, out rotVector3);
                var rotAngle = GameUtil.ContAngle(Vector3.up, rotVector3);
                var rotVector = new Vector3(0f, 0f, rotVector3.x >= 0f ? 90 - rotAngle : 90 + rotAngle);
                transform.rotation = Quaternion.Euler(rotVector);
                // Points opposite to the side the ball rides on. The ball moves 6 units that way
                // over 0.4 seconds, then explodes and is hidden.
                var fallDir = transform.up * (!_isGravityRight ? 1f : -1f);
                transform.DOMove(fallDir * 6f, 0.4f).SetRelative().SetEase(Ease.Linear).OnComplete(() =>
                {
                    EffectManager.Instance.FireParticle(EffectType.CharacterExplodeParticle, transform.position);
                    IsVisible = false;
                });
                break;

            case DeathType.Explode:
                EffectManager.Instance.FireParticle(EffectType.CharacterExplodeParticle, transform.position);
                IsVisible = false;
                break;
        }

        _isPlayingGame = false;
        IngameController.Instance.OnCharacterDead();
    }

    public void ReviveCharacter()
    {
        // Kills tweens on the transform, such as the falling move, before placing the ball back at
        // its current distance.
        transform.DOKill();
        IsVisible = true;
        _isPlayingGame = true;
        _canCollectInputDuringJumping = false;
        CharacterState = CharacterState.Running;
        ApplyCharacterDistance(CharacterDistance);
    }

    public void PressedCharActionProcess(CharacterAction characterAction, bool isEndJump = false)
    {
        if (CharacterState == CharacterState.Dead) return;
        
        // Late in a jump, input is only stored, and the newest input replaces the older one.
        if (_canCollectInputDuringJumping)
        {
            _lastInputDuringJumping = characterAction;
            return;
        }
        
        _lastInputDuringJumping = CharacterAction.None;

        switch (characterAction)
        {
            case CharacterAction.Jump:
                CharacterState = CharacterState.Jumping;
                JumpCharacter();
                break;

            case CharacterAction.Switch:
                // At landing the state is still Jumping, so it is set to Running first or
                // InverseCharacter would refuse the switch.
                if (isEndJump)
                {
                    CharacterState = CharacterState.Running;
                }

                InverseCharacter();
                break;
            
            case CharacterAction.None:
                CharacterState = CharacterState.Running;

                break;
        }
    }

    private void OnDisable()
    {
        IsVisible = false;
    }

    private void OnEnable()
    {
        // While the gem store flag is set, enabling the object leaves the ball hidden.
        if (GlobalValue.isGoGemStoreDuringGame) return;
        IsVisible = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (CharacterState == CharacterState.Dead) return;

        var isObstacle = other.CompareTag("Obstacle");
        var isHole = other.CompareTag("Hole");

        if (!(isObstacle || isHole)) return;

        // 어찌되었든 피버 상태면 습득
        if (IsFeverMode)
        {
            // In fever mode, the ObstacleBase is expected two parents above the touched collider.
            other.transform.parent.parent.GetComponent<ObstacleBase>().BlowUpObstacle(true, true, true);
            return;
        }

        // Hole triggers never kill here. Falling comes only from the IsOnHole checks.
        if (!isHole)
        {
            KillCharacter(DeathType.Explode);
        }
    }

    public void SetValuesByCurrDifficulty(float ballSpeed)
    {
        // During fever only the stored speed changes, and it takes effect when fever ends.
        if (!IsFeverMode)
            _constantSpeed = ballSpeed;

        _currDifficultySpeed = ballSpeed;
    }

    public void SetWillChangedDifficulty(float willChangedDistancePos, System.Action changedAction)
    {
        // A second request is ignored while one is pending.
        if (_willChangeLevel)
        {
            Debug.Log("_willChangeLevel: " + _willChangeLevel);
            return;
        }

        // Targets the current step count plus the whole units still to travel. For example, 40
        // steps at distance 100 with a target position of 130.5 gives 40 + 30 = 70.
        _willChangeLevelTotalDistance = _totalMovementCharDistance + (int)(willChangedDistancePos - CharacterDistance);
        _willChangeLevel = true;
        _changedAction = changedAction;
    }
}
