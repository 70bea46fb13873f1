// Making a dessert (job 7): the dessert scene on GameBase (photo, recipe unlock, next module), the
// steps' choices written to MiniGameInfo, the eating step. The scenes and the prefabs they load are
// built here as the Unity project holds them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using static SceneKit;

/// <summary>
/// Every test here follows the same pattern. It registers factory lambdas in
/// SceneManager.SceneTable that rebuild a scene's objects under the names the game scripts look up.
/// NewGame sets the MiniGameInfo's dessert and starting module. LoadAndRun then loads the scene.
/// Touches are sent with UICamera.Notify, and time passes with EngineLoop.Run. The tests assert on
/// the info's saved choices, on GameObject.Find results and on the active scene's name.
/// </summary>
public class DessertTests : EngineTest
{
    // ---- the cream cake scene (P001): photo at P910, recipe unlock, next module P911
    static void RegisterCreamCakeScene()
    {
        // The lambda is only stored here and runs when the scene is loaded. The key must equal the
        // name passed to LoadAndRun, so a test that photographs twice gets the scene built twice.
        SceneManager.SceneTable["P001_Creamcake"] = () =>
        {
            GameObject root = PageBase();
            // The cake prefab carries CreamCake. The scene places its instance under
            // bgPanel/cakePos, which is where the tests later take GetChild(0) to reach the cake
            // and its dishshadow.
            Prefab("UI/Game/Cake/CreamCake/Prefabs/Final_CreamCake", cake =>
            {
                var layers = Add(cake, "CakeLayer", typeof(UIPanel));
                // There are three layers, each with four cake pieces and one cream texture, one
                // layer for each of the three entries PhotoCreamCake puts in p903_shapeNoList and
                // p906_creamInfo.
                for (int i = 1; i <= 3; i++)
                {
                    var layer = Add(layers, "CreamCakeLayer" + i);
                    for (int k = 1; k <= 4; k++) Add(layer, "cake" + k, typeof(UISprite), typeof(BoxCollider2D));
                    Add(layer, "cream", typeof(UITexture));
                }
                Add(cake, "PowderLayer");
                Add(cake, "DecoLayer");
                Add(cake, "decopos");
                Add(cake, "dishshadow", typeof(UISprite));
            }, typeof(CreamCake));
            Prefab("UI/Game/CakegameStep/P909_Deco/Prefabs/P909RotateScaleBox", null, typeof(P909RotateAndScaleBox));
            Add(root, "dragOutPanel");
            // The deco layer starts inactive, so GameObject.Find cannot see it or its shelf items
            // until the deco step shows it.
            var deco = Add(root, "P909_DecoLayer", typeof(Animator));
            deco.SetActive(false);
            var scroll = Add(deco, "scroll", typeof(UIScrollView));
            // Each shelf item's sprite name is "deco" plus the kind plus its index. For example,
            // candleshelf/item3 gets "decoCandle3", the name the deco test expects on the piece
            // that lands in the cake's DecoLayer.
            foreach (var (shelfName, kind, count) in new[] { ("candleshelf", "Candle", 15), ("fruitshelf", "Fruit", 15), ("othershelf", "Other", 18) })
            {
                var shelf = Add(scroll, shelfName);
                for (int i = 1; i <= count; i++)
                {
                    var item = Locked(shelf, "item" + i, typeof(UISprite), typeof(BoxCollider2D), typeof(P909DragDropItem));
                    item.GetComponent<UISprite>().spriteName = "deco" + kind + i;
                    Add(item, "new", typeof(UISprite));
                    Add(Add(item, "level"), "num", typeof(UILabel));
                }
            }
            // P909Deco is attached only after the shelves and the three tag colliders exist
            // beneath the layer.
            foreach (var tag in new[] { "candleTag", "fruitTag", "otherTag" }) Add(deco, tag, typeof(BoxCollider2D));
            deco.AddComponent<P909Deco>();
            FinishLayers(root);
            // Add with a null parent makes a root object outside UI Root, which is why the tests
            // reach it as "bgPanel/...".
            var bg = Add(null, "bgPanel");
            Add(bg, "cakePos");
            // This target is the only non-zero position in bgPanel. The tests check that cakePos
            // equals (0, -100, 0) to prove the cake moved to its final place before the photo.
            Add(bg, "finalCakePos").transform.localPosition = new Vector3(0, -100, 0);
            Add(bg, "dish", typeof(UISprite), typeof(BoxCollider2D));
            // The capture camera starts inactive. The photo must still leave a texture for
            // WJUtils.GetLastScreenshotTexture2D and, in a match, a MatchCake.png file.
            Add(bg, "CaptureCamera", typeof(Camera), typeof(TransparentBackgroundScreenshotRecorder)).SetActive(false);
            // P001Scene goes on last, so every object it searches for already exists when it is
            // added.
            Add(null, "PBase", typeof(P001Scene));
        };
    }

