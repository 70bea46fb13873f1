// Making a dessert (job 7): the steps of the cake roll (P918 P919 P920), the cupcake (P921 P922 P924)
// and the tart (P923 P925 P926), each in its own scene built as the Unity scene holds it, and the
// roll, cupcake and tart cakes in their dessert scenes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using static SceneKit;

public class RollCupTartStepTests : EngineTest
{
    /// One finger: pressed on go at path[0], dragged through the other world points, let go (unless
    /// the step ended the touch itself).
    static void Touch(GameObject go, params Vector3[] path)
    {
        // Builds one NGUI touch and sends OnPress and OnDrag straight to go, without raycasts;
        // world points become screen points through the UI camera, and each drag sends the screen
        // delta since the previous point.
        Camera cam = UICamera.mainCamera;
        var t = new UICamera.Touch { pos = cam.WorldToScreenPoint(path[0]), pressed = go, dragged = go };
        UICamera.currentTouch = t;
        UICamera.Notify(go, "OnPress", true);
        // Drags stop once t.pressed is no longer go: a step that ends the touch itself moves it
        // elsewhere, and then no further drag or release is sent.
        for (int i = 1; i < path.Length && t.pressed == go; i++)
        {
            Vector2 p = cam.WorldToScreenPoint(path[i]);
            t.delta = p - t.pos;
            t.pos = p;
            UICamera.Notify(go, "OnDrag", t.delta);
        }
        // The release goes out only while the touch is still held; currentTouch is then cleared so
        // later code sees no touch.
        if (t.pressed == go) UICamera.Notify(go, "OnPress", false);
        UICamera.currentTouch = null;
    }

    /// World points from a to b in n even steps (a first).
    static Vector3[] Line(Vector3 a, Vector3 b, int n)
    {
        // n must be at least 1. With n = 4 the points lie at 0, 0.25, 0.5, 0.75 and 1 of the way
        // from a to b: five in all.
        var pts = new Vector3[n + 1];
        for (int i = 0; i <= n; i++) pts[i] = Vector3.Lerp(a, b, (float)i / n);
        return pts;
    }

    /// <summary>
    /// Plain GameObject.Find, which sees only active objects, so null means gone or hidden.
    /// </summary>
    static GameObject Find(string path) => GameObject.Find(path);

    static void AssertScene(string scene, PageNumber module, GameManager.MiniGameInfo info)
    {
        // Both the active scene and the game's module are checked, because a module can run in
        // another page's scene (P908 in P006_Tart).
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(module, info.currentModuleNumber);
    }

