// Stand-in for the native store-review plug-in: it only logs the request.
using UnityEngine;

public static class iOSReviewRequest
{
    public static void Request()
    {
        Debug.Log("iOSReviewRequest: store review requested");
    }
}
