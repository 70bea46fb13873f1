/*
 * Tests scene changes made through LoadingScene.GotoScene by stepping the engine one frame at a
 * time and recording each distinct active scene name in order. The first test checks that a change
 * passes through LoadingBlankScene, that only the first of two back-to-back requests is carried
 * out, and that the old scene's objects and the loading overlay are destroyed. The second test
 * captures console output to check when the interstitial log line appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneChangeTests : EngineTest
{
    // Steps frames for the given time; the active scene of each frame, without repeats.
    static List<string> Run(float seconds)
    {
        var scenes = new List<string>();
        // Each pass stands for one frame at 30 frames a second, so 0.4 seconds gives about 12
        // steps.
        for (float t = 0; t < seconds; t += 1f / 30f)
        {
            EngineLoop.Step();
            string name = SceneManager.GetActiveScene().name;
            // Only changes are kept, so a scene that stays active over many frames appears once.
            if (scenes.Count == 0 || scenes[scenes.Count - 1] != name) scenes.Add(name);
        }
        return scenes;
    }

    [Fact]
    public void GotoSceneFadesOverTheBlankSceneIntoTheNextOneAndIgnoresASecondCall()
    {
        SceneManager.LoadScene("P102_Main_Recipe");
        EngineLoop.Step();
        GameObject oldObject = new GameObject("old scene object");

        LoadingScene.GotoScene("P201_Home");
        LoadingScene.GotoScene("P103_Main_Match1");
        EngineLoop.Step();
        GameObject loading = GameObject.Find("P251_Loading");
        Assert.NotNull(loading);
        Assert.True(LoadingScene.IsLoading);

        // Within the first 0.4 seconds the old scene stays active and its objects alive while the
        // fade covers it.
        List<string> scenes = Run(0.4f);
        Assert.Equal(new[] { "P102_Main_Recipe" }, scenes);
        Assert.True(oldObject != null);

        scenes = Run(3f);
        Assert.Equal(new[] { "P102_Main_Recipe", "LoadingBlankScene", "P201_Home" }, scenes);
        Assert.False(LoadingScene.IsLoading);
        // Unity's == null is true for destroyed objects, so both the overlay and the old object
        // are gone.
        Assert.True(loading == null && oldObject == null);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<P201Scene>());

        // The plain white fade with no wait, as the dessert steps use it.
        LoadingScene.GotoScene("P101_Main", "LoadingWhiteScene", 0f);
        Assert.Equal(new[] { "P201_Home", "LoadingBlankScene", "P101_Main" }, Run(1.5f));
        Assert.False(LoadingScene.IsLoading);
        Assert.Null(GameObject.Find("LoadingWhiteScene"));
    }

    [Fact]
    public void InterstitialShowsOnlyWhenP101IsEnteredFromAnotherPageBeforeAnyGameIsFinished()
    {
        string EnterP101From(string scene)
        {
            SceneManager.LoadScene(scene);
            EngineLoop.Step();
            var log = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(log);
            try
            {
                LoadingScene.GotoScene("P101_Main");
                Run(3f);
            }
            finally { Console.SetOut(stdout); }
            Assert.Equal("P101_Main", SceneManager.GetActiveScene().name);
            return log.ToString();
        }

        Assert.Contains("ShowChartboost LevelComplete", EnterP101From("P102_Main_Recipe"));
        Assert.DoesNotContain("ShowChartboost", EnterP101From("P201_Home"));
        PlayerPrefs.SetInt("firstFinishGame", 1);
        Assert.DoesNotContain("ShowChartboost", EnterP101From("P102_Main_Recipe"));
    }
}