    /// Bakes a three-layer cream cake with these molds and creams up to the photo (P910); answers
    /// the finish board that opened.
    static string PhotoCreamCake(int[] shapes, int cream, bool match = false)
    {
        // The game starts on dessert P001 but directly at the photo module P910, so earlier steps
        // are skipped and their results are filled in by hand below.
        var info = NewGame(PageNumber.P001, PageNumber.P910);
        info.isMatch = match;
        info.p901_colorFlourNo = 2;
        for (int i = 1; i <= 3; i++)
        {
            info.p903_shapeNoList.Add(shapes[i - 1]);
            // Each layer's cream entry is a list whose first number is the cream chosen for that
            // layer.
            info.p906_creamInfo.Add(new List<int> { cream, 3 });
            // Layer positions are keyed 1 to 3, one above the other at y = 100, 200 and 300.
            info.p907_cakeLocalPositionList[i] = new Vector3(0, 100 * i, 0);
        }
        // The 1.5 s run covers the move to finalCakePos, the capture and the opening of a finish
        // board.
        LoadAndRun("P001_Creamcake", 1.5f);
        // The cake moved to its final place before the photo.
        Assert.Equal(new Vector3(0, -100, 0), GameObject.Find("bgPanel/cakePos").transform.localPosition);
        Assert.NotNull(WJUtils.GetLastScreenshotTexture2D());
        // The result names whichever finish board exists, or is null if neither does. FinishLayer2
        // is the one that shows a recipe name; FinishLayer1 is the plain one.
        return GameObject.Find("UI Root/FinishLayer1") != null ? "FinishLayer1" : GameObject.Find("UI Root/FinishLayer2") != null ? "FinishLayer2" : null;
    }

    [Fact]
    public void CreamCakePhotoUnlocksRecipeOneForItsChoicesOnlyAndNextGoesToEating()
    {
        RegisterCreamCakeScene();
        // Molds 1,1,2 match no recipe: the plain finish board, nothing unlocked.
        Assert.Equal("FinishLayer1", PhotoCreamCake(new[] { 1, 1, 2 }, 1));
        // Nothing was unlocked by the non-matching cake, so recipe 1 of "CreamCake" must still be
        // locked.
        Assert.False(CakeBase.IsUnlockDefaultRecipe("CreamCake", 1));
        Assert.Equal("", CakeBase.GetLastUnlockRecipe());

        // Molds 1,1,1 with cream 1 on every layer are recipe 1.
        Assert.Equal("FinishLayer2", PhotoCreamCake(new[] { 1, 1, 1 }, 1));
        Assert.True(CakeBase.IsUnlockDefaultRecipe("CreamCake", 1));
        Assert.Equal("creamcake1", CakeBase.GetLastUnlockRecipe());
        // The board's recipeName label must show the localized text of the same id that
        // GetLastUnlockRecipe returned.
        Assert.Equal(StringsTemplate.Tem("@recipe:creamcake1").text, GameObject.Find("UI Root/FinishLayer2/board/recipeName").GetComponent<UILabel>().text);

        // The finish board's intro animation ends (its animation event), then Next: the following
        // module (P911) has its own scene.
        UICamera.Notify(GameObject.Find("UI Root/FinishLayer2"), "AniInFinish", null);
        // Half a second lets the top-right buttons appear after the board's intro event.
        EngineLoop.Run(0.5f);
        // The Next button is reached through the first child of Screen_TopRight, so the path
        // depends on that child order.
        UICamera.Notify(GameObject.Find("UI Root/Screen_TopRight").transform.GetChild(0).Find("Next").gameObject, "OnClick", null);
        // Three seconds covers the scene load into the eating module.
        EngineLoop.Run(3f);
        Assert.Equal("P911_Eating", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P911, Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().currentModuleNumber);

        // The same cake again: recipe 1 is already unlocked and no other matches.
        Assert.Equal("FinishLayer1", PhotoCreamCake(new[] { 1, 1, 1 }, 1));
    }

