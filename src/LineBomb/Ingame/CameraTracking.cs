using FENLEVIA.Libraries;
using UnityEngine;

namespace LineBomb.Ingame
{
    /// <summary>
    /// 카메라가 맵 위 캐릭터의 거리 위치를 따라갑니다. (처음 캐릭터와의 간격 유지)
    /// </summary>
    public class CameraTracking : MonoBehaviour
    {
        private Vector3 _offset;

        public bool IsPause { get; set; }

        public void InitCamTracking(Character character)
        {
            // Offset is taken once, from the positions at init.
            _offset = transform.position - character.transform.position;
        }

        public void SetTracking(float distance)
        {
            // While paused the camera stays put.
            if (IsPause)
            {
                return;
            }

            // Follows the map point at the given distance, not the character's transform, keeping
            // the initial offset.
            transform.position = Singleton<MapGenerator>.Instance.Map.GetMapPositionByDistance(distance) + _offset;
        }
    }
}
