// Stand-in for BansheeGz BGCurve (curve component, its points and their Bezier controls).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
    public interface BGCurvePointI
    {
        Vector3 PositionWorld { get; set; }
        Vector3 ControlFirstWorld { get; }
        Vector3 ControlSecondWorld { get; }
    }

    public class BGCurve : MonoBehaviour
    {
        private List<BGCurvePoint> points = new List<BGCurvePoint>();

        public BGCurvePointI[] Points => points.ToArray();

        public void AddPoint(BGCurvePoint point) => points.Add(point);
        public void Delete(BGCurvePoint point) => points.Remove(point);
    }

    // Positions are kept in the curve's local space; controls are offsets from the point.
    [Serializable]
    public class BGCurvePoint : BGCurvePointI
    {
        public enum ControlTypeEnum
        {
            Absent,
            BezierSymmetrical,
            BezierIndependant
        }

        private BGCurve curve;
        public ControlTypeEnum ControlType;
        public Vector3 PositionLocal, ControlFirstLocal, ControlSecondLocal;

        public BGCurvePoint(BGCurve curve, Vector3 position, ControlTypeEnum controlType, Vector3 controlFirst, Vector3 controlSecond, bool useWorldCoordinates = false)
        {
            this.curve = curve;
            ControlType = controlType;
            PositionLocal = position;
            ControlFirstLocal = controlFirst;
            ControlSecondLocal = controlSecond;
            if (useWorldCoordinates)
            {
                PositionWorld = position;
                ControlFirstLocal = Local(position + controlFirst) - PositionLocal;
                ControlSecondLocal = Local(position + controlSecond) - PositionLocal;
            }
        }

        private Vector3 Local(Vector3 world) => curve.transform.InverseTransformPoint(world);

        public Vector3 PositionWorld
        {
            get => curve.transform.TransformPoint(PositionLocal);
            set => PositionLocal = Local(value);
        }

        public Vector3 ControlFirstWorld => curve.transform.TransformPoint(PositionLocal + (ControlType == ControlTypeEnum.Absent ? Vector3.zero : ControlFirstLocal));
        public Vector3 ControlSecondWorld => curve.transform.TransformPoint(PositionLocal + (ControlType == ControlTypeEnum.Absent ? Vector3.zero : ControlSecondLocal));
    }
}
