/*
 * Runs the startup scene. On awake it sets the camera rect, starts the WJUtils services, plays the
 * title sound, tweens two logo objects, and loads the home scene after a fixed delay. Lifecycle
 * callbacks record when the app goes to the background. If it returns after more than 90 seconds,
 * they refresh more-game data, the rating prompt and a Chartboost ad. Losing focus schedules local
 * notifications, and regaining focus clears them.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ApplicationScene : WJApplication
{
    private const string FIRST_SCENE_NAME = "P201_Home";

    private const float SPLASH_WAIT_TIME = 3.0f;

    private bool mIsPlayed;
    /// <summary>
    /// Starts at construction time, so a foreground event with no earlier background event measures
    /// from object creation.
    /// </summary>
    private DateTime mEnterBackgroundTime = System.DateTime.Now;//应用进入后台时间
    
    protected override void SuperOnAwake()
    {
        CandyUtils.SetCameraRect ();

        base.SuperOnAwake();

        this.Initialize();
        WJSound2D.PlayEffect("titlesound", false);
        
        this.ShowLibiigame("Libiigame", 1.0f);
        // A scaleY of -1 flips this object vertically. Both objects ease with OutBack over 0.6
        // seconds.
        this.ShowLibiigame("Libiigame_1", -1.0f);

        // Invoke finds the method by its name string, so renaming LoadFirstScene silently stops
        // the scene load.
        Invoke("LoadFirstScene", SPLASH_WAIT_TIME);
    }

    // Callback that is called when the application transitions from running to background.
    public override void ApplicationDidEnterBackground()
    {
        base.ApplicationDidEnterBackground();
        mEnterBackgroundTime = System.DateTime.Now;
        mIsPlayed = false;
        Debug.Log("ApplicationDidEnterBackground");
    }
    private void OnApplicationFocus(bool focus)
    {
        if (!focus) {
            //注册通知
            WJUtils.AddCommonLocalNotifications(StringsTemplate.Tem("notifi:nextday").text, StringsTemplate.Tem("notifi:thirdday").text, StringsTemplate.Tem("notifi:fourthday").text);
        }else {
            //清除所有通知
            WJUtils.ClearAllLocalNotifications();
        }
    }
    // Callback for when the application is about to transition from background to running.
    public override void ApplicationWillEnterForeground()
    {
        base.ApplicationWillEnterForeground();
        // Example: backgrounded at 10:00:00 and back at 10:01:31 gives 91 seconds, so the refresh
        // runs. Exactly 90 seconds does not.
        if ((DateTime.Now - mEnterBackgroundTime).TotalSeconds > 90) {
            WJUtils.UpdateMoreGameData("20171227ccs");
            WJUtils.CheckRatingOnStartup("", "If you like this game please rate it to keep free updates coming. Thanks!", "https://play.google.com/store/apps/details?id=com.example.app");
            Common.ShowChartBoost(true, false, WJUtils.ChartboostLocation.HomeScreen);
            mIsPlayed = true;
        }
        Debug.Log("ApplicationWillEnterForeground");
    }

    // Callback for when the more game display event.
    public override void OnMoreGameEvent(MoreGameEvent e)
    {
        switch(e)
        {
        case MoreGameEvent.Show:
        // Show and Selected share the popup sound. Events other than Close play nothing.
        case MoreGameEvent.Selected:
            Common.PlaySoundEffectOneShot("Common:popup");
            break;
            
        case MoreGameEvent.Close:
            Common.PlaySoundEffectOneShot("Common:close");
            break;
        }
    }

    private void Initialize()
    {
        WJUtils.Start("com.example.app", "YOUR_APP_KEY");

        var fpsCounter = GameObject.Find("FPS Counter");
        // Unity's bool conversion is false for a missing or destroyed object.
        if (fpsCounter)
        {
            GameObject.DestroyImmediate(fpsCounter);
        }

		WJUtils.CallAction_Void(14, string.Empty);
		WJUtils.SyncHuaWeiStorePlist();
        WJUtils.UpdateMoreGameData("20171227ccs");
        WJUtils.CheckRatingOnStartup("", "If you like this game please rate it to keep free updates coming. Thanks!", "https://play.google.com/store/apps/details?id=com.example.app");
        WJUtils.PrepareAdsFullScreen("YOUR_AD_UNIT_ID");
    }

    private void ShowLibiigame(string icon, float scaleY)
    {
        // Requires an active object with this name, because GameObject.Find returns null
        // otherwise.
        GameObject.Find(icon).transform.DOScale(new Vector3(1, scaleY, 1), 0.6f).SetEase(Ease.OutBack);
    }

    private void LoadFirstScene()
    {
        SceneManager.LoadScene(FIRST_SCENE_NAME);
    }
}
