/*
 * These tests cover the home screen and the shared dialogs: the start button's routing, the info
 * dialog, the player survey, the daily bonus and the message box. Some load P201_Home from the
 * host's scene table. Others build only a UI root and register the prefab the code under test
 * instantiates. Each drives clicks and EngineLoop time, then asserts on scene names, PlayerPrefs
 * and GameManager hearts. EngineTest clears PlayerPrefs and the engine before each test, so every
 * test begins as a first run.
 */
using System;
using System.IO;
using GameBC;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SceneKit;

public class HomeTests : EngineTest
{
    [Fact]
    public void StartButtonGoesToThePosterOnTheFirstRunThenToTheShopOrTheMatch()
    {
        // Each call reloads the home scene and presses start, so the three calls below see the
        // saved progress change between them.
        string StartFromHome()
        {
            SceneManager.LoadScene("P201_Home");
            EngineLoop.Run(2f);
            Click("frontLayer/start");
            EngineLoop.Run(3f);
            return SceneManager.GetActiveScene().name;
        }

        // Console output is captured for the whole run, so the final check can reject any logged
        // "Error". The finally block restores the console even if an assert throws.
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            SceneManager.LoadScene("P201_Home");
            EngineLoop.Run(1.5f);
            // The title's entry animation has finished: the toolbar slid in and the start button popped up.
            Assert.True(UnityEngine.Object.FindObjectOfType<HomeToolbar>().IsIn);
            Assert.InRange(GameObject.Find("frontLayer/start").transform.localScale.y, 0.95f, 1.05f);

            // The first start shows the poster, the second goes to the shop, and after
            // AddOneDay(true) the next start goes to the first match scene.
            Assert.Equal("P107_Main_Poster", StartFromHome());
            Assert.Equal("P101_Main", StartFromHome());
            GameManager.Instance.AddOneDay(true);
            Assert.Equal("P103_Main_Match1", StartFromHome());
        }
        finally { Console.SetOut(stdout); }
        Assert.DoesNotContain("Error", log.ToString());
    }

    [Fact]
    public void ToolbarInfoButtonOpensTheInfoDialogOnce()
    {
        Prefab("UI/Base/Perfabs/InfoDialog", p => Host.Add(p, "title", typeof(UISprite)), typeof(UIWidget), typeof(InfoDialog));
        SceneManager.LoadScene("P201_Home");
        EngineLoop.Run(1.5f);
        // Dialog instances are counted by their clone name among the direct children of UI Root.
        int Dialogs() { int n = 0; foreach (Transform t in GameObject.Find("UI Root").transform) if (t.name == "InfoDialog(Clone)") n++; return n; }

        Click("HomeToolbar(Clone)/ButtonInfo");
        EngineLoop.Run(0.5f);
        Assert.Equal(1, Dialogs());
        Assert.True(UnityEngine.Object.FindObjectOfType<InfoDialog>().IsShowed);
        EngineLoop.Run(2f);
        Click("HomeToolbar(Clone)/ButtonInfo");
        EngineLoop.Run(0.5f);
        // A second click while a dialog exists adds no other instance.
        Assert.Equal(1, Dialogs());
    }

    [Fact]
    public void SurveyAnswersAreKeptAndAnAnsweredSurveyIsNotShownAgain()
    {
        Host.UIRoot();
        GameObject gender = Prefab("UI/Base/survey/prefabs/gender_survey", null, typeof(LBPlayerSurvey));
        foreach (string b in new[] { "girl", "boy" }) Host.Add(gender, b, typeof(UISprite), typeof(BoxCollider2D));
        GameObject age = Prefab("UI/Base/survey/prefabs/age_survey_green", null, typeof(LBPlayerSurvey));
        Host.Add(age, "ageLabel", typeof(UILabel));
        for (int i = 0; i <= 9; i++) Host.Add(age, "num" + i, typeof(UISprite), typeof(BoxCollider2D));
        foreach (string b in new[] { "ok", "age_delete" }) Host.Add(age, b, typeof(UISprite), typeof(BoxCollider2D));

        int closed = 0;
        // The age survey opens only from the gender survey's callback; closed counts how often the
        // whole chain completes.
        LBPlayerSurvey.ShowGender(() => LBPlayerSurvey.ShowAge(() => closed++));
        EngineLoop.Run(0.5f);
        Click("genderDialog/boy");
        EngineLoop.Run(0.5f);
        // The gender answer is stored as LQTrue under playerSurveyGender, and the dialog is gone.
        Assert.Equal((int)LQBoolean.LQTrue, PlayerPrefs.GetInt("playerSurveyGender"));
        Assert.Null(GameObject.Find("genderDialog"));

        // Two digits at most, no leading zero; delete clears; OK on an empty age keeps the survey open.
        UILabel label = GameObject.Find("ageDialog/ageLabel").GetComponent<UILabel>();
        // With digits 0, 1, 2, 3: the leading 0 is refused, 1 and 2 are taken and 3 is refused
        // because two digits are the limit, giving "12".
        foreach (string n in new[] { "num0", "num1", "num2", "num3" }) Click("ageDialog/" + n);
        Assert.Equal("12", label.text);
        // Delete empties the label entirely, and OK on an empty age stores nothing, leaving
        // playerSurveyAge at 0.
        Click("ageDialog/age_delete");
        Click("ageDialog/ok");
        EngineLoop.Run(0.5f);
        Assert.Equal("", label.text);
        Assert.Equal(0, PlayerPrefs.GetInt("playerSurveyAge"));
        Click("ageDialog/num7");
        Click("ageDialog/ok");
        EngineLoop.Run(0.5f);
        Assert.Equal((int)LQBoolean.LQTrue, PlayerPrefs.GetInt("playerSurveyAge"));
        Assert.Null(GameObject.Find("ageDialog"));
        Assert.Equal(1, closed);

        // Answered: the next run chains straight through without a dialog.
        PlayerPrefs.Save();
        LBPlayerSurvey.ShowGender(() => LBPlayerSurvey.ShowAge(() => closed++));
        Assert.Equal(2, closed);
        Assert.Null(GameObject.Find("UI Root/Screen_Center/genderDialog"));
    }

    [Fact]
    public void DailyBonusShowsOnceADayAndPaysHeartsOnlyAfterItsEntryAnimation()
    {
        Host.UIRoot();
        GameObject layer = Prefab("UI/Game/P101_MainUI/Prefabs/DailyBonusLayer", null, typeof(Animator), typeof(DailyBonusLayer));
        GameObject candyLayer = Host.Add(layer, "candyLayer", typeof(UIPanel));
        Host.Add(Host.Add(candyLayer, "candy", typeof(SkeletonAnimation)), "dish");
        Host.Add(Host.Add(layer, "Screen_TopRight", typeof(UIAnchor)), "icon", typeof(UISprite));
        Host.Add(layer, "num", typeof(UILabel));
        Host.Add(layer, "clickLayer", typeof(BoxCollider2D));
        Prefab("Particles/heartfly", null, typeof(ParticleSystem), typeof(Renderer));
        // Yesterday's key is set so that only today's key, "DailyBonus" plus the date as yyyyMMdd,
        // decides whether the bonus shows.
        PlayerPrefs.SetInt("DailyBonus" + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"), 1); // yesterday's bonus taken

        int hearts = GameManager.Instance.GetHeartNum();
        DailyBonusLayer bonus = DailyBonusLayer.ShowBonusLayer();
        Assert.NotNull(bonus);
        // A second call on the same day returns null.
        Assert.Null(DailyBonusLayer.ShowBonusLayer());
        GameObject clickLayer = WJUtils.FindGameObjectByNameInAllChildren(bonus.gameObject, "clickLayer");

        // A tap before the entry animation's end event gives nothing.
        UICamera.Notify(clickLayer, "OnPress", true);
        EngineLoop.Run(5f);
        Assert.Equal(hearts, GameManager.Instance.GetHeartNum());

        // The entry animation's end is called directly; only after it do taps pay.
        bonus.AniInFinish();
        EngineLoop.Run(1f);
        UICamera.Notify(clickLayer, "OnPress", true);
        // Two presses in a row still pay a single amount between 5 and 7 hearts.
        UICamera.Notify(clickLayer, "OnPress", true);
        EngineLoop.Run(5f);
        int won = GameManager.Instance.GetHeartNum() - hearts;
        Assert.InRange(won, 5, 7);
        Assert.Equal((hearts + won).ToString(), WJUtils.FindComponent<UILabel>(bonus.gameObject, "num").text);
        Assert.True(bonus.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DailyBonusOut"));

        bonus.AniOutFinish();
        EngineLoop.Run(0.5f);
        // Unity's overloaded == reports a destroyed object as null, so this proves AniOutFinish
        // destroyed the layer.
        Assert.True(bonus == null);
    }

    [Fact]
    public void MessageBoxShowsTheButtonsOfItsFlagAndAnswersTheClickedOne()
    {
        Host.UIRoot();
        GameObject prefab = Prefab("UI/MessageBox", null, typeof(UIWidget));
        Host.Add(prefab, "Description", typeof(UILabel));
        foreach (string b in new[] { "Yes", "No", "Ok" }) Host.Add(prefab, b, typeof(UISprite), typeof(BoxCollider2D), typeof(UIButton));

        MessageBox.Result? answer = null;
        // The flag is a bitwise OR of Yes and OK, so No is hidden and only the clicked result
        // reaches the callback.
        MessageBox box = MessageBox.Popup("Delete?", (int)(MessageBox.Result.Yes | MessageBox.Result.OK), r => answer = r);
        EngineLoop.Run(0.5f);
        Assert.Equal("Delete?", WJUtils.FindComponent<UILabel>(box.gameObject, "Description").text);
        Assert.False(WJUtils.FindGameObjectByName(box.gameObject, "No").activeSelf);
        UICamera.Notify(WJUtils.FindGameObjectByName(box.gameObject, "Yes"), "OnClick", null);
        Assert.Equal(MessageBox.Result.Yes, answer);
        EngineLoop.Run(0.5f);
        // The box destroys itself after answering.
        Assert.True(box == null);
    }
}
