// Recipes (job 5) and the match day (job 6) through their pages, built as their Unity scenes hold
// them; ShopKit (ShopDayTests.cs) builds the common parts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RecipeAndMatchTests : EngineTest
{
    /// <summary>
    /// Each test starts from ShopKit's shared scene parts and registers builders for the recipe,
    /// three match and poster scenes; a builder runs only when its scene is loaded.
    /// </summary>
    public RecipeAndMatchTests()
    {
        ShopKit.Common();
        SceneManager.SceneTable["P102_Main_Recipe"] = BuildP102;
        SceneManager.SceneTable["P103_Main_Match1"] = BuildP103;
        SceneManager.SceneTable["P105_Main_Match2"] = BuildP105;
        SceneManager.SceneTable["P106_Main_Match3"] = BuildP106;
        // The poster layer starts inactive; the test expects the page to show it and its ok button
        // to play PosterOut.
        SceneManager.SceneTable["P107_Main_Poster"] = () =>
        {
            ShopKit.UiRoot();
            var poster = ShopKit.N(null, "bgPanel/PosterLayer", typeof(Animator));
            ShopKit.N(poster, "text", typeof(UISprite)).GetComponent<UISprite>().spriteName = "posterok";
            ShopKit.N(poster, "ok", typeof(BoxCollider2D));
            poster.SetActive(false);
            ShopKit.Page<P107MainPoster>();
        };
    }

    /// The day's match: a cream cake wanted with colour 3, mold 2 and cream 5.
    static GameManager.MiniGameInfo MatchOfTheDay()
    {
        GameManager gm = GameManager.Instance;
        // The day is created first so GetDayInfo returns it; its drawn match and wishes are then
        // replaced so the tests know what is wanted.
        gm.AddOneDay(true);
        GameManager.DayInfo day = gm.GetDayInfo();
        day.matchGameNumber = PageNumber.P001;
        day.wantData = new Dictionary<PageNumber, int> { { PageNumber.P901, 3 }, { PageNumber.P903, 2 }, { PageNumber.P906, 5 } };
        gm.SetMiniGameNumber(PageNumber.P001);
        // The current game is set after the day, so the info returned is the match game's; callers
        // then set the player's choices on it before loading a match scene.
        GameManager.MiniGameInfo game = gm.GetCurrentMiniGameInfo();
        game.isMatch = true;
        return game;
    }

    static void BuildP105()
    {
        // Five cakes stand 300 apart, from x 0 to 1200, with every model waiting at x -400; the
        // match cake and its wish bubbles sit under the same "cakes" node, and the judge test
        // reads these positions.
        GameObject ui = ShopKit.UiRoot();
        var judge = ShopKit.N(ui, "judgeLayer", typeof(Animator));
        ShopKit.N(judge, "happy", typeof(BoxCollider2D)); ShopKit.N(judge, "unhappy", typeof(BoxCollider2D));
        ShopKit.N(null, "Camera2", typeof(Camera));
        var bg = ShopKit.N(null, "bgPanel");
        foreach (string n in ShopKit.Models) ShopKit.N(bg, "npcLayer/" + n).transform.position = new Vector3(-400, 0, 0);
        for (int i = 1; i <= 5; i++) ShopKit.N(bg, "cakes/cake" + i, typeof(UISprite)).transform.position = new Vector3(300 * (i - 1), 0, 0);
        var match = ShopKit.N(bg, "cakes/cakeMatch", typeof(UI2DSprite));
        var bubble = ShopKit.N(match, "matchbubble", typeof(Animator));
        // One bubble per wish, each with an icon and a "correct" mark that is shown only when that
        // wish was met.
        for (int i = 1; i <= 3; i++) { ShopKit.N(bubble, "bubble" + i + "/icon", typeof(UISprite)); ShopKit.N(bubble, "bubble" + i + "/correct"); }
        bubble.AddComponent<MatchBubble>();
        ShopKit.Page<P105Match2>();
    }

    static void BuildP102()
    {
        // Two recipe books of six pages, five boards each: book 1 draws board images with
        // UISprite, book 2 (opened by button_myrecipe) with UI2DSprite. Each board has new,
        // delete, none and showing marks, a name and a button collider.
        ShopKit.UiRoot();
        var layer = ShopKit.N(null, "bgPanel/RecipeLayer", typeof(Animator));
        foreach (string n in new[] { "button_myrecipe/new", "button_recipe/new", "button_makecake", "lockLayer/lock" }) ShopKit.N(layer, n, typeof(UISprite));
        for (int r = 1; r <= 2; r++)
            for (int i = 1; i <= 6; i++)
            {
                // Tag i opens page i of the same book; its "new" mark shows while that page holds
                // an unseen recipe.
                ShopKit.N(layer, "recipe" + r + "/taglayer" + r + "/tag" + i + "/new", typeof(UISprite));
                for (int b = 1; b <= 5; b++)
                {
                    string board = "recipe" + r + "/page" + i + "/board" + b;
                    ShopKit.N(layer, board + "/image", r == 1 ? typeof(UISprite) : typeof(UI2DSprite));
                    foreach (string n in new[] { "new", "delete", "none", "showing" }) ShopKit.N(layer, board + "/" + n);
                    ShopKit.N(layer, board + "/name", typeof(UILabel));
                    ShopKit.N(layer, board, typeof(BoxCollider2D), typeof(UIButton));
                }
            }
        ShopKit.Page<P102Recipe>();
    }

    static void BuildP103()
    {
        ShopKit.UiRoot();
        var bg = ShopKit.N(null, "bgPanel");
        // Each of the three seats holds a node per NPC model; the page fills the node of the judge
        // it seats there.
        for (int i = 1; i <= 3; i++) foreach (string n in ShopKit.Models) ShopKit.N(bg, "npcLayer/npcPos" + i + "/" + n);
        foreach (string n in new[] { "cakeicon1", "cakeicon2", "matchtext1In" }) ShopKit.N(bg, n, typeof(UISprite));
        ShopKit.Page<P103Match1>();
    }

    static void BuildP106()
    {
        GameObject ui = ShopKit.UiRoot();
        ShopKit.N(ui, "matchtext1n", typeof(UISprite));
        var bg = ShopKit.N(null, "bgPanel");
        for (int i = 1; i <= 3; i++) foreach (string n in ShopKit.Models) ShopKit.N(bg, "npcLayer/npcPos" + i + "/" + n);
        // Each plate has a cake position and a light that starts off; the winning plate's light
        // comes on later.
        for (int i = 1; i <= 3; i++) { ShopKit.N(bg, "plates/plate" + i + "/cakepos"); ShopKit.N(bg, "plates/plate" + i + "/lightLayer").SetActive(false); }
        var candy = ShopKit.N(bg, "candyLayer");
        ShopKit.N(candy, "medalSp", typeof(UISprite));
        ShopKit.N(candy, "candy", typeof(Spine.Unity.SkeletonAnimation));
        // The candy layer starts hidden and appears at the end, with or without the medal.
        candy.SetActive(false);
        ShopKit.Page<P106Match3>();
    }

    [Fact]
    public void RecipePagesShowTheUnlockedRecipesAndStartStartsThatCakesGame()
    {
        // One ingredient card per macaron recipe, each with a label that a locked card replaces
        // with "???".
        for (int no = 1; no <= 2; no++)
            ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/Ingredient/Ingredient_macaron" + no, p =>
            {
                ShopKit.N(p, "layer", typeof(Animator));
                ShopKit.N(p, "layer/cake", typeof(UISprite));
                ShopKit.N(p, "layer/close");
                ShopKit.N(p, "layer/@recipe:macaron" + no, typeof(UILabel)).GetComponent<UILabel>().text = "Macaron";
            });
        CakeBase.UnlockDefaultRecipe("Macaron", 1);   // made once: its recipe is open, and new
        SceneManager.LoadScene("P102_Main_Recipe");
        EngineLoop.Run(0.5f);
        Transform layer = GameObject.Find("bgPanel/RecipeLayer").transform;
        Assert.True(layer.Find("button_recipe/new").gameObject.activeSelf);
        Assert.True(layer.Find("recipe1/taglayer1/tag2/new").gameObject.activeSelf);
        ShopKit.Click(layer.Find("recipe1/taglayer1/tag3").gameObject);   // doll cake: not bought
        // A dessert that was not bought opens its page under the lock layer.
        Assert.True(layer.Find("lockLayer").gameObject.activeSelf);
        Assert.True(layer.Find("recipe1/page3").gameObject.activeSelf);
        ShopKit.Click(layer.Find("recipe1/taglayer1/tag2").gameObject);   // macaron
        Assert.False(layer.Find("lockLayer").gameObject.activeSelf);
        Assert.False(layer.Find("recipe1/page3").gameObject.activeSelf);
        Transform page = layer.Find("recipe1/page2");
        // Unlocked recipe 1: image in white, marked new; locked recipe 2: image blacked out and
        // named "???".
        Assert.Equal(Color.white, page.Find("board1/image").GetComponent<UISprite>().color);
        Assert.True(page.Find("board1/new").gameObject.activeSelf);
        Assert.Equal(Color.black, page.Find("board2/image").GetComponent<UISprite>().color);
        Assert.Equal("???", page.Find("board2/name").GetComponent<UILabel>().text);

        ShopKit.Click(page.Find("board1").gameObject);   // its ingredients; no longer new
        // The card opens under Screen_Center as a clone of the prefab for that recipe number.
        Transform card = GameObject.Find("UI Root/Screen_Center/Ingredient_macaron1(Clone)").transform;
        Assert.Equal("Macaron", card.Find("layer/@recipe:macaron1").GetComponent<UILabel>().text);
        Assert.False(page.Find("board1/new").gameObject.activeSelf);
        // Seeing the page's only new recipe clears the tag's mark as well.
        Assert.False(layer.Find("recipe1/taglayer1/tag2/new").gameObject.activeSelf);
        ShopKit.Click(card.Find("layer/close").gameObject);
        EngineLoop.Run(0.5f);
        // Unity's == treats a destroyed object as null, so this checks that closing destroyed the
        // card.
        Assert.True(card == null);
        ShopKit.Click(page.Find("board2").gameObject);   // locked: the card hides what it is
        card = GameObject.Find("UI Root/Screen_Center/Ingredient_macaron2(Clone)").transform;
        Assert.Equal(Color.black, card.Find("layer/cake").GetComponent<UISprite>().color);
        Assert.Equal("???", card.Find("layer/@recipe:macaron2").GetComponent<UILabel>().text);

        // Make cake starts the shown dessert (P002 here) with a fresh game: no model info, first
        // module P901, then P902 and P912.
        ShopKit.Click(layer.Find("button_makecake").gameObject);
        GameManager.MiniGameInfo game = GameManager.Instance.GetCurrentMiniGameInfo();
        Assert.Equal(PageNumber.P002, game.gameNumber);
        Assert.Null(GameManager.Instance.mCurrentModelInfo);
        Assert.Equal(PageNumber.P901, game.currentModuleNumber);
        Assert.Equal(new[] { PageNumber.P902, PageNumber.P912 }, game.leftModuleNumber.Take(2));
        // Three seconds covers the scene change into the first module.
        EngineLoop.Run(3f);
        Assert.Equal("P901_SeparateEgg", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DeletingASavedCakeOtherThanTheShownOneKeepsTheShownChoice()
    {
        // The delete confirmation is a plain PopupBoxBase with OK and Close.
        ShopKit.Prefab("UI/Game/P101_MainUI/Prefabs/NoticeBoard_deletecake", p => { ShopKit.N(p, "OK"); ShopKit.N(p, "Close"); }, typeof(PopupBoxBase));
        // Three saved cream cakes; slot 1 is the one chosen and shown.
        for (int slot = 1; slot <= 3; slot++) PlayerPrefs.SetInt("MyRecipe_CreamCake" + slot, 1);
        PlayerPrefs.SetInt("ChooseMadeCakeCreamCake", 1);
        SceneManager.LoadScene("P102_Main_Recipe");
        EngineLoop.Run(0.5f);
        Transform layer = GameObject.Find("bgPanel/RecipeLayer").transform;
        ShopKit.Click(layer.Find("button_myrecipe").gameObject);
        // Slot 2 first: deleting it keeps choice 1. Then slot 1, the chosen one: the choice drops
        // to 0.
        foreach (int slot in new[] { 2, 1 })
        {
            ShopKit.Click(layer.Find("recipe2/page1/board" + slot + "/delete").gameObject);
            ShopKit.Click(GameObject.Find("UI Root/Screen_Center/NoticeBoard_deletecake(Clone)/OK"));
            EngineLoop.Run(0.5f);
            Assert.False(CakeBase.HaveMyRecipe("CreamCake", slot));
            Assert.Equal(slot == 2 ? 1 : 0, PlayerPrefs.GetInt("ChooseMadeCakeCreamCake"));
        }
    }

    [Fact]
    public void MatchDayShowsThreeJudgesAndTheirWishesThenStartsTheMatchGame()
    {
        // Here the day's drawn match is kept; keys lists its wishes in dictionary order and is
        // matched to the judges by index.
        GameManager gm = GameManager.Instance;
        gm.AddOneDay(true);
        GameManager.DayInfo day = gm.GetDayInfo();
        List<PageNumber> keys = day.wantData.Keys.ToList();
        SceneManager.LoadScene("P103_Main_Match1");
        EngineLoop.Run(5.2f);   // the bubbles come one by one at 4, 4.5 and 5 s

        Transform npcLayer = GameObject.Find("bgPanel").transform.Find("npcLayer");
        for (int i = 0; i < 3; i++)
        {
            // Judge i sits at seat i+1 in its model's node, wearing the clothes number stored for
            // that model.
            Transform seat = npcLayer.Find("npcPos" + (i + 1) + "/" + NpcBase.GetModelNameStr(day.judgesName[i]));
            NpcModel judge = seat.GetComponentInChildren<NpcModel>();
            Assert.Equal(day.judgesName[i], judge.modelName);
            Assert.Equal(day.judgesClothNo[i], PlayerPrefs.GetInt(NpcBase.GetModelNameStr(day.judgesName[i]) + "_No"));
            GameBubble bubble = judge.GetComponentInChildren<GameBubble>();
            Assert.True(bubble.gameObject.activeSelf);
            Assert.Equal(gm.GetWantSpriteName(day.matchGameNumber, keys[i], day.wantData[keys[i]]), bubble.transform.Find("icon").GetComponent<UISprite>().spriteName);
        }
        // The three judges must be three different models.
        Assert.Equal(3, day.judgesName.Distinct().Count());
        // The cake icon's sprite is "commonGames0" followed by the game number as an integer.
        Assert.Equal("commonGames0" + (int)day.matchGameNumber, GameObject.Find("bgPanel").transform.Find("cakeicon1").GetComponent<UISprite>().spriteName);

        GameObject next = GameObject.Find("UI Root/Screen_TopRight/NextBtn/Next");
        // Next starts the match game with no customer; three seconds later the scene of its first
        // module is active.
        ShopKit.Click(next);
        GameManager.MiniGameInfo game = gm.GetCurrentMiniGameInfo();
        Assert.Equal(day.matchGameNumber, game.gameNumber);
        Assert.True(game.isMatch);
        Assert.Equal(NpcBase.ModelName.None, game.npcName);
        EngineLoop.Run(3f);
        Assert.Equal(gm.GetSceneName(game.currentModuleNumber), SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WishesMetPlaceTheCakeOnItsPlateAndGiveTheMedal()
    {
        // Two wishes met (colour 3, mold 2; not cream 5): second place, the cake on plate 2.
        GameManager.MiniGameInfo game = MatchOfTheDay();
        // Cake 4 is the one left out of the match. Cream info {1, 6} does not meet the cream 5
        // wish.
        game.matchRemovedCakeNo = 4;
        game.p901_colorFlourNo = 3;
        game.p903_shapeNoList.Add(2);
        game.p906_creamInfo.Add(new List<int> { 1, 6 });
        SceneManager.LoadScene("P106_Main_Match3");
        EngineLoop.Run(0.5f);
        Transform bg = GameObject.Find("bgPanel").transform;
        // matchTime counts wishes met: colour 3 and mold 2 match and cream does not, so 2, which
        // means plate 2 and medal2.
        Assert.Equal(2, game.matchTime);
        // The player's cake is the only UI2DSprite; the other plates show cream cake sprites other
        // than cake 4.
        Assert.NotNull(bg.Find("plates/plate2/cakepos").GetComponentInChildren<UI2DSprite>());
        foreach (int plate in new[] { 1, 3 })
        {
            UISprite other = bg.Find("plates/plate" + plate + "/cakepos").GetComponentInChildren<UISprite>();
            Assert.StartsWith("creamcake", other.spriteName);
            Assert.NotEqual("creamcake4", other.spriteName);
        }
        Assert.Equal("medal2", PlayerPrefs.GetString("LastMedal"));
        // The light on plate 2 comes on within the next three seconds, and the candy layer appears
        // a second after that.
        Assert.False(bg.Find("plates/plate2/lightLayer").gameObject.activeSelf);
        EngineLoop.Run(3f);
        Assert.True(bg.Find("plates/plate2/lightLayer").gameObject.activeSelf);
        EngineLoop.Run(1f);
        Assert.True(bg.Find("candyLayer").gameObject.activeSelf);

        // No wish met: no plate, no medal, and candy is angry at once.
        game.p901_colorFlourNo = 1;
        // Colour 1 and no mold, with cream still not 5: no wish is met.
        game.p903_shapeNoList.Clear();
        SceneManager.LoadScene("P106_Main_Match3");
        EngineLoop.Run(3.5f);
        bg = GameObject.Find("bgPanel").transform;
        Assert.Equal(0, game.matchTime);
        Assert.Null(bg.GetComponentInChildren<UI2DSprite>());
        // "none" is returned only for a missing key, so "" shows the medal key was rewritten to
        // empty, replacing the earlier medal2.
        Assert.Equal("", PlayerPrefs.GetString("LastMedal", "none"));
        Transform candy = bg.Find("candyLayer");
        Assert.True(candy.gameObject.activeSelf);
        Assert.False(candy.Find("medalSp").gameObject.activeSelf);
        // Track 0 of the Spine state must be playing the angry animation.
        Assert.Equal("aniAngry", candy.Find("candy").GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).animation.name);
    }

    [Fact]
    public void JudgeTastesTheFiveCakesAndTheMatchCakeShowsTheWishesMet()
    {
        GameManager.MiniGameInfo game = MatchOfTheDay();
        game.p901_colorFlourNo = 3;                // colour met; mold and cream not
        SceneManager.LoadScene("P105_Main_Match2");
        EngineLoop.Run(0.2f);
        Transform bg = GameObject.Find("bgPanel").transform, bubble = bg.Find("cakes/cakeMatch/matchbubble");
        Assert.True(bubble.Find("bubble1/correct").gameObject.activeSelf);
        Assert.False(bubble.Find("bubble2/correct").gameObject.activeSelf);
        // The unmet mold wish still shows its icon, "mold_creamcake2" for mold 2.
        Assert.Equal("mold_creamcake2", bubble.Find("bubble2/icon").GetComponent<UISprite>().spriteName);
        // Exactly one of the five cakes is hidden; the match cake stands at the same x in its
        // place.
        int matchSlot = Enumerable.Range(1, 5).Single(i => !bg.Find("cakes/cake" + i).gameObject.activeSelf);
        Assert.Equal(bg.Find("cakes/cake" + matchSlot).position.x, bg.Find("cakes/cakeMatch").position.x);

        Animator face = GameObject.Find("UI Root/judgeLayer").GetComponent<Animator>();
        Transform judge = UnityEngine.Object.FindObjectOfType<NpcModel>().transform;
        for (int cake = 1; cake <= 5; cake++)
        {
            // Before each verdict, wait up to 150 frames for the face board to come in.
            for (int f = 0; f < 150 && !face.GetCurrentAnimatorStateInfo(0).IsName("FaceBoardIn"); f++) EngineLoop.Step();
            Assert.True(face.GetCurrentAnimatorStateInfo(0).IsName("FaceBoardIn"));   // after eating, the board asks
            // The judge eats standing 200 left of each cake: x -200 for cake 1 at 0, and 1000 for
            // cake 5 at 1200.
            Assert.Equal(300 * (cake - 1) - 200, judge.position.x, 1);
            // The wish bubbles come in only at the match cake's slot.
            Assert.Equal(cake == matchSlot, bubble.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("MatchBubbleIn"));
            // Odd cakes get happy and even cakes unhappy; cake 5 is odd, so the loop ends on
            // FaceBoardHappy.
            ShopKit.Click(GameObject.Find("UI Root/judgeLayer/" + (cake % 2 == 0 ? "unhappy" : "happy")));
        }
        Assert.True(face.GetCurrentAnimatorStateInfo(0).IsName("FaceBoardHappy"));
        // 1.2 s of the happy face, then 3 s for the scene change into P106.
        EngineLoop.Run(1.2f + 3f);
        Assert.Equal("P106_Main_Match3", SceneManager.GetActiveScene().name);
        // The page records which of the five cakes is left out of the final.
        Assert.InRange(game.matchRemovedCakeNo, 1, 5);
    }

    [Fact]
    public void PosterOkGoesToTheShop()
    {
        SceneManager.LoadScene("P107_Main_Poster");
        EngineLoop.Run(0.3f);
        GameObject poster = GameObject.Find("bgPanel/PosterLayer");
        Assert.NotNull(poster);
        ShopKit.Click(poster.transform.Find("ok").gameObject);
        Assert.True(poster.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PosterOut"));
        // 0.5 s for PosterOut, then 3 s for the scene change into the shop.
        EngineLoop.Run(0.5f + 3f);
        Assert.Equal("P101_Main", SceneManager.GetActiveScene().name);
    }
}
