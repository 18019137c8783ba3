/*
 * Abstracts a scroll view: read or set its normalized position, get its content size and observe
 * position changes.
 */
namespace frame8.Logic.Misc.Visual.UI
{
    public interface IScrollRectProxy
    {
        event System.Action<float> ScrollPositionChanged;
        void SetNormalizedPosition(float normalizedPosition);
        float GetNormalizedPosition();
        float GetContentSize();
    }
}
