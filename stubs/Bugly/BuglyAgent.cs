// Stand-in for the Bugly crash-report agent: keeps and logs the user id; no report is sent.
using UnityEngine;

public static class BuglyAgent
{
    public static string UserId { get; private set; }

    public static void SetUserId(string userId)
    {
        UserId = userId;
        Debug.Log("Bugly user id " + userId);
    }
}
