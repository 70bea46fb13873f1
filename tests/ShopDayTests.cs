// The shop day (job 4) through its screens: P101_Main built as its Unity scene holds it, the
// prefabs it instantiates built as the project's assets hold them (Resources.Table).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// Scene and prefab builders shared by the shop, recipe and match tests.
static class ShopKit
{
    /// <summary>
    /// The customer model names: each is parsed case-insensitively into NpcBase.ModelName at 246
    /// and also names a Spine prefab and a child under NpcWantLayer's model node.
    /// </summary>
    public static readonly string[] Models = { "alien", "boy", "dragon", "primitive", "vampire", "wolf", "zombie" };

    /// The child at path under parent (made when missing), with the given components.
    public static GameObject N(GameObject parent, string path, params Type[] comps)
    {
        // With a null parent the first segment is never looked up, so each call makes a new root
        // object; under a parent, existing children are reused.
        Transform t = parent != null ? parent.transform : null;
        foreach (string part in path.Split('/'))
        {
            // Transform.Find reuses a child made by an earlier call, so ShopFront made for shop1
            // is the same one later used for shop2 through shop5.
            Transform c = t != null ? t.Find(part) : null;
            if (c == null)
            {
                var g = new GameObject(part);
                // SetParent with false keeps the new object's local values, so it starts at the
                // parent's origin.
                if (t != null) g.transform.SetParent(t, false);
                c = g.transform;
            }
            t = c;
        }
        // A component is added only when missing, so calling N again on an existing path (as at
        // 341 for carLeft) returns the object without duplicating components.
        foreach (Type ty in comps) if (t.gameObject.GetComponent(ty) == null) t.gameObject.AddComponent(ty);
        return t.gameObject;
    }

    /// <summary>
    /// The build action runs at once on the new root under SceneKit's inactive holder, and the root
    /// is registered in Resources.Table under the full path.
    /// </summary>
    public static GameObject Prefab(string path, Action<GameObject> build, params Type[] comps) => SceneKit.Prefab(path, build, comps);

    /// What every page's PBase instantiates, and the customers' Spine prefabs (the loading scenes are the host's).
    public static void Common()
    {
        Prefab("UI/Base/Perfabs/PopupMenu", null, typeof(PopupMenu));
        Prefab("UI/Base/Perfabs/Snapshot", null, typeof(Snapshot));
        Prefab("UI/Base/Perfabs/CaptureFlash", null);
        Prefab("UI/Base/Perfabs/SnapshotWaterMark", p => N(p, "WatermarkIcon", typeof(UISprite)));
        Prefab("UI/Base/Perfabs/NextBtn", p => N(p, "Next", typeof(BoxCollider2D), typeof(UIButton)));
        Prefab("UI/Base/Perfabs/BackAndCamera", p => { N(p, "Back", typeof(UIButton)); N(p, "Camera", typeof(UIButton)); });
        foreach (string name in Models)
        {
            // Parsed before Prefab is called, so a name with no matching enum member throws here.
            var model = (NpcBase.ModelName)Enum.Parse(typeof(NpcBase.ModelName), name, true);
            Prefab("Spine/npc/Perfabs/" + name + "Animation", p =>
            {
                N(p, "bubble01"); N(p, "bubble02");
                p.AddComponent<Spine.Unity.SkeletonAnimation>();
                p.AddComponent<NpcModel>().modelName = model;
            });
        }
        Prefab("Particles/heartfly", null, typeof(ParticleSystem));
        // The bubble prefab has the same icon, lock and birthday children as the scene's junk and
        // candy bubbles built at 357.
        Prefab("UI/Game/P101_MainUI/Prefabs/bubble", p => { N(p, "icon", typeof(UISprite)); N(p, "lock"); N(p, "birthday"); }, typeof(Animator), typeof(GameBubble));
    }

    /// The UI Root with its camera and anchors, as every page's scene holds it (the host's).
    public static GameObject UiRoot() => Host.UIRoot();

    /// The page script on the object named PBase, added last as the scene awakens it.
    public static T Page<T>() where T : Component => new GameObject("PBase").AddComponent<T>();

