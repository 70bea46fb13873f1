/*
 * Starts the startup host and drives it with the engine loop. The first test checks the eased
 * splash logos after one second, then the switch to P201_Home once 3.2 seconds in total have
 * passed. The second test sends focus and pause messages to every object and searches the captured
 * log for the calls made. For the long absence, it writes the private background timestamp 91
 * seconds into the past by reflection, so resuming sees the absence without any real wait.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void SplashLogosEaseInAndHomeLoadsAfterThreeSeconds()
    {
        Host.Start();
        EngineLoop.Run(1f);
        GameObject logo = GameObject.Find("Libiigame"), logo1 = GameObject.Find("Libiigame_1");
        Assert.Equal(new Vector3(1, 1, 1), logo.transform.localScale);
        // The second logo is mirrored vertically by its negative y scale.
        Assert.Equal(new Vector3(1, -1, 1), logo1.transform.localScale);
        Assert.NotEqual("P201_Home", SceneManager.GetActiveScene().name);

        EngineLoop.Run(2.2f);
        Assert.Equal("P201_Home", SceneManager.GetActiveScene().name);
        // The logo object was destroyed with the splash scene, and Unity's null comparison reports
        // that.
        Assert.True(logo == null);
    }

    [Fact]
    public void FocusSchedulesRemindersAndLongAbsenceRunsStartupPromptsAgain()
    {
        Host.Start();
        // One step lets Start methods run before any message is sent.
        EngineLoop.Step();
        string log = SceneKit.Logged(() =>
        {
            EngineLoop.SendToAll("OnApplicationFocus", false);
            EngineLoop.SendToAll("OnApplicationFocus", true);
            EngineLoop.SendToAll("OnApplicationPause", true);
            EngineLoop.SendToAll("OnApplicationPause", false);
        });
        Assert.Contains("AddCommonLocalNotifications", log);
        Assert.Contains("ClearAllLocalNotifications", log);
        Assert.DoesNotContain("CheckRatingOnStartup", log);

        // Away for more than 90 seconds: the promotion data and the rating prompt run again.
        EngineLoop.SendToAll("OnApplicationPause", true);
        var app = UnityEngine.Object.FindObjectOfType<ApplicationScene>();
        typeof(ApplicationScene).GetField("mEnterBackgroundTime", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(app, DateTime.Now.AddSeconds(-91));
        Assert.Contains("CheckRatingOnStartup", SceneKit.Logged(() => EngineLoop.SendToAll("OnApplicationPause", false)));
    }
}
