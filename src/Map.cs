/*
 * Holds the track as a Bezier curve that grows ahead of the character and is trimmed from the
 * front. AppendNewPointPattern adds a point whose offset follows a turn through eight headings
 * stored in dirCon1 and dirCon2, and RecalcMap records how much length was added.
 * DeletePointsByRatio removes leading points and reports the length it removed. AddObstacle and
 * AddItem turn a track distance into a position and rotation on the curve, offset to one side of
 * the line. PreInit must run first to set up the point list and BgMath, and InitMap must supply a
 * Character before IsCreateNew or IsOverRatio is used.
 */
#region namespaces

using System;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using JetBrains.Annotations;
using LineBomb.Base;
using LineBomb.Ingame;
using FENLEVIA.Extensions;
using FENLEVIA.Libraries;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

#region enums

public enum NormalPathDirection
{
    Left,
    Right,
    Straight
}

#endregion

public class Map : MPObject
{
    public BGCcMath BgMath { get; private set; }

    public BGCurve BgCurve => _bgCurve;

    /// <summary>
    /// Length added by the last RecalcMap. NewAddStartMapPos is the distance where that new stretch
    /// begins.
    /// </summary>
    public float NewAddDistance { get; private set; }
    public float MapTotalDistance { get; private set; }
    public float TotalDistance { get; private set; }
    public float NewAddStartMapPos => MapTotalDistance - NewAddDistance;
    public float LastPointLeftDistance { get; set; }

    [SerializeField] private BGCurve _bgCurve;
    [SerializeField] private LineRenderer _lineRenderer;

    /// <summary>
    /// Fraction of the curve the character must pass before IsOverRatio returns true.
    /// </summary>
    [SerializeField] private float _newMapGenRatio;

    /// <summary>
    /// First control handles for the eight headings, stepping 45 degrees per index from index 0,
    /// which points down. Each entry in dirCon2 is the negation of the matching entry here, so each
    /// point gets opposite handles.
    /// </summary>
    private Vector2[] dirCon1 =
    {
        new Vector2(0, -3f),
        new Vector2(-3f, -3f),
        new Vector2(-3f, 0f),
        new Vector2(-3f, 3f),
        new Vector2(0, 3f),
        new Vector2(3, 3f),
        new Vector2(3, 0),
        new Vector2(3, -3f),
    };

    private Vector2[] dirCon2 =
    {
        new Vector2(0, 3f),
        new Vector2(3, 3f),
        new Vector2(3, 0f),
        new Vector2(3, -3f),
        new Vector2(0, -3f),
        new Vector2(-3, -3f),
        new Vector2(-3, 0),
        new Vector2(-3, 3f),
    };

    private List<BGCurvePoint> _pointList;
    private Character _character;
    /// <summary>
    /// Heading index from 0 to 7 into dirCon1 and dirCon2, wrapped by SetCurrIdx.
    /// </summary>
    private int _currDirIdx;
    
