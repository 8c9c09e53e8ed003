// Stand-in for the studio's Facebook SDK wrapper. No Facebook service is reached: the SDK never
// initialises, a sign-in never completes and no session is ever valid; calls are logged.
using UnityEngine;

public static class FacebookWrapper
{
    /// <summary>What the game was doing when it asked for Facebook.</summary>
    public enum FacebookAction
    {
        None,
        Login,
        EndOfChapter
    }

    public static bool Init(string appId)
    {
        Debug.Log("FacebookWrapper.Init: " + appId + " (no Facebook SDK here)");
        return false;
    }

    public static void LoginWithRequestedPermissions(string[] permissions)
    {
        Debug.Log("FacebookWrapper.LoginWithRequestedPermissions: " + string.Join(", ", permissions) + " (never completes)");
    }

    public static void Logout()
    {
        Debug.Log("FacebookWrapper.Logout");
    }

    public static bool IsSessionValid()
    {
        return false;
    }
}
