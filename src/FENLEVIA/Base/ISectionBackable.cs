/*
 * Declares one callback for objects that react to a back press.
 */
namespace FENLEVIA.Base
{
    public interface ISectionBackable
    {
        void OnPressedBack();
    }
}