    public void AppendNewPointPattern(NormalPathDirection direction, bool isSpawn, bool isCalc = true)
    {
        if (!isSpawn)
        {
            return;
        }

        var lastPos = _pointList.GetLast().PositionWorld;

        //현재 방향값 설정
        var prevDirIdx = _currDirIdx;
        SetCurrIdx(direction);

        //시작점의 제어점을 방향에 맞춰 설정
        var con1 = dirCon1[_currDirIdx];
        var con2 = dirCon2[_currDirIdx];

        // The offset depends on both the new and the previous heading. For example, a Right turn
        // from index 0 to 1 gives (3,3) minus (0,-3), which is (3,6). Straight gives twice the
        // dirCon2 entry, such as (0,6) at index 0.
        var gap = new Vector3(dirCon2[_currDirIdx].x - dirCon1[prevDirIdx].x,
            dirCon2[_currDirIdx].y - dirCon1[prevDirIdx].y);

        switch (direction)
        {
            case NormalPathDirection.Left:
            case NormalPathDirection.Right:
                // Turns stretch the larger component by 1.3 to 1.8. In the example (3,6), y
                // becomes 7.8 to 10.8.
                var isHorizontalGap = Mathf.Abs(gap.x) > Mathf.Abs(gap.y);
                var stretch = Random.Range(1.3f, 1.8f);
                if (isHorizontalGap)
                {
                    gap.x *= stretch;
                }
                else
                {
                    gap.y *= stretch;
                }
                break;
            case NormalPathDirection.Straight:
                break;
        }

        var pos = lastPos + gap;

        //새로 추가된 맵의 위치 저장
        var recentPoint = CreateNewPoint(BGCurvePoint.ControlTypeEnum.BezierSymmetrical, pos, con1, con2, _pointList.GetLast().PositionWorld, false);

        _pointList.Add(recentPoint);
        _bgCurve.AddPoint(recentPoint);

        // With isCalc false the length is not updated, and a later RecalcMap reports everything
        // added since the previous recalculation as NewAddDistance.
        if (isCalc)
        {
            RecalcMap();
        }
    }

    /// <summary>
    /// Left steps the index down and Right steps it up, both wrapping between 0 and 7. Straight
    /// keeps the index, and any other value throws.
    /// </summary>
    private void SetCurrIdx(NormalPathDirection direction)
    {
        switch (direction)
        {
            case NormalPathDirection.Left:
                _currDirIdx--;
                if (_currDirIdx < 0)
                {
                    _currDirIdx = dirCon1.Length - 1;
                }
                break;
            case NormalPathDirection.Right:
                _currDirIdx++;
                if (_currDirIdx > dirCon1.Length - 1)
                {
                    _currDirIdx = 0;
                }
                break;
            case NormalPathDirection.Straight:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
        }
    }

    public void RecalcMap()
    {
        //맵이 새로 추가되거나 제작 될 때마다 호출
        BgMath.Recalculate(false);
        // The difference must be taken before MapTotalDistance is overwritten. For example, 120
        // recorded and 135 now gives NewAddDistance 15.
        NewAddDistance = BgMath.GetDistance() - MapTotalDistance;
        MapTotalDistance = BgMath.GetDistance();
    }

    /// <summary>
    /// Copies the curve's existing points into _pointList so that appends and deletions can address
    /// them, then records the starting length with NewAddDistance at 0.
    /// </summary>
    public override void PreInit()
    {
        NewAddDistance = 0;
        MapTotalDistance = 0;
        _pointList = new List<BGCurvePoint>();

        BgMath = GetComponent<BGCcMath>();
        foreach (var point in _bgCurve.Points)
        {
            _pointList.Add((BGCurvePoint)point);
        }

        BgMath.Recalculate(false);
        MapTotalDistance = BgMath.GetDistance();
    }

    public void InitMap(Character character)
    {
        _character = character;
        _character.LineWidth = _lineRenderer.startWidth;
        // The heading starts at index 0 whatever shape the existing points have.
        _currDirIdx = 0;
        base.Init();
    }

