// The home's info dialog and the debug menu and NPC test scene (job 3), the level board and the
// counting number of the shop day (job 4): their prefabs built as the project holds them.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using static SceneKit;

public class PopupTests : EngineTest
{
    /// <summary>
    /// Shortcut to the game manager singleton; the tests below set and read its house level,
    /// level-up count and current mini-game through it.
    /// </summary>
    static GameManager Gm => Singleton<GameManager>.Instance;

    [Fact]
    public void InfoDialogButtonsReachTheirServicesAndTheGiftCodeUnlocksNothingByItself()
    {
        UIRoot();
        // The dialog prefab gets a title sprite and five buttons, each wired by an EventDelegate
        // to the dialog's OnButtonClick, so a click reaches the dialog's handler by name.
        Prefab("UI/Base/Perfabs/InfoDialog", p =>
        {
            Add(p, "title", typeof(UISprite));
            var dialog = p.AddComponent<InfoDialog>();
            foreach (var b in new[] { "ButtonClose", "ButtonFacebook", "ButtonConvert", "ButtonEmail", "ButtonRate" })
                Add(p, b, typeof(UIButton), typeof(BoxCollider2D)).GetComponent<UIButton>().onClick.Add(new EventDelegate(dialog, "OnButtonClick"));
        }, typeof(UIWidget));
        InfoDialog.ShowDialog();
        // Half a second of engine time lets the dialog finish opening before its children are
        // looked up by path.
        EngineLoop.Run(0.5f);
        const string Dialog = "UI Root/InfoDialog(Clone)/";
        Assert.Equal("info", GameObject.Find(Dialog + "title").GetComponent<UISprite>().spriteName);

        // Logged returns the text the four clicks wrote; the asserts below match the link, mail,
        // rating and gift-code calls and their arguments.
        string log = Logged(() =>
        {
            foreach (var b in new[] { "ButtonFacebook", "ButtonEmail", "ButtonRate", "ButtonConvert" }) Click(GameObject.Find(Dialog + b));
        });
        Assert.Contains("WJUtils.OpenURL http://www.facebook.com/ExampleGamePage", log);
        Assert.Contains("WJUtils.SendEMail contact@example.com|Feedback about Candy's Cake Shop!(Android) V1.0", log);
        Assert.Contains("WJUtils.PromptForRating https://play.google.com/store/apps/details?id=com.example.shop", log);
        // The gift code screen opens; only its success (which never comes here) would grant "GetAll".
        Assert.Contains("WJUtils.OpenHuaWeiGiftCode", log);
        // Opening the gift code screen alone must leave the "GetAll" item unbought and the convert
        // button still enabled.
        Assert.False(WJUtils.IsInAppPurchased(StoreTemplate.Tem("GetAll").IapId));
        Assert.True(GameObject.Find(Dialog + "ButtonConvert").GetComponent<UIButton>().isEnabled);

        Click(GameObject.Find(Dialog + "ButtonClose"));
        EngineLoop.Run(0.5f);
        // GameObject.Find skips inactive objects, so null here holds whether the closed dialog was
        // destroyed or only hidden.
        Assert.Null(GameObject.Find("UI Root/InfoDialog(Clone)"));
    }

    [Fact]
    public void DebugMenuOpensOnceAndItsDessertRowStartsThatGameAtItsFirstModule()
    {
        UIRoot();
        Prefab("UI/Base/Perfabs/TestMenuSp", p => Add(p, "name", typeof(UILabel)), typeof(UISprite), typeof(BoxCollider2D));
        Prefab("UI/Base/Perfabs/TestMenuLayer", p => { Add(p, "Table", typeof(UITable)); Add(p, "Close", typeof(BoxCollider2D)); }, typeof(TestGameMenu));
        // The menu is opened twice: the assert below expects the second call to leave exactly one
        // menu, not a second copy.
        TestGameMenu.ShowDialog();
        TestGameMenu.ShowDialog();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TestGameMenu>());
        EngineLoop.Run(0.5f);

