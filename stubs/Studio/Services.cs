// Stand-in for the studio SDK services behind WJUtils (ads, in-app purchase, reward video, analytics,
// notifications, rating, share/e-mail/album, URLs; not shipped with the project). Ads never show,
// the reward video is never ready, purchase and restore answer "not bought"; IsInAppPurchased reads
// flags that only SetInAppPurchased writes; everything else logs what it was asked.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static partial class WJUtils
{
    public enum ChartboostLocation { Default, HomeScreen, LevelComplete }

    static void Log(string what) { Debug.Log("WJUtils." + what); }

    // ---- SDK start, misc actions ----
    public static void Start(string appId, string appKey) { Log("Start " + appId + " " + appKey); }
    public static void CallAction_Void(int action, string param) { Log("CallAction_Void " + action + " " + param); }
    public static void SyncHuaWeiStorePlist() { Log("SyncHuaWeiStorePlist"); }
    public static void ShowMessageBox(string message) { Log("ShowMessageBox " + message); }

    // ---- ads: never shown ----
    public static bool IsAdsVisible() { return false; }
    public static void HideAds() { Log("HideAds"); }
    public static void PrepareAdsFullScreen(string adUnitId) { Log("PrepareAdsFullScreen " + adUnitId); }
    public static void ShowChartboostOnPlayButton() { Log("ShowChartboostOnPlayButton (no ad shown)"); }
    public static void ShowChartboost(ChartboostLocation location) { Log("ShowChartboost " + location + " (no ad shown)"); }
    public static void SetAdsRemoved(bool removed) { Log("SetAdsRemoved " + removed); }
    public static void RemoveAds() { Log("RemoveAds"); }

    // ---- more games ----
    public static void UpdateMoreGameData(string key) { Log("UpdateMoreGameData " + key); }
    public static void ShowMoreGameButton(int x, int y, int width, int height, string listId, string url, char style, bool animate)
    { Log("ShowMoreGameButton " + listId + " " + url); }
    public static void HideMoreGameButton() { Log("HideMoreGameButton"); }

    // ---- rating, notifications, URL, e-mail ----
    public static void CheckRatingOnStartup(string title, string message, string url) { Log("CheckRatingOnStartup " + url); }
    public static void PromptForRating(string title, string message, string url, bool force) { Log("PromptForRating " + url); }
    public static void RegisterNotification() { Log("RegisterNotification"); }
    public static void AddCommonLocalNotifications(string nextDay, string thirdDay, string fourthDay)
    { Log("AddCommonLocalNotifications " + nextDay + " | " + thirdDay + " | " + fourthDay); }
    public static void ClearAllLocalNotifications() { Log("ClearAllLocalNotifications"); }
    public static void OpenURL(string url) { Log("OpenURL " + url); }
    public static void SendEMail(string mail) { Log("SendEMail " + mail); }

    // ---- analytics ----
    public static void UmengEvent(string eventId) { Log("UmengEvent " + eventId); }
    public static void UmengEvent(string eventId, string value) { Log("UmengEvent " + eventId + " " + value); }
    public static void UmengEvent(string eventId, string[] values)
    { Log("UmengEvent " + eventId + " " + (values == null ? "" : string.Join(",", values))); }

    // ---- in-app purchase ----
    // Kept in memory only: no saved file or setting can mark a product bought.
    static readonly HashSet<string> sPurchased = new HashSet<string>();

    // True when any of the ids was flagged by SetInAppPurchased.
    public static bool IsInAppPurchased(params string[] ids)
    {
        if (ids == null) return false;
        foreach (string id in ids)
            if (!string.IsNullOrEmpty(id) && sPurchased.Contains(id)) return true;
        return false;
    }
    public static void SetInAppPurchased(string id, bool purchased)
    {
        Log("SetInAppPurchased " + id + " " + purchased);
        if (string.IsNullOrEmpty(id)) return;
        StudioClock.Init();
        if (purchased) sPurchased.Add(id); else sPurchased.Remove(id);
    }
    // No store here: nothing is bought, so the result callback is never called.
    public static void InAppPurchase(int tag, string iapId, Action<int, string> callback)
    { Log("InAppPurchase " + tag + " " + iapId + " (not bought)"); }
    public static void InAppRestore(int tag, Action<int, string> callback)
    { Log("InAppRestore " + tag + " (nothing restored)"); }

    // ---- reward video: never ready ----
    public static event Action<string, int> OnGetFreeRewardVideoClose;
    public static bool IsGetFreeRewardVideoReady(bool check) { return false; }
    // Only a finished reward video would unlock a key; none ever plays here.
    public static bool IsGetFreeUnlocked(string getFreeKey) { return false; }
    public static void PlayGetFreeRewardVideo(string getFreeKey, bool check)
    { Log("PlayGetFreeRewardVideo " + getFreeKey + " (no video ready)"); }

    // ---- HuaWei gift code: never succeeds ----
    public static Action OnHuaWeiGiftCodeSuccessed;
    public static void OpenHuaWeiGiftCode() { Log("OpenHuaWeiGiftCode"); }

    // ---- screenshot, watermark, share, album ----
    static Texture2D sLastScreenshot;

    public static Texture2D CaptureScreen(Camera camera, bool withAlpha, int cullingMask)
    {
        StudioClock.Init();
        int w = Screen.width > 0 ? Screen.width : 1024, h = Screen.height > 0 ? Screen.height : 768;
        sLastScreenshot = new Texture2D(w, h);
        sLastScreenshot.name = "Screenshot";
        Log("CaptureScreen " + w + "x" + h + " mask " + cullingMask);
        return sLastScreenshot;
    }
    public static Texture2D GetLastScreenshotTexture2D() { return sLastScreenshot; }
    public static void ReleaseLastScreenshot() { sLastScreenshot = null; }

    // The watermark is not drawn; the callback gets the last screenshot after delay seconds.
    public static void AppendWatermarkTemplate(GameObject watermark, Action<Texture2D> callback, float delay = 0f, int depth = 0)
    {
        Log("AppendWatermarkTemplate " + (watermark != null ? watermark.name : "null"));
        StudioClock.After(delay, () => { if (callback != null) callback(sLastScreenshot); });
    }
    // Writes the last screenshot (when there is one) and answers its path.
    public static string SaveLastScreenshot(bool toAlbum)
    {
        string path = Path.Combine(Application.persistentDataPath, "LastScreenshot.png");
        Log("SaveLastScreenshot " + path);
        WritePicture(path);
        return path;
    }
    // The system album is a folder of that name under persistentDataPath/Album.
    public static void SaveLastScreenshotToSystemAlbum(string album)
    {
        Log("SaveLastScreenshotToSystemAlbum " + album);
        WritePicture(Path.Combine(Application.persistentDataPath, "Album", album, DateTime.Now.Ticks + ".png"));
    }
    static void WritePicture(string path)
    {
        if (sLastScreenshot == null) return;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, sLastScreenshot.EncodeToPNG());
    }
    public static void SharePhoto(string path, string text, string facebookAppId) { Log("SharePhoto " + path + " " + text); }

    static void ResetServices() { sLastScreenshot = null; sPurchased.Clear(); }
}