    /// <summary>
    /// Places the obstacle at spawnDistance on the curve. It rotates the obstacle by an angle
    /// derived from the tangent, pushes it out along its up axis by its random Y offset plus half
    /// the line width (zero width for HoleSpike), and mirrors it for one-sided inverse obstacles.
    /// </summary>
    public void AddObstacle(ObstacleBase obstacle, float spawnDistance, ObstacleSpawnInfo spawnInfo, ObstacleType obstacleType, float totalWidth)
    {
        var objTransform = obstacle.transform;

        var lineWidth = _lineRenderer.startWidth / 2;

        if (obstacleType == ObstacleType.HoleSpike)
        {
            lineWidth = 0;
        }

        objTransform.SetParent(transform);

        var currPos = BgMath.CalcPositionByDistance(spawnDistance, false);

        BgMath.CalcPositionAndTangentByDistance(spawnDistance, out var direction, false);


        // 장애물들이 올라갈 방향 계산
        var angle = GameUtil.ContAngle(Vector3.up, direction);
        var rotVec = new Vector3(0, 0, direction.x >= 0 ? 90 - angle : 90 + angle);
        objTransform.rotation = Quaternion.Euler(rotVec);
        // One-sided inverse obstacles go to the negative up side, while all others, including
        // both-sided ones, go to the positive side.
        var offset = objTransform.up * (spawnInfo.isInverse && !spawnInfo.isBoth ? -1 : 1);

        currPos += offset * (obstacle.GetRandomOffsetY() + lineWidth);

        objTransform.position = currPos;

        if (spawnInfo.isInverse && !spawnInfo.isBoth)
        {
            objTransform.localScale = new Vector3(objTransform.localScale.x, objTransform.localScale.y * -1, objTransform.localScale.z);
        }

        if (obstacle is IMovingObstacle movableObstacle)
        {
            // The endpoints of a moving obstacle lie totalWidth/5 before and after it, each
            // shifted out in the same direction. For example, totalWidth 10 at distance 50 gives
            // 48 and 52.
            var minPoint = GetMapPositionByDistance(spawnDistance - totalWidth / 5) + offset * (obstacle.GetRandomOffsetY() + lineWidth);
            var maxPoint = GetMapPositionByDistance(spawnDistance + totalWidth / 5) + offset * (obstacle.GetRandomOffsetY() + lineWidth);

            movableObstacle.OnStartMoving(minPoint, maxPoint);
        }

        obstacle.OnTransformed(_lineRenderer.startWidth);
    }

    /// <summary>
    /// Places the item like AddObstacle but with no random offset. It sits half the line width plus
    /// 1 from the line, or plus 3 for jump points, on the side chosen by isInverse.
    /// </summary>
    public void AddItem(ItemBase item, float spawnDistance, bool isInverse, bool isJump = false)
    {
        var itemTransform = item.transform;
        var lineWidth = _lineRenderer.startWidth / 2;

        itemTransform.SetParent(transform);

        var currPos = BgMath.CalcPositionByDistance(spawnDistance, false);

        BgMath.CalcPositionAndTangentByDistance(spawnDistance, out var direction, false);


        // 아이템들이 올라갈 방향 계산
        var angle = GameUtil.ContAngle(Vector3.up, direction);
        var rotVec = new Vector3(0, 0, direction.x >= 0 ? 90 - angle : 90 + angle);
        itemTransform.rotation = Quaternion.Euler(rotVec);
        var offset = itemTransform.up * (isInverse ? -1 : 1);

        currPos += offset * (lineWidth + (isJump ? 3 : 1));

        itemTransform.position = currPos;

        itemTransform.localScale = new Vector3(itemTransform.localScale.x, itemTransform.localScale.y * (isInverse ? -1 : 1), itemTransform.localScale.z);
    }

    
    /// <summary>
    /// Counts leading points whose ratio is at most deleteRatio, stopping at the first point beyond
    /// it. It deletes that many from the front but always keeps one point, and moves a lone
    /// remaining point to the origin. It returns the removed length, so the old length is read
    /// before Recalculate.
    /// </summary>
    public float DeletePointsByRatio(float deleteRatio)
    {
        var points = _bgCurve.Points;

        var deletePointCount = 0;
        foreach (BGCurvePointI p in points)
        {
            if (GetRatioByClosetPosition(p.PositionWorld) > deleteRatio)
            {
                break;
            }

            deletePointCount++;
        }

        for (int i = 0; i < deletePointCount; i++)
        {
            if (_pointList.Count == 1)
            {
                break;
            }

            _bgCurve.Delete(_pointList[0]);
            _pointList.RemoveAt(0);
        }

        if (_pointList.Count == 1)
        {
            _pointList[0].PositionWorld = Vector2.zero;
        }

        var exTotalDis = BgMath.GetDistance();

        BgMath.Recalculate(false);
        MapTotalDistance = BgMath.GetDistance();

        return exTotalDis - MapTotalDistance;
    }

