/*
 * Drives a scene change. GotoScene records the target, sets IsLoading, hides ads and additively
 * loads a loading scene whose object carries this component and a LoadingFade. That object
 * survives scene loads: it fades in, loads LoadingBlankScene, waits sLoadingWait, loads the
 * target, fades out, clears IsLoading and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    public static bool IsLoading = false;

    private static float sLoadingWait = 1f;
    private static string sNextScene = string.Empty;
    private static string sCurrentScene = string.Empty;

    private LoadingFade mLoadingFadeFunction;

    public static void GotoScene(string toSceneKey, string loadingSceneName = "P251_Loading", float loadingWait = 1)
    {
        // Calls made while a transition runs are ignored; IsLoading stays true until the fade-out
        // finishes.
        if (IsLoading)
            return;

        sLoadingWait = loadingWait;
        sNextScene = toSceneKey;
        IsLoading = true;
        WJUtils.HideAds();
        sCurrentScene = SceneManager.GetActiveScene().name;
        // Loaded additively so the current scene stays in place beneath the curtain while it fades
        // in.
        SceneManager.LoadSceneAsync(loadingSceneName, LoadSceneMode.Additive);
    }

    void Awake()
    {
        mLoadingFadeFunction = this.gameObject.GetComponent<LoadingFade>();
        if (mLoadingFadeFunction)
        {
            mLoadingFadeFunction.Init();
        }
        else
        {
            Debug.LogError("需要在此处挂上 LoadingFade 接口来实现切场景动画!");
        }

        CandyUtils.SetCameraRect();
    }

    void Start()
    {
        // Without DontDestroyOnLoad, the single-mode loads in LoadNextScene would unload this
        // object along with the loading scene.
        GameObject.DontDestroyOnLoad(this.gameObject);
        mLoadingFadeFunction.FadeIn(() =>
        {
            ShouldDisplayVideoAds();
            StartCoroutine(LoadNextScene());
        });
    }

    IEnumerator LoadNextScene()
    {
        // Loading the blank scene first unloads the old scene, and its Awake frees unused assets
        // before the target loads.
        yield return SceneManager.LoadSceneAsync("LoadingBlankScene");
        yield return new WaitForSeconds(sLoadingWait);
        yield return SceneManager.LoadSceneAsync(sNextScene);
        mLoadingFadeFunction.FadeOut(() =>
        {
            IsLoading = false;
            Destroy(this.gameObject);
        });
    }

    /// <summary>
    /// Shows a Chartboost interstitial only when neither finish flag is set and the target is P101
    /// coming from a scene other than P201, P101 or P107.
    /// </summary>
    private bool ShouldDisplayVideoAds()
    {
        if (PlayerPrefs.GetInt("firstFinishGame", 0) == 1 || PlayerPrefs.GetInt("secondFinishGame", 0) == 1)
        {
            return false;
        }

        if (sNextScene == (GameManager.Instance.GetSceneName(PageNumber.P101)) && sCurrentScene != GameManager.Instance.GetSceneName(PageNumber.P201)
          && sCurrentScene != GameManager.Instance.GetSceneName(PageNumber.P101) && sCurrentScene != GameManager.Instance.GetSceneName(PageNumber.P107))
        {
            Common.ShowChartBoost(true, false, WJUtils.ChartboostLocation.LevelComplete);
            return false;
        }
        return true;
    }
}
