using UnityEngine;

namespace LineBomb.Base
{
    // 풀링되는 인게임 오브젝트의 기본 클래스
    public class MPObject : MonoBehaviour
    {
        public virtual void PreInit() { }

        public virtual void Init() { }

        public virtual void Release() { }
    }
}