    /// <summary>
    /// In a match, the photo step also writes the bare cake to a file, and Next leads to the match
    /// results instead of to eating.
    /// </summary>
    [Fact]
    public void InAMatchThePhotoAlsoShootsTheBareCakeAndNextGoesToTheMatchResults()
    {
        RegisterCreamCakeScene();
        // Molds 2,2,2 match no recipe, so the plain board opens even in a match.
        Assert.Equal("FinishLayer1", PhotoCreamCake(new[] { 2, 2, 2 }, 1, match: true));
        // The cake alone (without its dish shadow) is captured for the judges.
        Assert.False(GameObject.Find("bgPanel/cakePos").transform.GetChild(0).Find("dishshadow").gameObject.activeSelf);
        // The file is looked for under Application.persistentDataPath.
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "MatchCake.png")));

        UICamera.Notify(GameObject.Find("UI Root/FinishLayer1"), "AniInFinish", null);
        EngineLoop.Run(0.5f);
        UICamera.Notify(GameObject.Find("UI Root/Screen_TopRight").transform.GetChild(0).Find("Next").gameObject, "OnClick", null);
        // Four seconds is enough for the load into the second match scene.
        EngineLoop.Run(4f);
        Assert.Equal("P105_Main_Match2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ADecoTappedOnTheShelfGoesOnTheCakeIsSavedAndNextTakesThePhotoInTheSameScene()
    {
        RegisterCreamCakeScene();
        // Starting at P909 runs the deco step in the cream cake scene. Its Next then continues
        // into the photo without loading another scene.
        var info = NewGame(PageNumber.P001, PageNumber.P909);
        info.p901_colorFlourNo = 2;
        for (int i = 1; i <= 3; i++)
        {
            info.p903_shapeNoList.Add(2);
            // A single-entry cream list per layer is enough for this step.
            info.p906_creamInfo.Add(new List<int> { 1 });
            info.p907_cakeLocalPositionList[i] = new Vector3(0, 100 * i, 0);
        }
        LoadAndRun("P001_Creamcake", 0.5f);
        // The cake instance is the first child of cakePos; DecoLayer is looked up under it after
        // the tap.
        GameObject cake = GameObject.Find("bgPanel/cakePos").transform.GetChild(0).gameObject;

        // A plain tap, with no drag, places the decoration on the cake.
        UICamera.Notify(GameObject.Find("UI Root/P909_DecoLayer/scroll/candleshelf/item3"), "OnClick", null);
        EngineLoop.Run(1f);
        Transform placed = cake.transform.Find("DecoLayer").GetChild(0);
        Assert.Equal("decoCandle3", placed.GetComponent<UISprite>().spriteName);

        // Next: the deco is saved, the shelf leaves (its animation event ends the step) and the
        // photo step (P910) runs in this same scene.
        UICamera.Notify(GameObject.Find("UI Root/Screen_TopRight").transform.GetChild(0).Find("Next").gameObject, "OnClick", null);
        // This is checked straight after the click, before any EngineLoop.Run, so the decos are
        // written during the Next click itself.
        Assert.Equal(new List<string> { "decoCandle3" }, info.p909_decoNoList);
        // The saved info records the placed piece's localPosition at the moment of saving.
        Assert.Equal(placed.localPosition, info.p909_decoInfoList[0].localPosition);
        // The shelf's exit animation event is sent by hand here to end the deco step.
        UICamera.Notify(GameObject.Find("UI Root/P909_DecoLayer"), "StepFinishCallBack", null);
        EngineLoop.Run(1.5f);
        Assert.Equal(PageNumber.P910, info.currentModuleNumber);
        Assert.Equal("P001_Creamcake", SceneManager.GetActiveScene().name);
        // The photo step repeats the move to finalCakePos, so the same (0, -100, 0) check applies.
        Assert.Equal(new Vector3(0, -100, 0), GameObject.Find("bgPanel/cakePos").transform.localPosition);
        Assert.NotNull(GameObject.Find("UI Root/FinishLayer1"));
    }

    // ---- a step in its own scene: the molds (P903) of a cream cake
    static void Tap(GameObject go)
    {
        // The touch position is the object's screen point under Camera.main, so handlers that read
        // UICamera.currentTouch see a press on the object itself.
        UICamera.currentTouch = new UICamera.Touch { pos = Camera.main.WorldToScreenPoint(go.transform.position) };
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnPress", false);
        UICamera.Notify(go, "OnClick", null);
        // The touch is cleared so that later Notify calls do not pick up a stale touch.
        UICamera.currentTouch = null;
    }

    static void RegisterMoldsScene()
    {
        SceneManager.SceneTable["P903_SelecetMolds"] = () =>
        {
            PageBase();
            // The same path is given to both the prefab and the config's atlasPath, so the atlas
            // the step loads is this one with the sprites added below.
            const string atlasPath = "UI/Game/CakegameStep/P903_SelectMolds/Molds_CreamCake";
            var atlas = Prefab(atlasPath, null, typeof(UIAtlas)).GetComponent<UIAtlas>();
            // There are 3 mold types × 3 sizes, with sprites A, B and a shadow for each: 27 in
            // all. The test expects the size to follow the layer: mold 2 on layer 1 is "cup2_1A",
            // mold 1 on layer 2 is "cup1_2A", mold 3 on layer 3 is "cup3_3A".
            for (int i = 1; i <= 3; i++)
                for (int size = 1; size <= 3; size++)
                    foreach (var n in new[] { "cup" + i + "_" + size + "A", "cup" + i + "_" + size + "B", "shadow" + i + "_" + size })
                        atlas.spriteList.Add(new UISpriteData { name = n, width = 100, height = 100 });
            var config = Add(null, "ConfigTable", typeof(ConfigTable_P903)).GetComponent<ConfigTable_P903>();
            // moldTypeCount 3 matches the three shelf molds built below.
            config.m_CreamCake = new ConfigTable_P903.Config { atlasPath = atlasPath, moldTypeCount = 3, boxCollider2DSize = new Vector2(100, 100), padding = new Vector2(20, 0) };

            var bg = Add(null, "bgPanel");
            var molds = Add(Add(bg, "shelf"), "Molds", typeof(UITable), typeof(CandyLib.ParallaxScroll));
            for (int i = 1; i <= 3; i++)
            {
                var mold = Add(molds, "mold" + i, typeof(UISprite), typeof(BoxCollider2D), typeof(EventListener_NGUI));
                Add(mold, "moldup", typeof(UISprite));
                Add(mold, "shadow", typeof(UISprite));
            }
            Add(bg, "Screen_Left");
            Add(bg, "Screen_Right").transform.localPosition = new Vector3(1, 0, 0);
            var dish = Add(bg, "creamcakePos");
            for (int i = 1; i <= 3; i++)
            {
                // The dish slots start inactive. GameObject.Find only finds active objects, so
                // finding creamcakePos/mold3 proves the third layer was filled.
                var slot = Add(dish, "mold" + i, typeof(UISprite));
                Add(slot, "moldup", typeof(UISprite));
                slot.SetActive(false);
            }
            var anim = Add(bg, "Scene", typeof(Animator));
            // The Animator object is turned off while its callback is added and given
            // m_MoldsLayer. Awake and OnEnable therefore run on reactivation with the field
            // already set.
            anim.SetActive(false);
            anim.AddComponent<AnimationEventCallback_P903>().m_MoldsLayer = molds;
            anim.SetActive(true);

            var page = Add(null, "PBase");
            // The same off-then-on pattern lets P903 and Callback_Molds_P903 receive all their
            // references before their own Awake and OnEnable run.
            page.SetActive(false);
            var step = page.AddComponent<P903>();
            step.m_MoldsLayer = molds; step.m_Background = Add(bg, "background");
            // GameObject.Find works here because bgPanel and its screens are active.
            step.m_Screen_Left = GameObject.Find("bgPanel/Screen_Left"); step.m_Screen_Right = GameObject.Find("bgPanel/Screen_Right");
            step.m_SceneAnimator = anim.GetComponent<Animator>(); step.m_ConfigTable = config;
            var callback = page.AddComponent<Callback_Molds_P903>();
            callback.m_ParentOfTargets = molds.transform; callback.m_SceneAnimator = step.m_SceneAnimator; callback.m_P903 = step;
            page.SetActive(true);
        };
    }

    [Fact]
    public void MoldsChosenForEachLayerAreSavedAndTheStepGoesOnToPouring()
    {
        RegisterMoldsScene();
        var info = NewGame(PageNumber.P001, PageNumber.P903);
        // Two and a half seconds lets the scene's intro run before the dish-in event is sent.
        LoadAndRun("P903_SelecetMolds", 2.5f);
        // The dish has come in (its animation event): the molds can be tapped.
        UICamera.Notify(GameObject.Find("bgPanel/Scene"), "Callback", "DishInFinish");

        // Mold 2 goes to layer 1, mold 1 to layer 2 and mold 3 to layer 3. Each tap gets 1.6 s so
        // the mold can fly into the dish before the next one.
        foreach (int mold in new[] { 2, 1, 3 })
        {
            Tap(GameObject.Find("bgPanel/shelf/Molds/mold" + mold));
            EngineLoop.Run(1.6f);
        }
        Assert.True(GameObject.Find("bgPanel/creamcakePos/mold3") != null);
        // All three layers show on the dish, yet the shapes are only written about 2 s later, when
        // the step ends.
        Assert.Empty(info.p903_shapeNoList);
        EngineLoop.Run(2f);
        Assert.Equal(new List<int> { 2, 1, 3 }, info.p903_shapeNoList);
        Assert.Equal(new List<string> { "cup2_1A", "cup1_2A", "cup3_3A" }, info.p903_spriteUpNameList);
        // Another 3 s covers the load of the pouring scene.
        EngineLoop.Run(3f);
        Assert.Equal("P904_Pour", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P904, info.currentModuleNumber);
    }

    // ---- the first step (P901): the flour colour
    /// One finger drags go from where it is to a world position and lets go.
    static void Drag(GameObject go, Vector3 to)
    {
        // Drag uses UICamera.mainCamera for screen points, whereas Tap uses Camera.main.
        Camera cam = UICamera.mainCamera;
        var touch = new UICamera.Touch { pos = cam.WorldToScreenPoint(go.transform.position), pressed = go, dragged = go };
        UICamera.currentTouch = touch;
        UICamera.Notify(go, "OnPress", true);
        Vector2 end = cam.WorldToScreenPoint(to);
        // The whole move is sent as one OnDrag with a single delta from the press point to the
        // target.
        touch.delta = end - touch.pos;
        touch.pos = end;
        UICamera.Notify(go, "OnDrag", touch.delta);
        // The release is sent only if the touch still shows this object as pressed. A handler that
        // changed touch.pressed during the drag gets no release.
        if (touch.pressed == go) UICamera.Notify(go, "OnPress", false);
        UICamera.currentTouch = null;
    }

    static void RegisterSeparateEggScene()
    {
        SceneManager.SceneTable["P901_SeparateEgg"] = () =>
        {
            GameObject root = PageBase();
            // The progress sprite goes under the Screen_Top object that PageBase created.
            Add(root.transform.Find("Screen_Top").gameObject, "progress", typeof(UISprite));
            var tools = Add(root, "SelectTool", typeof(Animator));
            Locked(tools, "icon_borad1Layer");
            Locked(tools, "icon_borad2Layer");
            Prefab("UI/Tip/FingerMoveTip", null, typeof(FingerMoveTip));
            // MainModule is a struct, but its setters write through to the particle system.
            // Shortening each system to 1 s lets the effects end within the test's run time.
            foreach (var path in new[] { "Particles/correctsmall", "Particles/P901_colorpour02" })
            {
                var ps = Prefab(path, null, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>();
                var main = ps.main;
                main.duration = 1f;
                main.startLifetime = 1f;
            }

            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P901Event));
            var bowlLayer = Add(bg, "bowlLayer");
            // The egg drop collider is 0.5 × 0.5. If it sits at the origin, a drop at Vector3.zero
            // lands inside it and one at (0.6, 0.6) lands outside.
            Add(bowlLayer, "eggDragLayer", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            var bowl = Add(bowlLayer, "bowl", typeof(BoxCollider2D));
            Add(bowl, "eggPos1");
            Add(bowl, "eggPos2");
            Add(bowlLayer, "P901_StirEffect", typeof(ParticleSystem), typeof(Renderer));
            var eggdish = Add(Add(bg, "eggdishLayer"), "eggdish");
            for (int i = 1; i <= 2; i++) Add(eggdish, "egg" + i, typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation));
            Add(Add(bg, "dividerLayer"), "divider");
            foreach (var n in new[] { "dividerTip", "correctSmallPos", "blender1", "blender2up", "blender2Btn", "flour", "eggCup", "sugar" }) Add(bg, n);
            Add(bg, "colorFlourPos").transform.position = new Vector3(0, 0.3f, 0);
            var shelf = Add(bg, "shelfLayer");
            // The shelf sits at y = -0.8, and its eight jars run from local x = -0.7 (jar 1) to
            // 0.7 (jar 8), so colorpour02 is at x = -0.5.
            shelf.transform.position = new Vector3(0, -0.8f, 0);
            for (int i = 1; i <= 8; i++)
            {
                var flour = Locked(shelf, "colorpour0" + i, typeof(UISprite), typeof(BoxCollider2D));
                flour.transform.localPosition = new Vector3(-0.9f + 0.2f * i, 0, 0);
                Add(flour, "particlePos");
            }
            Add(null, "dragPanel");
            // The step script is added last, after every object it looks up.
            Add(null, "StepBase", typeof(P901SepareteEgg));
        };
    }

    [Fact]
    public void FlourColourDroppedInTheBowlIsSavedAndTheStepGoesOnToStirring()
    {
        RegisterSeparateEggScene();
        var info = NewGame(PageNumber.P001, PageNumber.P901);
        LoadAndRun("P901_SeparateEgg", 0.5f);

        // Colour 2 dragged but let go short of the bowl goes back to the shelf; into the bowl, it is
        // the choice.
        GameObject flour2 = GameObject.Find("bgPanel/shelfLayer/colorpour02");
        Vector3 shelfPos = flour2.transform.position;
        // This drop point lies outside the bowl, so the colour must not be chosen.
        Drag(flour2, new Vector3(0.6f, 0.6f, 0));
        EngineLoop.Run(0.5f);
        Assert.Equal(0, info.p901_colorFlourNo);
        // Letting go short of the bowl returns the jar to its shelf position, within 1e-4.
        Assert.True(Vector3.Distance(shelfPos, flour2.transform.position) < 1e-4f);
        Drag(flour2, Vector3.zero);
        // No time has been run, so the choice is written within the drop itself.
        Assert.Equal(2, info.p901_colorFlourNo);

        // It pours, goes back, the small particle plays, then the stage leaves; at the end of that
        // animation (its event) the next module's scene loads.
        EngineLoop.Run(6.5f);
        Animator bgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();
        Assert.True(bgAnimator.GetCurrentAnimatorStateInfo(0).IsName("ColorFlourOut"));
        // The end event of ColorFlourOut is sent by hand to load the next module.
        UICamera.Notify(GameObject.Find("bgPanel"), "ColorFlourOutFinish", null);
        EngineLoop.Run(3f);
        Assert.Equal("P902_StirDown", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P902, info.currentModuleNumber);
    }

    // ---- the eating step (P911)
    static void RegisterEatingScene()
    {
        SceneManager.SceneTable["P911_Eating"] = () =>
        {
            GameObject root = PageBase();
            // The heart and level UI starts hidden. LevelUI is added after its six children and
            // the level-up particle exist.
            var hearts = Add(root, "LevelUILayer");
            hearts.SetActive(false);
            foreach (var n in new[] { "icon", "progress", "num", "star", "bonus", "levelboard" })
                Add(hearts, n, n == "num" ? typeof(UILabel) : typeof(UISprite));
            Add(hearts, "P911_levelup", typeof(ParticleSystem), typeof(Renderer));
            hearts.AddComponent<LevelUI>();
            Prefab("UI/Game/Cake/CreamCake/Prefabs/Eating_CreamCake", cake =>
            {
                var layers = Add(cake, "CakeLayer", typeof(UIPanel));
                // The cake panel starts clipped at y = 450. After three bites the test expects
                // -250, a 700-unit shift over the meal.
                layers.GetComponent<UIPanel>().clipOffset = new Vector2(0, 450);
                for (int i = 1; i <= 3; i++)
                {
                    var layer = Add(layers, "CreamCakeLayer" + i);
                    for (int k = 1; k <= 4; k++) Add(layer, "cake" + k, typeof(UISprite));
                    Add(layer, "cream", typeof(UITexture));
                }
                Add(cake, "PowderLayer");
                Add(cake, "DecoLayer");
                Add(cake, "decopos");
            }, typeof(CreamCake));
            // The npc prefab matches the Alien customer the test sets, and includes the bubble01
            // child.
            Prefab("Spine/npc/Perfabs/alienAnimation", npc => Add(npc, "bubble01"), typeof(Spine.Unity.SkeletonAnimation), typeof(MeshRenderer));
            Prefab("UI/Game/P101_MainUI/Prefabs/eatingbubble", b => { Add(b, "icon", typeof(UISprite)); Add(b, "correct"); }, typeof(Animator));
            Prefab("UI/Game/CakegameStep/P911_Eating/Prefabs/CreamCakeEffect", e =>
            {
                foreach (var n in new[] { "effect1", "effect2", "effect3", "cake1", "cake2" }) Add(e, n, typeof(UISprite));
                Add(e, "partcleLayer");
            }, typeof(Animator));
            Prefab("UI/Tip/FingerClickTip", null, typeof(FingerClickTip), typeof(MeshRenderer));
            foreach (var n in new[] { "Particles/P911_creamcake1", "Particles/heartfly" }) Prefab(n, null, typeof(ParticleSystem), typeof(Renderer));

            var front = Add(null, "frontLayer");
            Add(front, "table", typeof(UISprite));
            Add(front, "EatCollider", typeof(BoxCollider2D));
            Add(front, "cakeFinalPos");
            var bg = Add(null, "bgPanel");
            Add(bg, "chair", typeof(UISprite));
            Add(bg, "effectLayer");
            var shelf = Add(bg, "bg");
            // The shop shelf has one sprite for each dessert kind.
            foreach (var n in new[] { "creamcake", "macaron", "dollcake", "cakeroll", "cupcake", "tart" }) Add(shelf, n, typeof(UISprite));
            var middle = Add(null, "middleLayer");
            Add(middle, "candyEndPos").transform.position = new Vector3(0.5f, 0, 0);
            Add(middle, "alien");
            var candy = Add(middle, "candy", typeof(Spine.Unity.SkeletonAnimation));
            var page = Add(null, "PBase");
            page.SetActive(false);
            // mCandyDishGo is set while PBase is inactive, so P911Eating has it before Awake and
            // OnEnable run.
            page.AddComponent<P911Eating>().mCandyDishGo = Add(candy, "dish");
            page.SetActive(true);
        };
    }

    [Fact]
    public void TheCustomerEatsTheCakeInThreeBitesAndIsPaidInHeartsBackInTheShop()
    {
        RegisterEatingScene();
        GameManager gm = Singleton<GameManager>.Instance;
        var info = NewGame(PageNumber.P001, PageNumber.P911);
        // The npc on the info and the customer's modelName are both Alien.
        info.npcName = NpcBase.ModelName.Alien;
        info.p901_colorFlourNo = 2;
        for (int i = 1; i <= 3; i++)
        {
            info.p903_shapeNoList.Add(1);
            info.p906_creamInfo.Add(new List<int> { 1 });
            // All layers sit at zero; the test does not depend on where they sit for eating.
            info.p907_cakeLocalPositionList[i] = Vector3.zero;
        }
        // The customer asked for a cream cake in mold 1: wish met.
        var customer = new GameManager.ModelInfo { modelName = NpcBase.ModelName.Alien, pageNumber = PageNumber.P001, sitNo = 1 };
        // The customer's wish is keyed by the molds module P903 with value 1. Every layer used
        // mold 1, which is what the payment checks below rely on.
        customer.wantDataDic[PageNumber.P903] = 1;
        gm.mCurrentModelInfo = customer;
        // Hearts and the day's cake count are read before the meal, so the checks below compare
        // differences.
        int heartsBefore = gm.GetHeartNum(), cakesBefore = gm.GetDayInfo().makeCakeCount;

        LoadAndRun("P911_Eating", 4f);
        GameObject eat = GameObject.Find("frontLayer/EatCollider");
        // Only the eating scene's cake carries CreamCake at this point, so FindObjectOfType
        // returns it.
        var cake = UnityEngine.Object.FindObjectOfType<CreamCake>();
        for (int bite = 1; bite <= 3; bite++)
        {
            Assert.False(cake.IsFinishEating());
            // Each bite is a press and release on the eat collider, followed by 1.2 s for the bite
            // to play.
            UICamera.Notify(eat, "OnPress", true);
            UICamera.Notify(eat, "OnPress", false);
            EngineLoop.Run(1.2f);
        }
        Assert.True(cake.IsFinishEating());
        Assert.Equal(new Vector2(0, -250), cake.GetComponentInChildren<UIPanel>().clipOffset);

        // The next button comes 2 s after the last bite; Next pays the customer and goes back to the shop.
        EngineLoop.Run(2.5f);
        UICamera.Notify(GameObject.Find("UI Root/Screen_TopRight").transform.GetChild(0).Find("Next").gameObject, "OnClick", null);
        EngineLoop.Run(4f);
        // The met wish pays 3 hearts and marks the customer Finish. It also adds one cake to the
        // day's count and sets firstFinishGame to 1.
        Assert.Equal(heartsBefore + 3, gm.GetHeartNum());
        Assert.Equal(GameManager.ModelState.Finish, customer.modelState);
        Assert.Equal(cakesBefore + 1, gm.GetDayInfo().makeCakeCount);
        Assert.Equal(1, PlayerPrefs.GetInt("firstFinishGame", 0));
        // Three more seconds covers the load back into the shop scene.
        EngineLoop.Run(3f);
        Assert.Equal("P101_Main", SceneManager.GetActiveScene().name);
    }
}
