using FENLEVIA.Libraries;

namespace FENLEVIA.Native
{
    public class NotificationManager : Singleton<NotificationManager>
    {
        public void TestRateApp()
        {
            // Hands the rating prompt to StoreReview. Nothing here waits for it or checks the
            // result.
            StoreReview.RequestReview();
        }
    }
}