        // One row per scene, named after it; the doll cake's row starts that game at its first module.
        Transform table = GameObject.Find("UI Root/Screen_Center/testMenu/Table").transform;
        Assert.NotNull(table.Find(Gm.GetSceneName(PageNumber.P101)));
        Click(table.Find("P003_Dollcake").gameObject);
        // Four seconds covers the scene change into the chosen game's first module.
        EngineLoop.Run(4f);
        var info = Gm.GetCurrentMiniGameInfo();
        Assert.Equal(PageNumber.P003, info.gameNumber);
        Assert.Equal(PageNumber.P915, info.currentModuleNumber);
        // The customer is drawn at random, so only its range in the ModelName enum is checked.
        Assert.InRange(info.npcName, NpcBase.ModelName.Alien, NpcBase.ModelName.Zombie);
        Assert.Equal("P915_MakeDoll", SceneManager.GetActiveScene().name);
        // The pack stays unbought: the menu jumps in, the scene's own lock check still applies.
        Assert.False(Common.IsDollCakePurchased());
    }

    [Fact]
    public void NpcTestSceneShowsOneRandomCustomerAtATimeAndChangesItsClothes()
    {
        // The entry is the scene's builder, run when LoadAndRun loads "TestNpc"; the page object
        // is added last, after the buttons and panel it uses.
        SceneManager.SceneTable["TestNpc"] = () =>
        {
            GameObject root = PageBase();
            Add(root, "changeNpc", typeof(BoxCollider2D));
            Add(root, "changeCloth", typeof(BoxCollider2D));
            Add(root, "Panel", typeof(UIPanel));
            Add(null, "PBase", typeof(TestNpc));
        };
        // One prefab per model, each tagged with its ModelName, so whichever model the scene draws
        // can be loaded.
        foreach (NpcBase.ModelName m in new[] { NpcBase.ModelName.Alien, NpcBase.ModelName.Boy, NpcBase.ModelName.Dragon, NpcBase.ModelName.Primitive, NpcBase.ModelName.Vampire, NpcBase.ModelName.Wolf, NpcBase.ModelName.Zombie })
            Prefab("Spine/npc/Perfabs/" + NpcBase.GetModelNameStr(m), p => p.AddComponent<Spine.Unity.SkeletonAnimation>(), typeof(NpcModel)).GetComponent<NpcModel>().modelName = m;
        LoadAndRun("TestNpc", 0.5f);

        // Two changes in a row: the panel must then hold exactly one NpcModel, so the earlier
        // customer has to be gone.
        Click(GameObject.Find("UI Root/changeNpc"));
        EngineLoop.Run(0.1f);
        Click(GameObject.Find("UI Root/changeNpc"));
        EngineLoop.Run(0.1f);
        NpcModel model = Assert.Single(GameObject.Find("UI Root/Panel").GetComponentsInChildren<NpcModel>());
        Assert.Equal(Vector3.one * 100f, model.transform.localScale);

        Click(GameObject.Find("UI Root/changeCloth"));
        // The clothes choice is saved under the model's name plus "_No"; the test expects a value
        // from 1 to 3.
        Assert.InRange(PlayerPrefs.GetInt(model.GetModelNameStr() + "_No"), 1, 3);
    }

    [Fact]
    public void LevelBoardOfTheShopShowsTheProgressToTheNextLevelAndAFullBarAtTheTopLevel()
    {
        // The board has a progress bar, a level icon, a hidden full-level mark and hidden icons
        // for levels 2 to 5; the board shows the one for the next level.
        Prefab("UI/Game/P101_MainUI/Prefabs/NoticeBoardNextLevel", p =>
        {
            var bar = Add(p, "bar");
            Add(bar, "progress", typeof(UISprite));
            Add(bar, "num", typeof(UILabel));
            Add(p, "levelicon", typeof(UISprite));
            Add(p, "fullLevel").SetActive(false);
            Add(p, "@notice:nextlevel", typeof(UILabel));
            for (int n = 2; n <= 5; n++) Add(p, "level" + n).SetActive(false);
            Add(p, "OK", typeof(BoxCollider2D));
        }, typeof(BoardNextLevel));
        SceneManager.SceneTable["P101_Main"] = () =>
        {
            var layer = Add(UIRoot(), "LevelUILayer");
            foreach (var n in new[] { "icon", "progress", "star" }) Add(layer, n, typeof(UISprite));
            Add(layer, "num", typeof(UILabel));
            Add(layer, "P911_levelup", typeof(ParticleSystem));
            Add(layer, "bonus");
            Add(layer, "levelboard", typeof(BoxCollider2D));
            layer.AddComponent<LevelUI>();
        };
        const string Board = "UI Root/NoticeBoardNextLevel(Clone)/";
        // Level 2 with 3 level-ups done: the board should read "3/" plus the needed count, and the
        // bar fill should be 3 over that count (0.3 if 10 were needed).
        Gm.SetHouseLevel(2);
        Gm.SetLevelUpNum(3);
        LoadAndRun("P101_Main", 0.2f);
        Click(GameObject.Find("UI Root/LevelUILayer/levelboard"));
        EngineLoop.Run(0.5f);
        Assert.Equal("levelicon2", GameObject.Find(Board + "levelicon").GetComponent<UISprite>().spriteName);
        Assert.Equal("3/" + Gm.GetNeedLevelUpNum(), GameObject.Find(Board + "bar/num").GetComponent<UILabel>().text);
        Assert.Equal(3f / Gm.GetNeedLevelUpNum(), GameObject.Find(Board + "bar/progress").GetComponent<UISprite>().fillAmount, 4);
        // At level 2 the next-level icon shown is level3.
        Assert.NotNull(GameObject.Find(Board + "level3"));
        Click(GameObject.Find(Board + "OK"));
        EngineLoop.Run(0.5f);
        Assert.Null(GameObject.Find("UI Root/NoticeBoardNextLevel(Clone)"));

        // At the top level (5) there is no bar: "full level" replaces "next level".
        Gm.SetHouseLevel(5);
        // The same board, opened again, reads the new level; bar and label only have to be gone or
        // inactive, since Find ignores inactive objects.
        Click(GameObject.Find("UI Root/LevelUILayer/levelboard"));
        EngineLoop.Run(0.5f);
        Assert.Null(GameObject.Find(Board + "bar"));
        Assert.Null(GameObject.Find(Board + "@notice:nextlevel"));
        Assert.NotNull(GameObject.Find(Board + "fullLevel"));
    }

    [Fact]
    public void JumpyNumberClosesAFifthOfTheGapEachTickByAtLeastOneWithoutOvershooting()
    {
        // The label and its counter are built bare, without a prefab; the suffix is appended to
        // every number shown.
        var label = Add(null, "num", typeof(UILabel)).GetComponent<UILabel>();
        var jumpy = label.gameObject.AddComponent<JumpyNumber>();
        jumpy.SuffixStr = " pts";
        // One step shows the starting value, 0, with its suffix.
        EngineLoop.Step();
        Assert.Equal("0 pts", label.text);

        // The texts shown on the way to the target.
        System.Collections.Generic.List<string> RunTo(int target)
        {
            var shown = new System.Collections.Generic.List<string> { label.text };
            jumpy.ResultValue = target;
            // Up to 300 steps, recording a text only when it changes, so the list holds each
            // distinct value on the way; shown[^1] is the last one recorded.
            for (int i = 0; i < 300; i++) { EngineLoop.Step(); if (shown[^1] != label.text) shown.Add(label.text); }
            return shown;
        }
        var up = RunTo(100);
        // Each tick adds a fifth of the remaining gap, cut to a whole number: 0 + 100/5 = 20, 20 +
        // 80/5 = 36, 36 + 64/5 = 48.8 shown as 48, 48 + 52/5 = 58.4 shown as 58.
        Assert.Equal(new[] { "0 pts", "20 pts", "36 pts", "48 pts", "58 pts" }, up.GetRange(0, 5));
        Assert.Equal("100 pts", up[^1]);
        // t[..^4] strips the four-character " pts" suffix; no value on the way may pass the
        // target.
        Assert.All(up, t => Assert.InRange(int.Parse(t[..^4]), 0, 100));
        // Down by 3, a fifth of the gap is 0.6, which is under one, so every tick moves exactly
        // one: 99, 98, 97.
        Assert.Equal(new[] { "100 pts", "99 pts", "98 pts", "97 pts" }, RunTo(97));
    }
}
