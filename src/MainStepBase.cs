/*
 * Shared base for step scenes that ends a step by turning off touch and loading the scene the game
 * manager reports for the current module, through a white loading scene, either at once or after a
 * delay. It also plays correct-answer particle effects on a parent object and returns how long
 * each runs, so callers can wait for them. After loading, it shows the NPC request layer except on
 * four listed pages.
 */
using DG.Tweening;
using UnityEngine;

public abstract class MainStepBase : PBase
{
    protected override void SuperAwake()
    {
        base.SuperAwake();
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }

    /// <summary>
    /// 跳转到下一场景
    /// </summary>
    public void GoToNextStep()
    {
        // Touch is turned off before anything else so no further input reaches the scene while the
        // load starts.
        SetSceneTouchEnable(false);
        var currentGame = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        var nextModule = Singleton<GameManager>.Instance.GetNextModule();
        var currentScene = Singleton<GameManager>.Instance.GetCurrentModuleScene();
        var name = Singleton<GameManager>.Instance.GetSceneName(currentScene);
        LoadingScene.GotoScene(name, "LoadingWhiteScene", 0f);
    }

    /// <summary>
    /// 延时跳转场景
    /// </summary>
    /// <param name="delay">延时时长</param>
    public void GoToNextStepDelay(float delay = 2)
    {
        // Touch is disabled at once rather than after the delay. Invoke calls GoToNextStep by its
        // string name, so renaming that method breaks the delayed jump without a compile error.
        SetSceneTouchEnable(false);
        Invoke("GoToNextStep", delay);
    }



    /// <summary>
    /// 当前题目正确播放一次大特效
    /// </summary>
    /// <param name="parent"></param>
    /// <returns>特效的时长</returns>
    public float PlayCorrectBigParticle(GameObject parent = null)
    {
        if (parent == null)
        {
            // With no parent given, the effect attaches to whatever object named bgPanel exists at
            // call time.
            parent = GameObject.Find("bgPanel");
        }
        var mm = CandyUtils.ShowParticles("Particles/correctbig", parent);
        return mm.main.duration;
    }

    /// <summary>
    /// 当前题目正确播放一次小特效
    /// </summary>
    /// <param name="parent"></param>
    /// <returns>特效的时长</returns>
    public float PlayCorrectSmallParticle(GameObject parent = null)
    {
        if (parent == null)
        {
            parent = GameObject.Find("bgPanel");
        }
        var mm = CandyUtils.ShowParticles("Particles/correctsmall", parent);
        // This counts emission time plus one particle's constant lifetime, scaled by simulation
        // speed: duration 1 and lifetime 0.5 at speed 2 give 0.75 seconds. The big effect returns
        // only its duration.
        return (mm.main.duration + mm.main.startLifetime.constant) / mm.main.simulationSpeed;
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        // Pages P901, P916, P919 and P925 skip the NPC want layer.
        if (GetPageNum() != PageNumber.P901 && GetPageNum() != PageNumber.P916
            && GetPageNum() != PageNumber.P919 && GetPageNum() != PageNumber.P925)
        {
            NpcWantLayer.ShowNpcWant();
        }
    }
}
