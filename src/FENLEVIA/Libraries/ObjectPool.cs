using System.Collections.Generic;
using UnityEngine;

namespace FENLEVIA.Libraries
{
    public class ObjectPool<T> where T : Component
    {
        private readonly T _prefab;
        private readonly string _name;
        private readonly Transform _parent;
        private readonly int _maxLength;
        private readonly Stack<T> _pool = new Stack<T>();

        public ObjectPool(T prefab, string name, Transform parent, int maxLength = 10)
        {
            _prefab = prefab;
            _name = name;
            _parent = parent;
            _maxLength = maxLength;
            for (int i = 0; i < maxLength; i++)
                Push(Create());
        }

        private T Create()
        {
            T obj = Object.Instantiate(_prefab, _parent);
            obj.name = _name;
            return obj;
        }

        // setActive 가 false 이면 활성 상태를 바꾸지 않습니다.
        public T Pop(bool setActive = true)
        {
            T obj = _pool.Count > 0 ? _pool.Pop() : Create();
            if (setActive) obj.gameObject.SetActive(true);
            return obj;
        }

        public void Push(T obj, bool setActive = true)
        {
            if (_pool.Count >= _maxLength)
            {
                Object.Destroy(obj.gameObject);
                return;
            }
            if (setActive) obj.gameObject.SetActive(false);
            obj.transform.SetParent(_parent);
            _pool.Push(obj);
        }
    }
}