    public bool IsCreateNew()
    {
        // Requires InitMap. Returns true only while the character is Running past _newMapGenRatio
        // of the curve.
        return IsOverRatio() && _character.CharacterState == CharacterState.Running;
    }

    public bool IsOverRatio()
    {
        return GetRatioByDistance(_character.CharacterDistance) > _newMapGenRatio;
    }

    /// <summary>
    /// 새 커브포인트를 생성하여 반환합니다.
    /// </summary>
    /// <param name="controlType">제어 방식</param>
    /// <param name="con1">좌측 제어점 위치</param>
    /// <param name="con2">우측 제어점 위치</param>
    private BGCurvePoint CreateNewPoint(BGCurvePoint.ControlTypeEnum controlType, Vector3 pos, Vector2 con1, Vector2 con2,
        Vector3 lastPoint, bool isLocal = true)
    {
        // With isLocal false, pos is used as given; otherwise lastPoint is added to it.
        // AppendNewPointPattern passes false with an absolute pos.
        return
            !isLocal ?
                new BGCurvePoint(_bgCurve, pos, controlType, con1, con2,
                    false) : //글로벌 위치 지정 생성자 (_bgCurve, vec3 iniPos, ControlTypeEnum cType, vec3 iniControl1, vec3 iniControl2, bool isInLocalSpace) 
                new BGCurvePoint(_bgCurve, lastPoint + pos, controlType, con1, con2,
                    false); //로컬 위치 지정 생성자 (_bgCurve, vec3 iniPos, ControlTypeEnum cType, vec3 iniControl1, vec3 iniControl2, bool isInLocalSpace)
    }

    public Vector3 GetGravityDirection(float distance, bool isGravityRight)
    {
        BgMath.CalcPositionAndTangentByDistance(distance, out var direction, false);

        // Rotates the tangent by 90 degrees about Z, to the right for isGravityRight and to the
        // left otherwise. For example, a tangent of (1,0) yields (0,-1) or (0,1).
        return Quaternion.AngleAxis(isGravityRight ? -90 : 90, Vector3.forward) * direction;
    }
    
    public Vector3 GetMapPositionByDistance(float distance)
    {
        return BgMath.CalcPositionByDistance(distance, false);
    }

    public float GetRatioByClosetPosition(Vector3 transformPos)
    {
        BgMath.CalcPositionByClosestPoint(transformPos, out var currDistance, out _, false, false);
        // The ratio runs from 0 at the start to 1 at the end of the current curve length.
        return currDistance / BgMath.GetDistance();
    }

    public float GetDistanceByClosetPosition(Vector3 transformPos)
    {
        BgMath.CalcPositionByClosestPoint(transformPos, out var currDistance, out _, false, false);
        return currDistance;
    }

    /// <summary>
    /// Returns the world positions of points whose distance along the curve lies strictly within
    /// range of centerPosDistance, or an empty array if none do. Each point costs one closest-point
    /// search.
    /// </summary>
    [NotNull]
    public Vector2[] GetPointWorldPosList(float centerPosDistance, float range)
    {
        var list = new List<Vector2>();

        foreach (var point in _pointList)
        {
            BgMath.CalcPositionByClosestPoint(point.PositionWorld, out var distance, false, false);
            if (centerPosDistance - range < distance && centerPosDistance + range > distance)
            {
                list.Add(point.PositionWorld);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// For example, a distance of 30 on a curve of length 120 gives 0.25.
    /// </summary>
    public float GetRatioByDistance(float distance) => distance / BgMath.GetDistance();

    public void SetEnableLine(bool enable)
    {
        _lineRenderer.enabled = enable;
    }
}
