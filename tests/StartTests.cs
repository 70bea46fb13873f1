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
        Assert.Equal(new Vector3(1, -1, 1), logo1.transform.localScale);
        Assert.NotEqual("P201_Home", SceneManager.GetActiveScene().name);

        EngineLoop.Run(2.2f);
        Assert.Equal("P201_Home", SceneManager.GetActiveScene().name);
        Assert.True(logo == null);
    }
}
