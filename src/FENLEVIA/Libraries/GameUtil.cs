using FENLEVIA.Sdb;
using UnityEngine;

namespace FENLEVIA.Libraries
{
    public static class GameUtil
    {
        // fwd 에서 targetDir 까지의 각도 (up 축 기준으로 반대 방향이면 360 - angle)
        public static float ContAngle(Vector3 fwd, Vector3 targetDir)
        {
            float angle = Vector3.Angle(fwd, targetDir);
            return Vector3.Dot(Vector3.Cross(fwd, targetDir), Vector3.up) < 0f ? 360f - angle : angle;
        }

        public static bool GetBoolRandom()
        {
            return Random.Range(0, 2) == 0;
        }

        // 가중치(value)에 따라 방향을 뽑습니다.
        public static NormalPathDirection GetRandomPath(MapDirectionDictionary dictionary)
        {
            int total = 0;
            foreach (var pair in dictionary) total += pair.Value;
            int pick = Random.Range(0, total);
            foreach (var pair in dictionary)
            {
                pick -= pair.Value;
                if (pick < 0) return pair.Key;
            }
            return NormalPathDirection.Straight;
        }

        public static bool IsIphoneX()
        {
            return (float)Screen.height / Screen.width > 2f;
        }
    }
}