    /// <summary>
    /// Sends OnClick to the object through UICamera.Notify, as SceneKit.Click does.
    /// </summary>
    public static void Click(GameObject go) => SceneKit.Click(go);
}

public class ShopDayTests : EngineTest
{
    /// <summary>
    /// Looked up on each access, so after a reload it returns the new scene's bgPanel.
    /// </summary>
    static GameObject Bg => GameObject.Find("bgPanel");

    public ShopDayTests()
    {
        // xUnit makes a new instance for each test, so these prefabs and the scene builder are
        // registered again before every test.
        ShopKit.Common();
        // Loading P101_Main builds the scene with BuildP101 instead of a scene file.
        SceneManager.SceneTable["P101_Main"] = BuildP101;
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/MenuLayer", p =>
        {
            // Buttons are numbered as page numbers: the first test finds "button" +
            // (int)pageNumber. Each lock starts hidden.
            for (int i = 1; i <= 6; i++) { ShopKit.N(p, "button" + i + "/P101_menuflash"); ShopKit.N(p, "button" + i + "/lock").SetActive(false); }
            ShopKit.N(p, "close"); ShopKit.N(p, "out");
        }, typeof(Animator), typeof(P101Menu));
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/NpcWantLayer", p =>
        {
            // One child per model, so the wish layer can show the asking customer under
            // model/<name> (checked at 419).
            foreach (string n in ShopKit.Models) ShopKit.N(p, "model/" + n);
            ShopKit.N(p, "icon", typeof(UISprite)); ShopKit.N(p, "mask", typeof(BoxCollider2D));
        }, typeof(Animator), typeof(NpcWantLayer));
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/LevelupLayer", p =>
        {
            foreach (string n in new[] { "progress", "star", "houseicon", "text" }) ShopKit.N(p, n, typeof(UISprite));
            // One mark for each house level from 2 to 5.
            for (int t = 2; t <= 5; t++) ShopKit.N(p, "level" + t);
            ShopKit.N(p, "mask");
        }, typeof(Animator), typeof(LevelupLayer));
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/DecoUILayer_decoboard1", p =>
        {
            for (int i = 1; i <= 7; i++)
            {
                // The image child is made first, which also creates icon without components; the
                // next call then adds UISprite to that same icon.
                ShopKit.N(p, "Table/icon" + i + "/image", typeof(UISprite));
                ShopKit.N(p, "Table/icon" + i, typeof(UISprite));
                ShopKit.N(p, "Table/icon" + i + "/price/num", typeof(UILabel));
            }
        }, typeof(Animator), typeof(P101DecoBoard));
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/SmallNotice_Needheart", null, typeof(NeedHeart));
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/ChangedayLayer", p => ShopKit.N(p, "bonusday", typeof(UISprite)), typeof(Animator), typeof(ChangeDayBoard));
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/CalendarLayer", p =>
        {
            // Two calendar pages, each with four season headers, nine dates and its arrows and
            // start button; date9 carries the match-day mark checked at 542.
            for (int c = 1; c <= 2; c++)
            {
                var page = ShopKit.N(p, "calendar" + c);
                foreach (string season in new[] { "spring", "summer", "autumn", "winter" })
                {
                    ShopKit.N(page, "calendar_" + season);
                    ShopKit.N(page, "labels/@calendar:" + season, typeof(UILabel));
                }
                for (int t = 1; t <= 9; t++)
                {
                    ShopKit.N(page, "date" + t + "/birthday/npc", typeof(UISprite));
                    foreach (string n in new[] { "bonusday", "matchday", "dayarrow" }) ShopKit.N(page, "date" + t + "/" + n);
                    ShopKit.N(page, "date" + t, typeof(UISprite));
                }
                foreach (string n in new[] { "leftarrow", "rightarrow", "start" }) ShopKit.N(page, n);
            }
        }, typeof(Animator), typeof(P101Calender));
        // Not the first entry of the day, so the shop opens without the calendar; the calendar
        // test sets this back to true.
        GameManager.Instance.GetDayInfo().isFirstInMain = false;
        PlayerPrefs.SetInt("firstFinishGame", 2);   // a player who has made cakes: the shop's UI shows
    }

    /// P101_Main as the Unity scene holds it: the shop behind (bgPanel) and its UI (UI Root).
    static void BuildP101()
    {
        GameObject ui = ShopKit.UiRoot();
        // A root object separate from the UI Root; Bg finds it by this name.
        var bg = ShopKit.N(null, "bgPanel");
        ShopKit.N(bg, "CameraBack", typeof(Camera));
        for (int i = 1; i <= 5; i++)
        {
            ShopKit.N(bg, "ShopFront/shop" + i + "/cakeshop", typeof(UI2DSprite));
            ShopKit.N(bg, "ShopFront/shop" + i + "/sign", typeof(UI2DSprite));
            ShopKit.N(bg, "ShopFront/shop" + i + "/signFrontLayer/signB", typeof(UI2DSprite));
        }
        foreach (string n in new[] { "nightMask", "nightMaskUp" }) ShopKit.N(bg, n, typeof(SpriteRenderer));
        foreach (string n in new[] { "light1", "light2", "bg", "floor", "tableLayer/table1", "tableLayer/table2", "tableLayer/chair1", "tableLayer/chair2" })
            ShopKit.N(bg, n, typeof(UI2DSprite));
        foreach (string n in new[] { "sun", "moon", "carLeft", "carRight", "pasterLayer", "windowsbubble", "posterbubble" }) ShopKit.N(bg, n);
        // The cars start 900 units to each side of the centre.
        ShopKit.N(bg, "carLeft").transform.localPosition = new Vector3(-900, -300, 0);
        ShopKit.N(bg, "carRight").transform.localPosition = new Vector3(900, -300, 0);
        foreach (string n in new[] { "P101_spring", "P101_summer", "P101_autumn", "P101_winter", "P101_rain", "P101_ribbon" }) ShopKit.N(bg, "particle/" + n);
        ShopKit.N(bg, "postPic", typeof(UITexture));
        foreach (string n in new[] { "car", "metal" }) ShopKit.N(bg, n, typeof(UISprite));
        // One cake sprite per CakeType from 1 to 6, named by CakeBase.GetCakeName in lower case.
        for (int i = 1; i <= 6; i++) ShopKit.N(bg, "cakes/" + CakeBase.GetCakeName((CakeBase.CakeType)i).ToLower(), typeof(UISprite));
        for (int s = 1; s <= 2; s++)
        {
            // Seat 1 is on the left (-1), seat 2 on the right (+1). A customer goes from start
            // (700) through middle (500) to table (400), so table2NpcPos sits at (400, -200, 0),
            // 300 units from its start.
            float side = s == 1 ? -1 : 1;
            ShopKit.N(bg, "shopLayer/start" + s + "NpcPos").transform.localPosition = new Vector3(side * 700, -200, 0);
            ShopKit.N(bg, "shopLayer/middle" + s + "NpcPos").transform.localPosition = new Vector3(side * 500, -200, 0);
            ShopKit.N(bg, "shopLayer/table" + s + "NpcPos").transform.localPosition = new Vector3(side * 400, -200, 0);
        }
        ShopKit.N(bg, "shopLayer/npcLayer");
        // Select is lazy; ToArray builds all three bubbles now so GameBubble can be added to them
        // later at 379.
        var bubbles = new[] { "junk1/bubble", "junk2/bubble", "candyOut/candyBubble" }.Select(path =>
        {
            ShopKit.N(bg, path + "/icon", typeof(UISprite)); ShopKit.N(bg, path + "/lock"); ShopKit.N(bg, path + "/birthday");
            return ShopKit.N(bg, path, typeof(Animator));
        }).ToArray();
        ShopKit.N(bg, "candyOut", typeof(Spine.Unity.SkeletonAnimation));

        var uiLayer = ShopKit.N(ui, "UiLayer");
        ShopKit.N(uiLayer, "recipe_button/point"); ShopKit.N(uiLayer, "build_button/point"); ShopKit.N(uiLayer, "changeDayButton");
        var level = ShopKit.N(uiLayer, "LevelUILayer");
        foreach (string n in new[] { "icon", "bonus", "levelboard" }) ShopKit.N(level, n);
        foreach (string n in new[] { "progress", "star" }) ShopKit.N(level, n, typeof(UISprite));
        ShopKit.N(level, "num", typeof(UILabel));
        ShopKit.N(level, "P911_levelup", typeof(ParticleSystem));
        level.AddComponent<LevelUI>();

        // The deco layer starts hidden; the build button shows it (checked at 485).
        var deco = ShopKit.N(ui, "Screen_Center/DecoUILayer", typeof(Animator));
        deco.SetActive(false);
        ShopKit.N(deco, "Back", typeof(BoxCollider2D));
        ShopKit.N(deco, "heart/num", typeof(UILabel));
        foreach (string n in new[] { "btn_table1", "btn_table2", "btn_floor", "btn_sign", "btn_house" }) ShopKit.N(deco, "fixtures/" + n, typeof(BoxCollider2D), typeof(UIButtonScale));
        foreach (string n in new[] { "mask", "posterbubble", "windowsbubble" }) ShopKit.N(deco, n);
        deco.AddComponent<P101DecoUI>();

        foreach (var b in bubbles) b.AddComponent<GameBubble>();
        // The page script is added last, after every object it looks up exists.
        ShopKit.Page<P101Main>();
    }

    [Fact]
    public void SeatedCustomerShowsItsGameAndTheMenuStartsItsFirstStep()
    {
        GameManager gm = GameManager.Instance;
        SceneManager.LoadScene("P101_Main");
        EngineLoop.Run(3f);   // the first customer comes at once and walks 300 units at 150 a second

        // Exactly one customer has come after three seconds.
        GameManager.ModelInfo info = Assert.Single(gm.mCurrentModelInfoList);
        Assert.Equal(GameManager.ModelState.Sit, info.modelState);
        P101Npc npc = UnityEngine.Object.FindObjectOfType<P101Npc>();
        // A seated customer stands at its seat's table position.
        Assert.Equal(GameObject.Find("bgPanel").transform.Find("shopLayer/table" + info.sitNo + "NpcPos").localPosition, npc.transform.localPosition);
        GameBubble bubble = npc.GetComponentInChildren<GameBubble>();
        Assert.True(bubble.gameObject.activeInHierarchy);
        // The icon names the customer's game by page number, e.g. page 3 gives "commonGames03".
        Assert.Equal("commonGames0" + (int)info.pageNumber, bubble.transform.Find("icon").GetComponent<UISprite>().spriteName);

        ShopKit.Click(npc.gameObject);
        P101Menu menu = UnityEngine.Object.FindObjectOfType<P101Menu>();
        Assert.Same(info, gm.mCurrentModelInfo);
        // The flashing button is the one for the customer's game.
        GameObject button = menu.transform.Find("button" + (int)info.pageNumber).gameObject;
        Assert.True(button.transform.Find("P101_menuflash").gameObject.activeSelf);

        ShopKit.Click(button);
        GameManager.MiniGameInfo game = gm.GetCurrentMiniGameInfo();
        Assert.Equal(info.pageNumber, game.gameNumber);
        Assert.Equal(info.modelName, game.npcName);
        PageNumber first = game.currentModuleNumber;
        // The first module is P916 for P004 games and P901 for all others.
        Assert.Equal(info.pageNumber == PageNumber.P004 ? PageNumber.P916 : PageNumber.P901, first);
        EngineLoop.Run(3f);
        Assert.Equal(gm.GetSceneName(first), SceneManager.GetActiveScene().name);

        // The step the customer asked for shows its wish: the customer and the wanted item.
        PageNumber wanted = info.wantDataDic.Keys.Single();
        while (game.currentModuleNumber != wanted) gm.GetNextModule();
        // Called once the current module is the wanted one, so the layer shows that module's wish.
        NpcWantLayer.ShowNpcWant();
        NpcWantLayer layer = UnityEngine.Object.FindObjectOfType<NpcWantLayer>();
        Assert.Equal(gm.GetWantSpriteName(info.pageNumber, wanted, info.wantDataDic[wanted]), layer.transform.Find("icon").GetComponent<UISprite>().spriteName);
        Assert.NotNull(layer.transform.Find("model/" + NpcBase.GetModelNameStr(info.modelName)).GetComponentInChildren<NpcModel>());
    }

    [Fact]
    public void ServedCustomerLeavesAndHeartsReachingTheCountRaiseTheHouse()
    {
        GameManager gm = GameManager.Instance;   // a first launch gives 8 hearts
        gm.SetLevelUpNum(8);                     // level 2 needs 10
        SceneManager.LoadScene("P101_Main");
        EngineLoop.Run(0.5f);
        Transform bar = GameObject.Find("UI Root").transform.Find("UiLayer/LevelUILayer");
        // 8 hearts of the 10 needed fill the bar to 0.8.
        Assert.Equal(0.8f, bar.Find("progress").GetComponent<UISprite>().fillAmount, 3);

        // A wanted cake pays 3 hearts (P911Eating's rule); each one counts when it lands on the bar.
        float fly = bar.GetComponent<LevelUI>().AddHeart(Vector3.zero, 3);
        // After 0.95 seconds only the first of the three hearts has landed: 8 + 1 = 9.
        EngineLoop.Run(0.95f);
        Assert.Equal(9, gm.GetHeartNum());
        EngineLoop.Run(fly);
        // All three have landed: 8 + 3 = 11.
        Assert.Equal(11, gm.GetHeartNum());
        Assert.Equal(11, gm.GetLevelUpNum());
        Assert.Equal("11", bar.Find("num").GetComponent<UILabel>().text);
        Assert.True(bar.Find("P911_levelup").GetComponent<ParticleSystem>().isPlaying);
        // The house is still level 1; the raise is played on the next entry.
        Assert.Equal(1, gm.GetHouseLevel());

        // The eating step's end for the customer served: finished, one cake more today.
        GameManager.ModelInfo served = Assert.Single(gm.mCurrentModelInfoList);
        Assert.Equal(GameManager.ModelState.Sit, served.modelState);
        gm.mCurrentModelInfo = served;
        served.modelState = GameManager.ModelState.Finish;
        // Marks the seated customer as finished before the scene is entered again.
        gm.FinishGame();

        // The next entry plays the level-up, saved at once; the served customer walks out meanwhile
        // and new ones wait for its end.
        SceneManager.LoadScene("P101_Main");
        EngineLoop.Run(0.5f);
        LevelupLayer layer = UnityEngine.Object.FindObjectOfType<LevelupLayer>();
        // Level 2 takes 10 of the 11 hearts counted toward it, leaving 1.
        Assert.Equal(2, gm.GetHouseLevel());
        Assert.Equal(1, gm.GetLevelUpNum());
        Assert.Equal("houseicon2", layer.transform.Find("houseicon").GetComponent<UISprite>().spriteName);
        // The served customer is walking out while the level-up shows.
        Assert.Equal(GameManager.ModelState.Out, served.modelState);
        EngineLoop.Run(2f);
        // After two seconds the customer has left and no new one has come, since new ones wait for
        // the level-up's end.
        Assert.Empty(gm.mCurrentModelInfoList);
        Assert.Null(gm.mCurrentModelInfo);
        Assert.Null(UnityEngine.Object.FindObjectOfType<P101Npc>());

        layer.OnLevelUpFinish();   // the event at the end of its out animation
        EngineLoop.Run(0.2f);
        // The layer destroys itself after its finish event.
        Assert.True(layer == null);
        Assert.Equal(2, P101DecoBoard.GetCurrentChooseDeco("house"));
        Transform front = Bg.transform.Find("ShopFront");
        // The house choice is now 2, so shop2's front shows and shop1's is hidden.
        Assert.True(front.Find("shop2").gameObject.activeSelf);
        Assert.False(front.Find("shop1").gameObject.activeSelf);
        Assert.NotSame(served, Assert.Single(gm.mCurrentModelInfoList));   // the next customer comes
    }

    [Fact]
    public void DecoBoughtWithHeartsIsChosenAndKept()
    {
        var floor2 = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        // The floor sprite the shop loads when floor 2 is chosen.
        Resources.Table["UI/Game/P101_Main/ground/floor2"] = floor2;
        GameManager gm = GameManager.Instance;
        SceneManager.LoadScene("P101_Main");
        EngineLoop.Run(0.5f);
        Transform ui = GameObject.Find("UI Root").transform;
        ShopKit.Click(ui.Find("UiLayer/build_button").gameObject);
        Transform deco = ui.Find("Screen_Center/DecoUILayer");
        Assert.True(deco.gameObject.activeSelf);
        UILabel hearts = deco.Find("heart/num").GetComponent<UILabel>();
        // A first launch gives 8 hearts.
        Assert.Equal("8", hearts.text);

        ShopKit.Click(deco.Find("fixtures/btn_floor").gameObject);
        Transform table = UnityEngine.Object.FindObjectOfType<P101DecoBoard>().transform.Find("Table");
        Transform icon2 = table.Find("icon2"), icon7 = table.Find("icon7");
        // Floor 1 is the current choice, so it shows the chosen board and no price.
        Assert.Equal("decoIconboard2", table.Find("icon1").GetComponent<UISprite>().spriteName);
        Assert.False(table.Find("icon1/price").gameObject.activeSelf);
        Assert.Equal("3", icon2.Find("price/num").GetComponent<UILabel>().text);
        // A price the player cannot pay is drawn gray.
        Assert.Equal(Color.gray, icon7.Find("price/num").GetComponent<UILabel>().color);

        ShopKit.Click(icon7.gameObject);   // 23 hearts: too dear
        Assert.NotNull(GameObject.Find("UI Root/Screen_Center/SmallNotice_Needheart"));
        Assert.Equal(8, gm.GetHeartNum());
        // The refusal shows the need-heart notice and takes no hearts.
        Assert.False(P101DecoBoard.IsUnlockDeco("floor", 7));

        ShopKit.Click(icon2.gameObject);
        // Buying floor 2 takes its price: 8 - 3 = 5.
        Assert.Equal(5, gm.GetHeartNum());
        Assert.Equal("5", hearts.text);
        Assert.True(P101DecoBoard.IsUnlockDeco("floor", 2));
        // The choice is saved in PlayerPrefs under the ChooseDecoNo key for floor.
        Assert.Equal(2, PlayerPrefs.GetInt("ChooseDecoNofloor"));
        Assert.Equal("decoIconboard2", icon2.GetComponent<UISprite>().spriteName);
        Assert.False(icon2.Find("price").gameObject.activeSelf);
        // The background floor switches to the sprite registered at 478.
        Assert.Same(floor2, Bg.transform.Find("floor").GetComponent<UI2DSprite>().sprite2D);

        // Kept: the next entry draws the chosen floor, and choosing it back again is free.
        SceneManager.LoadScene("P101_Main");
        EngineLoop.Run(0.5f);
        Assert.Same(floor2, Bg.transform.Find("floor").GetComponent<UI2DSprite>().sprite2D);
        ui = GameObject.Find("UI Root").transform;
        ShopKit.Click(ui.Find("UiLayer/build_button").gameObject);
        ShopKit.Click(ui.Find("Screen_Center/DecoUILayer/fixtures/btn_floor").gameObject);
        table = UnityEngine.Object.FindObjectOfType<P101DecoBoard>().transform.Find("Table");
        ShopKit.Click(table.Find("icon1").gameObject);
        // Going back to floor 1 and then to the bought floor 2 leaves the hearts at 5.
        Assert.Equal(1, P101DecoBoard.GetCurrentChooseDeco("floor"));
        ShopKit.Click(table.Find("icon2").gameObject);
        Assert.Equal(2, P101DecoBoard.GetCurrentChooseDeco("floor"));
        Assert.Equal(5, gm.GetHeartNum());
    }

    [Fact]
    public void FirstEntryOfTheDayShowsTheCalendarAndOpensTheShopWhenItCloses()
    {
        GameManager gm = GameManager.Instance;
        gm.GetDayInfo().isFirstInMain = true;      // day 1 of spring, first entry
        DailyBonusLayer.CheckCanShowDaily();       // today's bonus already taken
        SceneManager.LoadScene("P101_Main");
        EngineLoop.Run(0.5f);
        Transform ui = GameObject.Find("UI Root").transform;
        P101Calender calendar = UnityEngine.Object.FindObjectOfType<P101Calender>();
        Transform page = calendar.transform.Find("calendar1");
        Assert.True(page.Find("calendar_spring").gameObject.activeSelf);
        Assert.False(page.Find("calendar_summer").gameObject.activeSelf);
        // Today (date1) is drawn as calendarDate2 with the arrow; the next day uses calendarDate3.
        Assert.Equal("calendarDate2", page.Find("date1").GetComponent<UISprite>().spriteName);
        Assert.True(page.Find("date1/dayarrow").gameObject.activeSelf);
        Assert.Equal("calendarDate3", page.Find("date2").GetComponent<UISprite>().spriteName);
        Assert.True(page.Find("date9/matchday").gameObject.activeSelf);
        // While the calendar shows, the shop UI is hidden and no customer comes.
        Assert.False(ui.Find("UiLayer").gameObject.activeSelf);
        Assert.Empty(gm.mCurrentModelInfoList);

        ShopKit.Click(page.Find("start").gameObject);
        // The start button plays CalendarOut; the calendar is only removed at that animation's end
        // event.
        Assert.True(calendar.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CalendarOut"));
        calendar.CalendarOutFinish();               // the event at the end of CalendarOut
        EngineLoop.Run(2.5f);                       // the calendar hides, the camera comes down
        Assert.True(calendar == null);
        // The shop camera returns to the centre after the calendar closes.
        Assert.Equal(Vector3.zero, Bg.transform.Find("CameraBack").localPosition);
        ChangeDayBoard board = UnityEngine.Object.FindObjectOfType<ChangeDayBoard>();
        Assert.True(board.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Changeday_Open"));
        // The shop stays empty until the change-day board finishes opening.
        Assert.Empty(gm.mCurrentModelInfoList);

        board.FinishOpen();                         // the event at the end of its opening
        EngineLoop.Run(0.2f);
        // Opening the shop clears the first-entry flag, shows the UI and lets the first customer
        // come.
        Assert.False(gm.GetDayInfo().isFirstInMain);
        Assert.True(ui.Find("UiLayer").gameObject.activeSelf);
        Assert.Single(gm.mCurrentModelInfoList);
    }

    [Fact]
    public void ChangingDayClosesTheShopAndTheNextDayOpensOnTheMatch()
    {
        GameManager gm = GameManager.Instance;
        PlayerPrefs.SetInt("Day", 7);
        // Day 7 saved, then one day added, gives day 8.
        gm.AddOneDay();                            // day 8 of spring; day 9 is a match day
        gm.GetDayInfo().isFirstInMain = false;
        SceneManager.LoadScene("P101_Main");
        EngineLoop.Run(0.5f);
        Assert.Single(gm.mCurrentModelInfoList);

        ShopKit.Click(GameObject.Find("UI Root").transform.Find("UiLayer/changeDayButton").gameObject);
        // Changing the day brings on the night at once.
        Assert.True(Bg.transform.Find("nightMask").gameObject.activeSelf);
        Assert.True(Bg.transform.Find("moon").gameObject.activeSelf);
        EngineLoop.Run(6f);                        // the night falls, the shop closes: no one else comes
        // The customer already present stays, and no new one comes while the shop closes.
        Assert.Single(gm.mCurrentModelInfoList);
        ChangeDayBoard board = UnityEngine.Object.FindObjectOfType<ChangeDayBoard>();
        Assert.True(board.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Changeday_Close"));

        board.FinishClose();                       // the event at the end of its closing
        // Closing moves to day 9, the match day, and clears the customers.
        Assert.Equal(9, gm.GetCurrentDay());
        Assert.True(gm.GetDayInfo().isMatchDay);
        Assert.Empty(gm.mCurrentModelInfoList);
        EngineLoop.Run(2.2f + 3f);                 // the camera goes up, then the next scene loads
        // A match day opens on the first match scene instead of the shop.
        Assert.Equal("P103_Main_Match1", SceneManager.GetActiveScene().name);
    }
}
