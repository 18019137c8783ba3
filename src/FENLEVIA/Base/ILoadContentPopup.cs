/*
 * Declares a popup contract that exposes waiting for its content as an IEnumerator to step
 * through.
 */
using System.Collections;

namespace FENLEVIA.Base
{
    public interface ILoadContentPopup
    {
        IEnumerator WaitforContent();
    }
}
