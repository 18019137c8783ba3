// Stand-in for the platform's in-app review request (iOS Device.RequestStoreReview / Google Play In-App Review): reported through Debug.Log.
using UnityEngine;

public static class StoreReview
{
    public static void RequestReview()
    {
        Debug.Log("[Review] requested");
    }
}
