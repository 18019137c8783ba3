// Stand-in for UnityEngine's CanvasGroup (alpha and input gating for a UI subtree).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
