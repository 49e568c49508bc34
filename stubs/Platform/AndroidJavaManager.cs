// Stand-in for the Android side of the game (the Java bridge): ads, the feature view, rating,
// more games, quitting and the server time. On this machine each call writes one log line and
// does nothing else; GetServerTime answers with this machine's clock.
using UnityEngine;

public static class AndroidJavaManager
{
    public static void ShowFeatureView()
    {
        Debug.Log("AndroidJavaManager.ShowFeatureView");
    }

    public static void CloseFeatureView()
    {
        Debug.Log("AndroidJavaManager.CloseFeatureView");
    }

    public static void ShowFullScreenSmall()
    {
        Debug.Log("AndroidJavaManager.ShowFullScreenSmall");
    }

    public static void ShowFullScreenSmallExit()
    {
        Debug.Log("AndroidJavaManager.ShowFullScreenSmallExit");
    }

    public static void Rate()
    {
        Debug.Log("AndroidJavaManager.Rate");
    }

    public static void MoreGames()
    {
        Debug.Log("AndroidJavaManager.MoreGames");
    }

    public static void CallOnQuit()
    {
        Debug.Log("AndroidJavaManager.CallOnQuit");
    }

    /// <summary>
    /// The platform answers with the time by writing it to daily_test_now and running the daily
    /// streak check; here the time is this machine's clock.
    /// </summary>
    public static void GetServerTime()
    {
        Debug.Log("AndroidJavaManager.GetServerTime");
        GameContextModel.Instance.daily_test_now = System.DateTime.Now.ToString();
        UFStore<DailyBonusStore>.Instance.check();
    }
}