    // ---- P924 (cupcake): one touch on the syringe draws the batter in
    [Fact]
    public void SuctionFillsTheSyringeOnTheFirstTouchAndGoesOnToTheMolds()
    {
        // The syringe starts empty and is the only thing that takes a touch, through its event
        // delegate.
        SceneManager.SceneTable["P924_Suction"] = () =>
        {
            PageBase();
            Prefab("UI/Tip/FingerMoveTip", null, typeof(FingerMoveTip));
            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P924Event));
            var layer = Add(bg, "injectorLayer");
            Add(layer, "injectorB", typeof(UISprite), typeof(BoxCollider2D), typeof(NGUIEventDelegate));
            Add(layer, "cakeLiquid", typeof(UISprite)).GetComponent<UISprite>().fillAmount = 0f;
            Add(null, "PBase", typeof(P924Suction));
        };
        var info = NewGame(PageNumber.P005, PageNumber.P924);
        // Colour 3 selects the batter sprite cakeIn3.
        info.p901_colorFlourNo = 3;
        LoadAndRun("P924_Suction", 0.5f);
        UISprite liquid = Find("bgPanel/injectorLayer/cakeLiquid").GetComponent<UISprite>();
        Assert.Equal("cakeIn3", liquid.spriteName);
        // InjectInFinish is sent by hand, as the syringe's entry animation would send it at its
        // end.
        UICamera.Notify(Find("bgPanel"), "InjectInFinish", null);

        GameObject syringe = Find("bgPanel/injectorLayer/injectorB");
        // A press without any drag, at the syringe's own position.
        Touch(syringe, syringe.transform.position);
        EngineLoop.Run(1.2f);
        // Within 1.2 s the batter fills the syringe from 0 to 1 and the syringe rises to local y
        // 193; its event delegate is removed, so a second touch reaches nothing.
        Assert.Equal(1f, liquid.fillAmount);
        Assert.Equal(193f, syringe.transform.localPosition.y, 3);
        Assert.Null(syringe.GetComponent<NGUIEventDelegate>());
        // Nine seconds for the step to end and the molds scene to load.
        EngineLoop.Run(9f);
        AssertScene("P903_SelecetMolds", PageNumber.P903, info);
    }

    // ---- P926 (tart): the dough dragged onto the tart mold
    [Fact]
    public void DoughMissingTheMoldGoesBackAndDroppedOnItFormsTheTartAndGoesOnToBaking()
    {
        // The tart target sits at x 0.5 and starts invisible; the dough starts at x -0.8.
        SceneManager.SceneTable["P926_Forming"] = () =>
        {
            PageBase();
            Prefab("UI/Tip/FingerMoveTip", null, typeof(FingerMoveTip));
            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P926Event));
            Add(bg, "mold", typeof(UISprite));
            var tart = Add(bg, "tart", typeof(UISprite));
            tart.transform.position = new Vector3(0.5f, 0, 0);
            tart.GetComponent<UISprite>().alpha = 0f;
            var paste = Add(bg, "pasteB1", typeof(UISprite), typeof(BoxCollider2D));
            paste.transform.position = new Vector3(-0.8f, 0, 0);
            Add(paste, "pasteB2", typeof(UISprite));
            Add(null, "PBase", typeof(P926Forming));
        };
        var info = NewGame(PageNumber.P006, PageNumber.P926);
        info.p901_colorFlourNo = 2;
        // Shape 4 and colour 2 give the mold sprite moldB4 and a tart sprite of "pasteShape4" plus
        // the letter CakeBase gives for 2.
        info.p903_shapeNoList.Add(4);
        LoadAndRun("P926_Forming", 0.5f);
        Assert.Equal("moldB4", Find("bgPanel/mold").GetComponent<UISprite>().spriteName);
        UISprite tart = Find("bgPanel/tart").GetComponent<UISprite>();
        Assert.Equal("pasteShape4" + CakeBase.ConvertNoToLetter(2), tart.spriteName);
        Assert.Equal((Color)CakeBase.GetCakeColorByFlourColorNo(2)[0], Find("bgPanel/pasteB1").GetComponent<UISprite>().color);
        // BowlInFinish is sent by hand, as the dough's entry animation would send it.
        UICamera.Notify(Find("bgPanel"), "BowlInFinish", null);

        // Let go 0.3 from the tart: back where the drag began.
        GameObject dough = Find("bgPanel/pasteB1");
        // Four moves from -0.8 to (0.5, 0.3) end 0.3 above the tart, too far for the dough to
        // stick, and within half a second it is back at -0.8.
        Touch(dough, Line(dough.transform.position, new Vector3(0.5f, 0.3f, 0), 4));
        EngineLoop.Run(0.5f);
        Assert.True(Vector3.Distance(new Vector3(-0.8f, 0, 0), dough.transform.position) < 1e-4f);
        // On the tart: it sticks, the tart shows, the next module's scene loads.
        Touch(dough, Line(dough.transform.position, new Vector3(0.6f, 0.1f, 0), 4));
        // (0.6, 0.1) is about 0.14 from the tart, so the dough sticks: it fades to 0 and the tart
        // to 1.
        EngineLoop.Run(2f);
        Assert.Equal(1f, tart.alpha, 3);
        Assert.Equal(0f, dough.GetComponent<UISprite>().alpha, 3);
        EngineLoop.Run(9f);
        AssertScene("P905_Bake", PageNumber.P905, info);
    }

    // ---- P923 (tart): rolling the dough flat
    [Fact]
    public void RollingOverTheDoughSpreadsItStepByStepAndAtTheEndGoesOnToTheMolds()
    {
        // A 2 by 2 board takes the rolling; dough A fades out as dough B grows from half size to
        // full, and the pin starts at y -0.8.
        SceneManager.SceneTable["P923_RollingPin"] = () =>
        {
            PageBase();
            var bg = Add(null, "bgPanel");
            Add(bg, "board", typeof(UISprite), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
            var a = Add(bg, "pasteA1", typeof(UISprite), typeof(BoxCollider2D));
            Add(a, "pasteA2", typeof(UISprite));
            var b = Add(bg, "pasteB1", typeof(UISprite), typeof(BoxCollider2D));
            b.transform.localScale = Vector3.one * 0.5f;
            Add(b, "pasteB2", typeof(UISprite));
            var pin = Add(bg, "rollingpin", typeof(UISprite));
            pin.transform.position = new Vector3(0, -0.8f, 0);
            Add(pin, "rollingHint", typeof(UISprite));
            Add(null, "PBase", typeof(P923RollingPin));
        };
        var info = NewGame(PageNumber.P006, PageNumber.P923);
        info.p901_colorFlourNo = 5;
        LoadAndRun("P923_RollingPin", 0.5f);
        UISprite doughA = Find("bgPanel/pasteA1").GetComponent<UISprite>();
        Transform doughB = Find("bgPanel/pasteB1").transform;
        // Colour 5 tints the top dough layer with the second of its paste colours.
        Assert.Equal((Color)CakeBase.GetPasteColor(5)[1], Find("bgPanel/pasteA1/pasteA2").GetComponent<UISprite>().color);
        Assert.Equal(0.5f, doughA.alpha, 3);   // starts half rolled (25 of 50)

        // Off the board nothing rolls; over the dough each move of 0.03 is one step.
        GameObject pin = Find("bgPanel/rollingpin");
        // Dragged from -1.2 to -1.1, the pin stays off the board and nothing rolls.
        Touch(pin, new Vector3(0, -1.2f, 0), new Vector3(0, -1.1f, 0));
        Assert.Equal(0.5f, doughA.alpha, 3);
        // Ten moves of 0.03 from -0.5 to -0.2 are ten steps, 35 of 50: alpha 15/50 = 0.3 and dough
        // B at 0.5 + 0.5 × 35/50 = 0.85.
        Touch(pin, Line(new Vector3(0, -0.5f, 0), new Vector3(0, -0.2f, 0), 10));
        Assert.Equal(0.3f, doughA.alpha, 3);
        Assert.Equal(0.5f + 0.5f * 0.7f, doughB.localScale.x, 3);
        // Thirty more steps would pass 50, but both values stop at their ends: alpha 0 and scale
        // 1.
        Touch(pin, Line(new Vector3(0, -0.5f, 0), new Vector3(0, 0.4f, 0), 30));
        Assert.Equal(0f, doughA.alpha, 3);
        Assert.Equal(1f, doughB.localScale.x, 3);
        EngineLoop.Run(9f);
        AssertScene("P903_SelecetMolds", PageNumber.P903, info);
    }

    // ---- P925 (tart): a fruit fed to the jam machine, then the machine's button
    [Fact]
    public void FruitFedToTheMachineIsTheJamAndTheButtonFillsTheTartThenTheTartSceneFollows()
    {
        SceneManager.SceneTable["P925_Jam"] = () =>
        {
            PageBase();
            Prefab("UI/Tip/FingerClickTip", null, typeof(FingerClickTip), typeof(MeshRenderer));
            Prefab("UI/Game/Cake/Tart/tart3", t =>
            {
                Add(t, "tartB", typeof(UI2DSprite));
                Add(t, "tartA", typeof(UI2DSprite));
                var jam = Add(t, "jam");
                foreach (var l in new[] { "A", "B", "C", "D" }) Add(jam, "jam" + l, typeof(UISprite));
            }, typeof(Animator));
            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P925Event));
            Add(bg, "TartPos");
            Add(bg, "juiceWater", typeof(UISprite));
            Add(bg, "power", typeof(UISprite), typeof(UIButton), typeof(BoxCollider2D));
            // The machine's drop box sits at (0.8, 0.5).
            Add(bg, "boxB", typeof(BoxCollider2D)).transform.position = new Vector3(0.8f, 0.5f, 0);
            Add(bg, "dragLayer");
            var fruitLayer = Add(bg, "fruitLayer");
            foreach (var n in new[] { "bowlPos", "firstPos", "middlePos" }) Add(fruitLayer, n);
            // Three named spots plus sixteen fruit spots: 19 children before any fruit flies in.
            for (int i = 1; i <= 16; i++) Add(fruitLayer, "fruitPos" + i);
            var shelf = Add(bg, "shelf");
            for (int i = 1; i <= 8; i++)
            {
                var fruit = Add(shelf, "fruit" + i);
                // Fruit i sits at x -1.2 + 0.25 i (fruit 2 at -0.7), with lock nodes, a LockObject
                // and a bowl that takes the drag.
                fruit.transform.position = new Vector3(-1.2f + 0.25f * i, -0.7f, 0);
                Add(fruit, "Lock");
                Add(fruit, "GetFree");
                fruit.AddComponent<LockObject>();
                Add(fruit, "bowlB", typeof(UISprite), typeof(BoxCollider2D));
                Add(fruit, "shadow", typeof(UISprite));
                Add(fruit, "fruit01", typeof(UISprite));
            }
            Add(null, "PBase", typeof(P925Jam));
        };
        var info = NewGame(PageNumber.P006, PageNumber.P925);
        info.p901_colorFlourNo = 1;
        // Shape 3 loads the tart3 prefab, whose jam sprites are named "jam3" plus a letter.
        info.p903_shapeNoList.Add(3);
        LoadAndRun("P925_Jam", 0.5f);
        GameObject tart = Find("bgPanel/TartPos").transform.GetChild(0).gameObject;
        Assert.False(tart.transform.Find("jam").gameObject.activeSelf);
        Assert.Equal("jam3C", tart.transform.Find("jam/jamC").GetComponent<UISprite>().spriteName);
        // IntroFinish is sent by hand, as the intro animation would send it at its end.
        UICamera.Notify(Find("bgPanel"), "IntroFinish", null);

        // Fruit 2 let go short of the machine goes back to the shelf.
        GameObject fruit2 = Find("bgPanel/shelf/fruit2");
        Vector3 home = fruit2.transform.position;
        // Let go at (0, 0.2), short of the box: no jam is chosen, and the fruit returns home under
        // its old parent.
        Touch(fruit2.transform.Find("bowlB").gameObject, Line(home, new Vector3(0, 0.2f, 0), 4));
        EngineLoop.Run(1f);
        Assert.Equal(0, info.p925_jamNo);
        Assert.True(Vector3.Distance(home, fruit2.transform.position) < 1e-4f);
        Assert.Same(Find("bgPanel/shelf").transform, fruit2.transform.parent);

        // Fruit 2 into the machine: the jam is chosen, no other fruit can be fed.
        Touch(fruit2.transform.Find("bowlB").gameObject, Line(home, new Vector3(0.8f, 0.5f, 0), 4));
        // The number of the fruit dropped in the box becomes the jam number.
        Assert.Equal(2, info.p925_jamNo);
        GameObject fruit5 = Find("bgPanel/shelf/fruit5");
        // A second fruit dropped in the box leaves jam 2 in place.
        Touch(fruit5.transform.Find("bowlB").gameObject, Line(fruit5.transform.position, new Vector3(0.8f, 0.5f, 0), 4));
        Assert.Equal(2, info.p925_jamNo);
        EngineLoop.Run(5f);
        // The sixteen fruits that fly into the tart are added under fruitLayer, 19 + 16 children;
        // fruit 2 itself is back on the shelf.
        Assert.Equal(19 + 16, Find("bgPanel/fruitLayer").transform.childCount);   // 16 fruits flew into the tart
        Assert.True(Vector3.Distance(home, fruit2.transform.position) < 1e-4f);

        // The machine's button fills the tart with that jam; the jam's end (its animation event)
        // moves on to the powder step in the tart's own scene.
        GameObject power = Find("bgPanel/power");
        Touch(power, power.transform.position);
        Assert.True(tart.transform.Find("jam").gameObject.activeSelf);
        // jamC is tinted with the third of jam 2's colours.
        Assert.Equal((Color)CakeBase.GetJamColor(2)[2], tart.transform.Find("jam/jamC").GetComponent<UISprite>().color);
        UICamera.Notify(Find("bgPanel"), "JamFinish", null);
        EngineLoop.Run(9f);
        // Module P908 runs in the tart's own scene.
        AssertScene("P006_Tart", PageNumber.P908, info);
    }

    // ---- P921 (cupcake): filling three cups with the syringe
    static void Hold(GameObject go, int frames)
    {
        // Press, a number of engine steps, release, sent straight to go without any touch
        // position.
        UICamera.Notify(go, "OnPress", true);
        for (int i = 0; i < frames; i++) EngineLoop.Step();
        UICamera.Notify(go, "OnPress", false);
    }

    [Fact]
    public void EachCupIsFilledByReleasingBelowAThirdAnEmptySyringeFailsTheCupAndTheThirdCupEndsTheStep()
    {
        // Three cups, a syringe with its fill, five splashes and one touch layer that takes every
        // press.
        SceneManager.SceneTable["P921_Inject"] = () =>
        {
            PageBase();
            Prefab("UI/Tip/FingerClickTip", null, typeof(FingerClickTip), typeof(MeshRenderer));
            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P921Event));
            for (int i = 1; i <= 3; i++)
            {
                var cup = Add(bg, "cup" + i + "Layer");
                foreach (var n in new[] { "cupA", "cupB", "cakeLiquor" }) Add(cup, n, typeof(UISprite));
            }
            var injector = Add(bg, "injector");
            Add(injector, "injectorB", typeof(UISprite));
            Add(injector, "cakeLiquid", typeof(UISprite));
            for (int i = 1; i <= 5; i++) Add(bg, "splash" + i, typeof(UISprite));
            Add(bg, "TouchLayer", typeof(BoxCollider2D), typeof(NGUIEventDelegate));
            Add(null, "PBase", typeof(P921Inject));
        };
        var info = NewGame(PageNumber.P005, PageNumber.P921);
        info.p901_colorFlourNo = 4;
        // Shapes 2, 5 and 1 for cups 1 to 3, so cup 2 shows cup5B; colour 4 gives cakeLiquor4.
        info.p903_shapeNoList.AddRange(new[] { 2, 5, 1 });
        LoadAndRun("P921_Inject", 0.5f);
        Assert.Equal("cup5B", Find("bgPanel/cup2Layer/cupB").GetComponent<UISprite>().spriteName);
        Assert.Equal("cakeLiquor4", Find("bgPanel/cup3Layer/cakeLiquor").GetComponent<UISprite>().spriteName);
        GameObject touch = Find("bgPanel/TouchLayer");
        UISprite syringe = Find("bgPanel/injector/cakeLiquid").GetComponent<UISprite>();
        Animator bg = Find("bgPanel").GetComponent<Animator>();

        // Touch is off until the syringe has come in (its animation event).
        Hold(touch, 30);
        // The 30 frames held before InjectInFinish used no batter.
        Assert.Equal(1f, syringe.fillAmount);
        UICamera.Notify(Find("bgPanel"), "InjectInFinish", null);

        // Let go with more than a third left: the cup stays open. Pressing on to below a third
        // fills it: the next cup comes in.
        Hold(touch, 30);
        // Thirty frames used 0.15 of the syringe, 0.005 a frame; 0.85 is still above a third, so
        // the cup stays open and the touch layer on.
        Assert.Equal(0.85f, syringe.fillAmount, 3);
        Assert.True(touch.GetComponent<BoxCollider2D>().enabled);
        // 120 more frames use 0.6, leaving 0.25, below a third: cup 1 is filled (liquor at local y
        // 30), cup 2 comes in and the touch layer turns off.
        Hold(touch, 120);
        Assert.Equal(30f, Find("bgPanel/cup1Layer/cakeLiquor").transform.localPosition.y, 3);
        Assert.True(bg.GetCurrentAnimatorStateInfo(0).IsName("InjectIn2"));
        Assert.False(touch.GetComponent<BoxCollider2D>().enabled);

        // Cup 2: held until the syringe is empty, the cup fails and touch stays off.
        UICamera.Notify(Find("bgPanel"), "ResetInject", null);
        UICamera.Notify(Find("bgPanel"), "InjectInFinish", null);
        // 300 frames would use 1.5, so the syringe runs empty before release.
        Hold(touch, 300);
        Assert.Equal(0f, syringe.fillAmount);
        Assert.True(bg.GetCurrentAnimatorStateInfo(0).IsName("InjectFail2"));
        Assert.False(touch.GetComponent<BoxCollider2D>().enabled);

        // Cup 2 again, then cup 3: the step ends.
        foreach (int cup in new[] { 2, 3 })
        {
            UICamera.Notify(Find("bgPanel"), "ResetInject", null);
            UICamera.Notify(Find("bgPanel"), "InjectInFinish", null);
            Assert.Equal(1f, syringe.fillAmount);
            // 150 frames use 0.75 and leave 0.25, below a third, so each of these cups is filled;
            // after cup 3 the step plays Inject3Out.
            Hold(touch, 150);
        }
        Assert.True(bg.GetCurrentAnimatorStateInfo(0).IsName("Inject3Out"));
        EngineLoop.Run(6f);
        AssertScene("P905_Bake", PageNumber.P905, info);
    }

    /// A shelf of bottles ("cream1".."cream12", or other names) in a scroll view, each pulled out by a
    /// drag to the left; its clone draws at its "drawPos".
    static GameObject Shelf(GameObject parent, string prefix, int count, Vector3 first, string name = "shelf")
    {
        // Bottles go down 0.15 apart from first, each with a sprite, a collider, a click listener,
        // scroll drag, press scale and a LockObject.
        var shelf = Add(parent, name, typeof(UIPanel), typeof(UIScrollView));
        for (int i = 1; i <= count; i++)
        {
            var bottle = Add(shelf, prefix + i);
            bottle.transform.position = first + new Vector3(0, -0.15f * (i - 1), 0);
            bottle.transform.localScale = Vector3.one * 0.002f;   // 100 px = 0.2 world
            Add(bottle, "Lock");
            Add(bottle, "GetFree");
            foreach (var t in new[] { typeof(UISprite), typeof(BoxCollider2D), typeof(EventListener_NGUI), typeof(UIDragScrollView), typeof(UIButtonScale), typeof(LockObject) }) bottle.AddComponent(t);
            // Dragging a bottle also scrolls this shelf's scroll view.
            bottle.GetComponent<UIDragScrollView>().scrollView = shelf.GetComponent<UIScrollView>();
            Add(bottle, "drawPos");
        }
        return shelf;
    }

    static GameObject Dot(GameObject graph, int n, Vector3 at)
    {
        // One trace dot at a world point, scaled as the bottles are.
        var dot = Add(graph, "dot" + n, typeof(UISprite));
        dot.transform.position = at;
        dot.transform.localScale = Vector3.one * 0.002f;   // 100 px = 0.2 world
        return dot;
    }

    // ---- P922 (cupcake): a cream traced on each of three cupcakes
    [Fact]
    public void TheCreamTracedOnEachOfTheThreeCupcakesIsSavedInOrderAndTheCupcakeSceneFollows()
    {
        SceneManager.SceneTable["P922_AddCream"] = () =>
        {
            PageBase();
            Prefab("Particles/p005touch", null, typeof(ParticleSystem));
            var atlas = Add(null, "CupcakeAtlas", typeof(UIAtlas)).GetComponent<UIAtlas>();
            // The atlas holds only cream02 and cream07, 120 by 80, the two creams traced below;
            // the cake's cream sprite takes its size from here.
            foreach (var n in new[] { "cream02", "cream07" }) atlas.spriteList.Add(new UISpriteData { name = n, width = 120, height = 80 });
            var bg = Add(null, "bgPanel", typeof(Animator));
            var cake = Add(bg, "cake");
            foreach (var n in new[] { "cupB", "cupA", "cakeSolid", "shadow", "cream" }) Add(cake, n, typeof(UISprite));
            cake.transform.Find("cream").GetComponent<UISprite>().atlas = atlas;
            var bottles = Add(bg, "CreamBottles");
            // The bottles, graphs and line start hidden; the step shows them.
            bottles.SetActive(false);
            Shelf(bottles, "cream", 12, new Vector3(1f, 0.8f, 0));
            var graphs = Add(bottles, "graphs", typeof(UIWidget));
            foreach (int type in new[] { 2, 7 })
            {
                var draw = Add(graphs, "draw" + type);
                // Each graph has two dots, at (-0.5, 0) and (-0.5, 0.5).
                Dot(draw, 1, new Vector3(-0.5f, 0, 0));
                Dot(draw, 2, new Vector3(-0.5f, 0.5f, 0));
                draw.SetActive(false);
            }
            graphs.SetActive(false);
            var line = Add(bottles, "line", typeof(UISprite));
            line.SetActive(false);
            var cb = bottles.AddComponent<CreamBottles>();
            cb.m_GraphsParent = graphs; cb.m_LineOriginal = line;

            var page = Add(null, "PBase");
            // The page is inactive while its fields are set: AddComponent on an inactive object
            // delays Awake until activation, so the step starts with them filled in.
            page.SetActive(false);
            var step = page.AddComponent<P922>();
            step.m_CreamBottels = cb; step.m_SceneAnimtor = bg.GetComponent<Animator>(); step.m_Cake = cake;
            page.SetActive(true);
        };
        var info = NewGame(PageNumber.P005, PageNumber.P922);
        info.p901_colorFlourNo = 6;
        info.p903_shapeNoList.AddRange(new[] { 2, 5, 1 });
        // Bottom and top cup sprite names for the three cakes, in order.
        info.p903_spriteNameList.AddRange(new[] { "cup2_1B", "cup5_2B", "cup1_3B" });
        info.p903_spriteUpNameList.AddRange(new[] { "cup2_1A", "cup5_2A", "cup1_3A" });
        LoadAndRun("P922_AddCream", 1f);
        Transform cake = Find("bgPanel/cake").transform;
        Assert.Equal("cup2_1B", cake.Find("cupB").GetComponent<UISprite>().spriteName);
        Assert.Equal("cakesolid6", cake.Find("cakeSolid").GetComponent<UISprite>().spriteName);
        Assert.False(cake.Find("cream").gameObject.activeSelf);

        var shelf = Find("bgPanel/CreamBottles/shelf").transform;
        Vector3 dot1 = new Vector3(-0.7f, 0, 0), dot2 = new Vector3(-0.7f, 0.5f, 0);   // finger spots: the clone draws 0.2 to the right
        // Bottle 3 is locked (get-free): pulled out, nothing comes out and the shelf stays usable.
        GameObject locked = shelf.Find("cream3").gameObject;
        // Pulled 0.2 to the left, the way an unlocked bottle comes out.
        Touch(locked, locked.transform.position, locked.transform.position - new Vector3(0.2f, 0, 0));
        // The "(depth_2000)" node under bgPanel must stay empty, and the graphs must stay hidden.
        Assert.Equal(0, Find("bgPanel/(depth_2000)").transform.childCount);
        Assert.Null(Find("bgPanel/CreamBottles/graphs"));
        int cakeNo = 0;
        // Creams 2, 7 and 2 for cakes 1 to 3.
        foreach (int cream in new[] { 2, 7, 2 })
        {
            GameObject bottle = shelf.Find("cream" + cream).gameObject;
            Vector3 at = bottle.transform.position;
            Press(bottle, at);
            MoveTo(at - new Vector3(0.2f, 0, 0));   // pulled out to the left: its clone and graph come out
            EngineLoop.Run(0.3f);
            Assert.True(Find("bgPanel/CreamBottles/graphs/draw" + cream) != null);
            if (cakeNo == 0)
            {
                // A trace must start at an end dot: letting go on the way puts the bottle back.
                MoveTo(new Vector3(0, 0.3f, 0));
                Release();
                EngineLoop.Run(0.8f);
                Assert.Null(Find("bgPanel/CreamBottles/graphs"));
                Press(bottle, at);
                MoveTo(at - new Vector3(0.2f, 0, 0));
                EngineLoop.Run(0.3f);
            }
            // The finger spots lie 0.2 left of the dots, because the clone draws 0.2 to the right:
            // -0.7 + 0.2 = -0.5.
            MoveTo(dot2);
            MoveTo(dot1);   // traced from the last dot back to the first
            Release();
            EngineLoop.Run(0.7f);
            cakeNo++;
            // Cream 7 gives "cream07"; its width of 120 comes from the atlas.
            Assert.Equal(string.Format("cream{0:00}", cream), cake.Find("cream").GetComponent<UISprite>().spriteName);
            Assert.Equal(120, cake.Find("cream").GetComponent<UISprite>().width);
            EngineLoop.Run(2f);
            // After cakes 1 and 2 the next cup's bottom sprite is shown.
            if (cakeNo < 3) Assert.Equal(new[] { "cup2_1B", "cup5_2B", "cup1_3B" }[cakeNo], cake.Find("cupB").GetComponent<UISprite>().spriteName);
        }
        // The list is written only after the last cake, all at once: empty now, 2, 7, 2 three
        // seconds later.
        Assert.Empty(info.p922_cupCakeCreamList);
        EngineLoop.Run(3f);
        Assert.Equal(new List<int> { 2, 7, 2 }, info.p922_cupCakeCreamList);
        EngineLoop.Run(4f);
        AssertScene("P005_Cupcake", PageNumber.P908, info);
    }


    // ---- P918 (cake roll): creams painted on the paper, then the batter poured on it
    [Fact]
    public void CreamsPaintedOnThePaperKeepTheLastThreeThenTheBatterPouredOnItGoesOnToBaking()
    {
        // Paper at x -0.3 with a painting canvas, a cream shelf, a bowl at (0.9, -0.7) and a plate
        // that starts hidden.
        SceneManager.SceneTable["P918_CreamDraw"] = () =>
        {
            PageBase();
            var bg = Add(null, "bgPanel");
            var scene = Add(bg, "Scene", typeof(Animator));
            Add(scene, "(finger)", typeof(UISprite));
            var paper = Add(scene, "paper", typeof(BoxCollider2D));
            paper.transform.position = new Vector3(-0.3f, 0, 0);
            var canvas = Add(paper, "canvas", typeof(UITexture), typeof(Painting));
            canvas.transform.localScale = Vector3.one * 0.01f;   // 100 px = the paper's 1 unit
            var shelfAnim = Add(bg, "CreamShelf", typeof(Animator));
            Add(Add(shelfAnim, "board"), "fingerPoint");
            Shelf(shelfAnim, "icon_mold", 8, new Vector3(1f, 0.8f, 0), "Scroll View");
            var bowlPos = Add(scene, "bowlPos");
            bowlPos.transform.position = new Vector3(0.9f, -0.7f, 0);
            var bowl = Add(bowlPos, "bowl", typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation), typeof(BoxCollider2D));
            var plate = Add(scene, "plate", typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation));
            plate.SetActive(false);

            var page = Add(null, "PBase");
            page.SetActive(false);
            var step = page.AddComponent<P918>();
            step.m_SceneAnimtor = scene.GetComponent<Animator>(); step.m_CreamShelfAnimtor = shelfAnim.GetComponent<Animator>();
            step.m_BowlAnimation = bowl.GetComponent<Spine.Unity.SkeletonAnimation>(); step.m_PlateAnimation = plate.GetComponent<Spine.Unity.SkeletonAnimation>();
            step.m_Painting = canvas.GetComponent<Painting>();
            step.m_CreamColorArray = new Color32[8];
            // Eight cream colours whose red channel is 30 × index; cream n paints colour n-1, so
            // cream 1 is (0, 100, 200).
            for (int i = 0; i < 8; i++) step.m_CreamColorArray[i] = new Color32((byte)(30 * i), 100, 200, 255);
            page.SetActive(true);
        };
        var info = NewGame(PageNumber.P004, PageNumber.P918);
        info.p901_colorFlourNo = 4;
        LoadAndRun("P918_CreamDraw", 2f);
        var bowl = Find("bgPanel/Scene/bowlPos/bowl");
        // Colour 4 selects the bowl's idle animation "aniIdle43".
        Assert.Equal("aniIdle43", bowl.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);

        // Each bottle pulled out and drawn over the paper counts once; only the last three stay.
        Transform shelf = Find("bgPanel/CreamShelf/Scroll View").transform;
        foreach (int cream in new[] { 1, 4, 7, 1 })
        {
            GameObject bottle = shelf.Find("icon_mold" + cream).gameObject;
            Vector3 at = bottle.transform.position;
            // Each of the four bottles is pulled out and drawn over the paper in turn.
            Press(bottle, at);
            MoveTo(at - new Vector3(0.2f, 0, 0));
            EngineLoop.Run(0.2f);
            MoveTo(new Vector3(-0.2f, -0.3f, 0));   // the clone draws 0.2 left, 0.2 up of the finger
            MoveTo(new Vector3(-0.1f, -0.2f, 0));
            Release();
            EngineLoop.Run(0.3f);
        }
        // The canvas render texture is read back; its centre must hold cream 1's colour, the last
        // one painted.
        RenderTexture rt = Find("bgPanel/Scene/paper/canvas").GetComponent<Painting>().GetRenderTexture();
        RenderTexture.active = rt;
        var read = new Texture2D(rt.width, rt.height);
        read.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        Assert.Equal((Color)new Color32(0, 100, 200, 255), read.GetPixel(rt.width / 2, rt.height / 2));

        // Next: the shelf leaves, the bowl comes; let go off the paper it goes back, on the paper it pours.
        Click(NextButton());
        EngineLoop.Run(2.2f);
        Vector3 home = bowl.transform.position;
        // Let go at (0.9, 0.3), off the paper at x -0.3: the bowl returns home.
        Touch(bowl, home, new Vector3(0.9f, 0.3f, 0));
        EngineLoop.Run(0.5f);
        Assert.True(Vector3.Distance(home, bowl.transform.position) < 1e-4f);
        // Dropped on the paper at (-0.3, 0), the bowl pours and the plate appears.
        Touch(bowl, home, new Vector3(-0.3f, 0, 0));
        EngineLoop.Run(1f);
        Assert.True(Find("bgPanel/Scene/plate") != null);
        // The list is written later: 4, 7, 1 after 6.5 s, the first cream 1 dropped so only the
        // last three stay, in order. The same render texture object is stored.
        Assert.Empty(info.p918_drawCreamNoList);
        EngineLoop.Run(6.5f);
        Assert.Equal(new List<int> { 4, 7, 1 }, info.p918_drawCreamNoList);
        Assert.Same(rt, info.p918_drawCreamTexture);
        EngineLoop.Run(3f);
        AssertScene("P905_Bake", PageNumber.P905, info);
    }

    /// A roll mesh as the scene holds it: a renderer with the batter and the cream materials.
    static GameObject RollMesh(GameObject parent, string name = "mesh")
    {
        // Material 0 takes the batter and material 1 the cream; the tests check the cream texture
        // on materials[1].
        var mesh = Add(parent, name, typeof(MeshFilter), typeof(MeshRenderer), typeof(CreateCakeRollMesh));
        mesh.GetComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
        return mesh;
    }

    static GameObject RollLayer(GameObject parent, string name)
    {
        // A roll sprite and two fruit rows of two chips each.
        var layer = Add(parent, name, typeof(UISprite));
        foreach (var n in new[] { "CakeRoll", "fruit1_1", "fruit1_2", "fruit2_1", "fruit2_2" }) Add(layer, n, typeof(UISprite));
        return layer;
    }

    // ---- P920 (cake roll): cut in four, the slices laid on the dish
    [Fact]
    public void TheRollCutAlongTheArrowsThreeTimesGivesFourSlicesAndOnTheDishTheyEndTheStep()
    {
        SceneManager.SceneTable["P920_CutCake"] = () =>
        {
            PageBase();
            Prefab("Particles/P920_cut4", null, typeof(ParticleSystem));
            var bg = Add(null, "bgPanel");
            Add(bg, "board");
            var scene = Add(bg, "Scene", typeof(Animator));
            scene.transform.localScale = Vector3.one * 0.002f;   // 530 local = the roll's 1.06 world
            Add(scene, "(finger)", typeof(UISprite));
            var roll = Add(scene, "CakeRoll");
            RollMesh(roll);
            var arrows = Add(scene, "cutArrow", typeof(UIWidget));
            // Arrows at local y 50, -50, -150 and -250, going down.
            for (int i = 1; i <= 4; i++) Add(arrows, "arrow" + i, typeof(UISprite)).transform.localPosition = new Vector3(0, 150 - 100 * i, 0);
            var slices = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                slices[i] = Add(bg, "slice" + (i + 1), typeof(BoxCollider2D));
                slices[i].transform.position = new Vector3(-0.9f + 0.3f * i, -0.8f, 0);
                RollMesh(slices[i]);
                // The four slices stay hidden until the cuts, along y -0.8 from x -0.9 to 0.
                slices[i].SetActive(false);
            }
            var dish = Add(bg, "dish", typeof(BoxCollider2D));
            dish.transform.position = new Vector3(0.6f, 0.5f, 0);
            // Four dish layers, one per slice, all hidden at first.
            for (int i = 1; i <= 4; i++) RollLayer(dish, "CakeRollLayer" + i).SetActive(false);
            var knife = Add(bg, "knife", typeof(BoxCollider2D));
            knife.transform.position = new Vector3(1f, -0.8f, 0);
            Add(knife, "cutPoint");

            var page = Add(null, "PBase");
            page.SetActive(false);
            var step = page.AddComponent<P920>();
            step.m_SceneAnimtor = scene.GetComponent<Animator>(); step.m_CakeRollMesh = roll; step.m_sliceCakesMesh = slices;
            step.m_Knife = knife; step.m_CutArrow = arrows; step.m_Dish = dish;
            page.SetActive(true);
        };
        var info = NewGame(PageNumber.P004, PageNumber.P920);
        info.p901_colorFlourNo = 4;
        // Fruits 3 and 6: layer 2's second-row chip shows fruitchip06.
        info.p919_fruitNoList = new List<int> { 3, 6 };
        var cream = new RenderTexture(8, 8, 0);
        info.p918_drawCreamTexture = cream;
        LoadAndRun("P920_CutCake", 2f);
        // The cream texture goes on the roll's second material.
        Assert.Same(cream, Find("bgPanel/Scene/CakeRoll/mesh").GetComponent<MeshRenderer>().materials[1].mainTexture);
        Assert.Equal("fruitchip06", Find("bgPanel/dish").transform.Find("CakeRollLayer2/fruit2_1").GetComponent<UISprite>().spriteName);

        // Each cut: the knife's edge over the four arrows in turn.
        GameObject knife = Find("bgPanel/knife");
        Transform arrows = Find("bgPanel/Scene/cutArrow").transform;
        for (int cut = 1; cut <= 3; cut++)
        {
            Press(knife, knife.transform.position);   // the arrows show where this cut goes
            // Each cut drags the knife over arrows 1 to 4 in order.
            for (int i = 1; i <= 4; i++) MoveTo(arrows.Find("arrow" + i).position);
            Release();
            EngineLoop.Run(0.5f);
        }
        EngineLoop.Run(2.5f);
        Assert.Null(Find("bgPanel/knife"));
        // An x scale of 0 means the whole roll has been replaced by slices.
        Assert.Equal(0f, Find("bgPanel/Scene/CakeRoll").transform.localScale.x);   // all cut into slices

        // The four slices, each dragged onto the dish, fill its four places.
        for (int i = 1; i <= 4; i++)
        {
            GameObject slice = Find("bgPanel/slice" + i);
            // Each slice dropped on the dish at (0.6, 0.5) shows that slice's layer there.
            Touch(slice, slice.transform.position, new Vector3(0.6f, 0.5f, 0));
            EngineLoop.Run(0.4f);
            Assert.True(Find("bgPanel/dish/CakeRollLayer" + i) != null);
        }
        EngineLoop.Run(5f);
        // Module P909 runs in the cake roll's own scene.
        AssertScene("P004_Cakeroll", PageNumber.P909, info);
    }

    // ---- P919 (cake roll): cream spread twice, powder, two rows of fruit, then rolled up
    [Fact]
    public void CreamSpreadPowderAndTwoRowsOfFruitThenTheRollSavesItsFruitsAndPictureAndGoesOnToCutting()
    {
        SceneManager.SceneTable["P919_PowderFruit"] = () =>
        {
            PageBase();
            var bg = Add(null, "bgPanel");
            var scene = Add(bg, "Scene", typeof(Animator), typeof(Animation));
            Add(scene, "cakesolid", typeof(UI2DSprite));
            foreach (var n in new[] { "arrowHit", "finger", "arrowHit2", "finger2", "arrowHit3", "finger3" }) Add(scene, n, typeof(UISprite));
            var arrow = Add(scene, "arrow");
            for (int t = 1; t <= 2; t++)
            {
                var table = Add(arrow, "Table" + t);
                for (int i = 1; i <= 4; i++)
                {
                    var a = Add(table, "arrow" + i, typeof(UISprite));
                    // Table t's four arrows lie at x -0.6, -0.3, 0 and 0.3, at y 0 for table 1 and
                    // -0.3 for table 2.
                    a.transform.position = new Vector3(-0.9f + 0.3f * i, 0.3f - 0.3f * t, 0);
                }
            }
            var atlas = Add(null, "FruitAtlas", typeof(UIAtlas)).GetComponent<UIAtlas>();
            // Fruit i is 40 + i wide, so fruit2 is 42.
            for (int i = 1; i <= 8; i++) atlas.spriteList.Add(new UISpriteData { name = "fruit" + i, width = 40 + i, height = 30 });
            foreach (var row in new[] { "fruitUp", "fruitDown" })
            {
                var r = Add(scene, row);
                for (int i = 1; i <= 3; i++) Add(r, "fruit" + i, typeof(UISprite)).GetComponent<UISprite>().atlas = atlas;
                r.SetActive(false);
            }
            var knives = new GameObject[2];
            for (int k = 1; k <= 2; k++)
            {
                // Both clip panels start offset -1000; pushing each knife moves its offset to the
                // right.
                Add(bg, "panel_10" + (k - 1), typeof(UIPanel)).GetComponent<UIPanel>().clipOffset = new Vector2(-1000, 0);
                var layer = Add(bg, "knifeLayer" + k);
                layer.transform.position = new Vector3(-0.8f, 0.6f - 0.4f * k, 0);
                knives[k - 1] = Add(layer, k == 1 ? "knife" : "knife2", typeof(UISprite), typeof(BoxCollider2D));
                knives[k - 1].transform.localScale = Vector3.one * 0.004f;   // its bowl: 0.4 world
                Add(bg, "knifeEndPos" + k).transform.position = new Vector3(0.2f, 0, 0);
            }
            var powder = Add(bg, "PowderShelf");
            powder.SetActive(false);
            Shelf(powder, "powder", 12, new Vector3(1f, 0.8f, 0));
            Add(powder, "(powderOriginal)", typeof(UISprite));
            Add(powder, "fingerPoint");
            Add(powder, "(finger)", typeof(UISprite));
            powder.AddComponent<PowderBottles>().m_CakeSpriteList = new List<UISprite>();   // serialized: an empty list
            var fruitShelf = Add(bg, "FruitShelf", typeof(Animator));
            Shelf(fruitShelf, "fruitBowl", 8, new Vector3(1f, 0.8f, 0));
            var plate = Add(bg, "plate", typeof(BoxCollider2D));
            var rollLayer = Add(bg, "rollLayer", typeof(UIPanel));
            var mesh = RollMesh(rollLayer, "cakeRollMesh");
            mesh.transform.localPosition = new Vector3(0, -0.5f, 0);
            mesh.transform.localScale = new Vector3(1, 0.2f, 0.2f);
            // The roll's end mark sits at local (0, 0.3).
            Add(rollLayer, "endPoint").transform.localPosition = new Vector3(0, 0.3f, 0);
            var capture = Add(bg, "CaptureCamera", typeof(Camera));

            var page = Add(null, "PBase");
            page.SetActive(false);
            var step = page.AddComponent<P919>();
            step.m_SceneAnimtor = scene.GetComponent<Animator>(); step.m_FruitShelfAnimtor = fruitShelf.GetComponent<Animator>();
            step.m_CreamKnives = knives; step.m_PowderShelf = powder; step.m_FruitShelf = fruitShelf; step.m_Plate = plate;
            step.m_CakeRollMesh = mesh; step.m_CakeRollMeshRenderer = mesh.GetComponent<MeshRenderer>(); step.m_ClipPanel = rollLayer.GetComponent<UIPanel>();
            step.m_cakeRollMeshEndPoint = GameObject.Find("bgPanel/rollLayer/endPoint"); step.m_CaptureCamera = capture.GetComponent<Camera>();
            page.SetActive(true);
        };
        var info = NewGame(PageNumber.P004, PageNumber.P919);
        info.p901_colorFlourNo = 2;
        var cream = new RenderTexture(8, 8, 0);
        info.p918_drawCreamTexture = cream;
        LoadAndRun("P919_PowderFruit", 1.5f);
        MeshRenderer roll = Find("bgPanel/rollLayer/cakeRollMesh").GetComponent<MeshRenderer>();
        Assert.Same(cream, roll.materials[1].mainTexture);

        // The two cream knives, each pushed right to its end mark, uncover the cream; then the
        // powder shelf comes and Next.
        for (int k = 1; k <= 2; k++)
        {
            GameObject knife = Find("bgPanel/knifeLayer" + k).transform.GetChild(0).gameObject;
            Vector3 at = knife.transform.position;
            // Eleven moves of 0.1, 1.1 to the right; the clip offset must then pass -1000 + 0.9 ×
            // 384 = -654.4.
            Touch(knife, Line(at, at + new Vector3(1.1f, 0, 0), 11));
            Assert.True(Find("bgPanel/panel_10" + (k - 1)).GetComponent<UIPanel>().clipOffset.x > -1000f + 384f * 0.9f);
            EngineLoop.Run(2.5f);
        }
        Assert.True(Find("bgPanel/PowderShelf") != null);
        Click(NextButton());
        // 1.7 s for the fruit shelf to come in.
        EngineLoop.Run(1.7f);

        // A fruit bowl pulled out and held over the four marks of a row fills that row with it.
        foreach (int fruit in new[] { 2, 1 })
        {
            GameObject bowl = Find("bgPanel/FruitShelf/shelf/fruitBowl" + fruit);
            Vector3 at = bowl.transform.position;
            Press(bowl, at);
            MoveTo(at - new Vector3(0.2f, 0, 0));
            EngineLoop.Run(0.2f);
            // Bowl 2 goes over table 1 (fruitUp) and bowl 1 over table 2 (fruitDown).
            Transform table = Find("bgPanel/Scene/arrow/Table" + (fruit == 2 ? 1 : 2)).transform;
            for (int i = 1; i <= 4; i++) MoveTo(table.Find("arrow" + i).position + new Vector3(0.2f, -0.2f, 0));   // the clone is 0.2 left, 0.2 up
            Release();
            EngineLoop.Run(2f);
        }
        Assert.Equal("fruit2", Find("bgPanel/Scene/fruitUp/fruit3").GetComponent<UISprite>().spriteName);
        // The width of 42 comes from the atlas entry fruit2 (40 + 2).
        Assert.Equal(42, Find("bgPanel/Scene/fruitUp/fruit3").GetComponent<UISprite>().width);
        Assert.Equal("fruit1", Find("bgPanel/Scene/fruitDown/fruit1").GetComponent<UISprite>().spriteName);
        EngineLoop.Run(1f);

        // Rolled up by dragging the plate upwards: the roll is done at its end mark.
        GameObject plateGo = Find("bgPanel/plate");
        // Eighteen moves of 0.1 from -0.9 to 0.9 drag the plate up; the mesh ends at its end mark
        // (0, 0.3) and the batter texture offset at (0, -0.7).
        Touch(plateGo, Line(new Vector3(0, -0.9f, 0), new Vector3(0, 0.9f, 0), 18));
        Assert.Equal(new Vector3(0, 0.3f, 0), Find("bgPanel/rollLayer/cakeRollMesh").transform.localPosition);
        Assert.Equal(new Vector2(0, -0.7f), roll.materials[0].mainTextureOffset);
        EngineLoop.Run(2.5f);
        // The fruits are saved in row order, 2 then 1, along with a rolled picture 768 wide.
        Assert.Equal(new List<int> { 2, 1 }, info.p919_fruitNoList);
        Assert.Equal(768, info.p919_rollMeshTexture.width);
        EngineLoop.Run(3f);
        AssertScene("P920_CutCake", PageNumber.P920, info);
    }

    // ---- the dessert scenes (P004 P005 P006): the cake built from the choices, the photo, the
    // recipe unlock check
    static void RegisterDessertScene<TScene>(string scene, string prefab, Action<GameObject> buildCake, Type cakeType) where TScene : GameBase
    {
        // Builds a dessert scene: the final-cake prefab with its cake component and common layers,
        // the finish layers, the cake and dish positions, an inactive capture camera, and the page
        // TScene.
        SceneManager.SceneTable[scene] = () =>
        {
            GameObject root = PageBase();
            Prefab(prefab, cake =>
            {
                buildCake(cake);
                Add(cake, "PowderLayer");
                Add(cake, "DecoLayer", typeof(BoxCollider2D));
                Add(cake, "decopos");
                Add(cake, "dishshadow", typeof(UISprite));
            }, cakeType);
            FinishLayers(root);
            var bg = Add(null, "bgPanel");
            Add(bg, "cakePos");
            Add(bg, "finalCakePos");
            Add(bg, "dish", typeof(UISprite), typeof(BoxCollider2D));
            Add(bg, "CaptureCamera", typeof(Camera), typeof(TransparentBackgroundScreenshotRecorder)).SetActive(false);
            Add(null, "PBase", typeof(TScene));
        };
    }

    /// The dessert's photo (P910) taken in its scene: answers the finish board that opened.
    static string Photo(string scene, PageNumber game, Action<GameManager.MiniGameInfo> choose)
    {
        var info = NewGame(game, PageNumber.P910);
        choose(info);
        LoadAndRun(scene, 1.5f);
        // FinishLayer2 when the dessert unlocked a recipe and FinishLayer1 when it did not, as the
        // tests below expect; null if neither opened.
        return Find("UI Root/FinishLayer1") != null ? "FinishLayer1" : Find("UI Root/FinishLayer2") != null ? "FinishLayer2" : null;
    }

    /// <summary>
    /// The finished cake is the first child under cakePos.
    /// </summary>
    static Transform Cake() => Find("bgPanel/cakePos").transform.GetChild(0);

    [Fact]
    public void TheCakeRollShowsItsFruitsAndRolledPictureAndUnlocksRecipeOneWhateverTheFruitOrder()
    {
        RegisterDessertScene<P004Scene>("P004_Cakeroll", "UI/Game/Cake/CakeRoll/Prefabs/Final_CakeRoll", cake =>
        {
            for (int i = 1; i <= 3; i++) RollLayer(cake, "CakeRollLayer" + i);
            Add(cake, "CakerollImage", typeof(UI2DSprite));
        }, typeof(CakeRoll));
        var picture = new Texture2D(64, 32);
        // roll(...) returns a chooser for the info: colour 3, creams 5 and 3, the given fruits and
        // the shared picture.
        Action<GameManager.MiniGameInfo> roll(params int[] fruits) => info =>
        {
            info.p901_colorFlourNo = 3;
            info.p918_drawCreamNoList = new List<int> { 5, 3 };
            info.p919_fruitNoList = new List<int>(fruits);
            info.p919_rollMeshTexture = picture;
        };
        // Fruits 4 alone: no recipe.
        Assert.Equal("FinishLayer1", Photo("P004_Cakeroll", PageNumber.P004, roll(4)));
        // CakeRollLayer2's roll sprite is creamRoll3, and the fruit chips show fruit 4.
        Assert.Equal("creamRoll3", Cake().Find("CakeRollLayer2/CakeRoll").GetComponent<UISprite>().spriteName);
        Assert.Equal("fruitchip04", Cake().Find("CakeRollLayer3/fruit1_2").GetComponent<UISprite>().spriteName);
        Assert.Same(picture, Cake().Find("CakerollImage").GetComponent<UI2DSprite>().sprite2D.texture);
        // An empty name means no recipe has been unlocked.
        Assert.Equal("", CakeBase.GetLastUnlockRecipe());
        // Fruits 4 then 1 are recipe 1's fruits 1 and 4.
        Assert.Equal("FinishLayer2", Photo("P004_Cakeroll", PageNumber.P004, roll(4, 1)));
        // The fruit 1 chip now appears on layer 1.
        Assert.Equal("fruitchip01", Cake().Find("CakeRollLayer1/fruit2_1").GetComponent<UISprite>().spriteName);
        Assert.True(CakeBase.IsUnlockDefaultRecipe("CakeRoll", 1));
        Assert.Equal("cakeroll1", CakeBase.GetLastUnlockRecipe());
    }

    [Fact]
    public void TheCupcakesShowTheirCupsAndCreamsAndUnlockRecipeOneOnlyForItsCreamsInPlace()
    {
        RegisterDessertScene<P005Scene>("P005_Cupcake", "UI/Game/Cake/CupCake/Prefabs/Final_CupCake", cake =>
        {
            var layer = Add(cake, "CakeLayer", typeof(UIPanel));
            for (int i = 1; i <= 3; i++)
            {
                var cup = Add(layer, "cupLayer" + i);
                foreach (var n in new[] { "cupB", "cupA", "cakeSolid", "cream" }) Add(cup, n, typeof(UISprite));
            }
        }, typeof(CupCake));
        // cups(...) sets colour 2, shape 1 for every cup and one cream per cup.
        Action<GameManager.MiniGameInfo> cups(params int[] creams) => info =>
        {
            info.p901_colorFlourNo = 2;
            info.p903_shapeNoList.AddRange(new[] { 1, 1, 1 });
            info.p922_cupCakeCreamList = new List<int>(creams);
        };
        // Creams 4, 3, 4 unlock nothing; cup 2 shows cream03.
        Assert.Equal("FinishLayer1", Photo("P005_Cupcake", PageNumber.P005, cups(4, 3, 4)));
        Assert.Equal("cream03", Cake().Find("CakeLayer/cupLayer2/cream").GetComponent<UISprite>().spriteName);
        Assert.Equal("cup1A", Cake().Find("CakeLayer/cupLayer3/cupA").GetComponent<UISprite>().spriteName);
        Assert.Equal("cakesolid2", Cake().Find("CakeLayer/cupLayer1/cakeSolid").GetComponent<UISprite>().spriteName);
        // Creams 4, 4, 4 unlock cupcake1.
        Assert.Equal("FinishLayer2", Photo("P005_Cupcake", PageNumber.P005, cups(4, 4, 4)));
        Assert.Equal("cupcake1", CakeBase.GetLastUnlockRecipe());
    }

    [Fact]
    public void TheTartTakesItsJamColoursAndUnlocksRecipeOneForItsFlourJamAndShape()
    {
        RegisterDessertScene<P006Scene>("P006_Tart", "UI/Game/Cake/Tart/Prefabs/Final_Tart2", cake =>
        {
            Add(cake, "CakeLayer", typeof(UIPanel));
            Add(cake, "tartB", typeof(UI2DSprite));
            var jam = Add(cake, "jam");
            foreach (var l in new[] { "A", "B", "C", "D" }) Add(jam, "jam" + l, typeof(UISprite));
        }, typeof(Tart));
        Action<GameManager.MiniGameInfo> tart(int jam) => info =>
        {
            info.p901_colorFlourNo = 1;
            info.p903_shapeNoList.Add(2);
            info.p925_jamNo = jam;
        };
        Assert.Equal("FinishLayer1", Photo("P006_Tart", PageNumber.P006, tart(2)));
        UISprite jamD = Cake().Find("jam/jamD").GetComponent<UISprite>();
        // Jam 2 unlocks nothing; jamD gets "jam2D" and the fourth of jam 2's colours. Jam 1 then
        // unlocks tart1.
        Assert.Equal("jam2D", jamD.spriteName);
        Assert.Equal((Color)CakeBase.GetJamColor(2)[3], jamD.color);
        Assert.Equal("FinishLayer2", Photo("P006_Tart", PageNumber.P006, tart(1)));
        Assert.Equal("tart1", CakeBase.GetLastUnlockRecipe());
    }
}
