/*
 * Sends analytics app events through the Facebook SDK. Awake stores the component in a static
 * instance so other scripts can call it without a reference.
 */
using Facebook.Unity;

using System.Collections.Generic;
using UnityEngine;

public class FacebookManager : MonoBehaviour {
    public static FacebookManager instance;
    /// <summary>
    /// Each newly awakened instance overwrites the static reference, so the last one awakened is
    /// the one used.
    /// </summary>
    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Logs one event with valueToSum 1 and the ad name as the whatAd parameter.
    /// </summary>
    public void LogWatchedRewardedAdEvent(string whatAd) {
        var items = new Dictionary<string, object>();
        items["whatAd"] = whatAd;
        FB.LogAppEvent("WatchedRewardedAd", 1f, items);
    }

    public void LogClickedToWatchAd() {
        FB.LogAppEvent("ClickedRewardedAdButton", 1f, null);
    }

    /// <summary>
    /// Passes the planet number as the nr parameter.
    /// </summary>
    public void LogComeToPlanetEvent(int nr) {
        var items = new Dictionary<string, object>();
        items["nr"] = nr;
        FB.LogAppEvent("ComeToPlanet", 1f, items);
    }

    /// <summary>
    /// Each unlock method logs a fixed event name numbered 1 to 15 with no parameters. A new unlock
    /// event needs its own method.
    /// </summary>
    public void LogUnlockFabric_1Event() {
        FB.LogAppEvent("UnlockFabric_1", 1f, null);
    }

    public void LogUnlockFabric_2Event() {
        FB.LogAppEvent("UnlockFabric_2", 1f, null);
    }

    public void LogUnlockFabric_3Event() {
        FB.LogAppEvent("UnlockFabric_3", 1f, null);
    }

    public void LogUnlockFabric_4Event() {
        FB.LogAppEvent("UnlockFabric_4", 1f, null);
    }

    public void LogUnlockFabric_5Event() {
        FB.LogAppEvent("UnlockFabric_5", 1f, null);
    }
    public void LogUnlockFabric_6Event() {
        FB.LogAppEvent("UnlockFabric_6", 1f, null);
    }
    public void LogUnlockFabric_7Event() {
        FB.LogAppEvent("UnlockFabric_7", 1f, null);
    }
    public void LogUnlockFabric_8Event() {
        FB.LogAppEvent("UnlockFabric_8", 1f, null);
    }
    public void LogUnlockFabric_9Event() {
        FB.LogAppEvent("UnlockFabric_9", 1f, null);
    }
    public void LogUnlockFabric_10Event() {
        FB.LogAppEvent("UnlockFabric_10", 1f, null);
    }
    public void LogUnlockFabric_11Event() {
        FB.LogAppEvent("UnlockFabric_11", 1f, null);
    }
    public void LogUnlockFabric_12Event() {
        FB.LogAppEvent("UnlockFabric_12", 1f, null);
    }
    public void LogUnlockFabric_13Event() {
        FB.LogAppEvent("UnlockFabric_13", 1f, null);
    }
    public void LogUnlockFabric_14Event() {
        FB.LogAppEvent("UnlockFabric_14", 1f, null);
    }
    public void LogUnlockFabric_15Event() {
        FB.LogAppEvent("UnlockFabric_15", 1f, null);
    }
}
