// Stand-in for UnityEngine.Events (UnityAction, UnityEvent) and UnityEngine.EventSystems (pointer data, clicks).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke()
        {
            foreach (var c in _calls.ToArray()) c();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (var c in _calls.ToArray()) c(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    // Click entry point for the host and tests. A click reaches an active, enabled, interactable, non-zero-sized
    // Button/Toggle whose CanvasGroups are interactable and block raycasts, unless a raycast-target Image that
    // stretches over its canvas is drawn after it (later in the hierarchy, depth first), as Unity's raycast answers.
    public static class EventSystem
    {
        public static bool CanClick(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            Selectable s = target.GetComponent<Button>();
            if (s == null) s = target.GetComponent<Toggle>();
            if (s == null || !s.enabled || !s.interactable || !GroupsAllow(target.transform, true)) return false;
            var scale = target.transform.lossyScale; // 크기가 0 인 버튼은 레이캐스트에 걸리지 않는다
            if (scale.x == 0f || scale.y == 0f) return false;
            return !Engine.AllObjects.SkipWhile(o => o != target).Skip(1).Any(Covers);
        }

        public static bool Click(GameObject target)
        {
            if (!CanClick(target)) return false;
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null) toggle.isOn = !toggle.isOn;
            else target.GetComponent<Button>().onClick.Invoke();
            return true;
        }

        private static bool Covers(GameObject o)
        {
            var image = o.GetComponent<Image>();
            return image != null && o.activeInHierarchy && image.enabled && image.raycastTarget && image.rectTransform.anchorMin == Vector2.zero
                && image.rectTransform.anchorMax == Vector2.one && GroupsAllow(o.transform, false);
        }

        private static bool GroupsAllow(Transform t, bool interactable)
        {
            for (; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && (!g.blocksRaycasts || interactable && !g.interactable)) return false;
            }
            return true;
        }
    }
}
