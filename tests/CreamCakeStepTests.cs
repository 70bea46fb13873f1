// Making a dessert (job 7): the cream cake's steps in their own scenes (P902 stirring, P904 pouring,
// P905 baking, shared by every dessert, P906 spreading, P907 stacking) and the powder step (P908) in
// the dessert scene. Each scene is built as the Unity scene holds it; the player's touches go
// through UICamera.Notify, the animations' events are sent as the Animator would send them.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using static SceneKit;

public class CreamCakeStepTests : EngineTest
{
    /// A finger pressed on go (at its place or at a world point).
    static UICamera.Touch Press(GameObject go, Vector3? at = null)
    {
        var touch = new UICamera.Touch { pos = Camera.main.WorldToScreenPoint(at ?? go.transform.position), pressed = go, dragged = go, current = go };
        UICamera.currentTouch = touch;
        UICamera.Notify(go, "OnPress", true);
        return touch;
    }

    /// The drag goes to whatever holds the touch (a dragged copy takes it over); one frame runs.
    static void MoveTo(UICamera.Touch touch, Vector3 world)
    {
        UICamera.currentTouch = touch;
        Vector2 p = Camera.main.WorldToScreenPoint(world);
        touch.delta = p - touch.pos;
        touch.totalDelta += touch.delta;
        touch.pos = p;
        if (touch.dragged != null) UICamera.Notify(touch.dragged, "OnDrag", touch.delta);
        EngineLoop.Step();
    }

    static void Release(UICamera.Touch touch)
    {
        UICamera.currentTouch = touch;
        if (touch.pressed != null) UICamera.Notify(touch.pressed, "OnPress", false);
        UICamera.currentTouch = null;
    }

    /// Press, release and click, as NGUI sends them for a tap.
    static void Tap(GameObject go)
    {
        Release(Press(go));
        UICamera.Notify(go, "OnClick", null);
    }

    /// A particle prefab that plays for a second.
    static void Particle(string path)
    {
        var main = Prefab(path, null, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>().main;
        main.duration = 1f;
        main.startLifetime = 0f;
    }

    // ---- P902: stirring plays the tune note by note; the whole tune moves on to the molds
    static void RegisterStirScene(int notes)
    {
        SceneManager.SceneTable["P902_StirDown"] = () =>
        {
            GameObject root = PageBase();
            Add(root.transform.Find("Screen_Top").gameObject, "progress", typeof(UISprite)).GetComponent<UISprite>().fillAmount = 0f;
            string plist = "<plist><dict><key>num</key><integer>" + notes + "</integer>";
            for (int i = 1; i <= notes; i++) plist += "<key>" + i + "</key><string>P001:note" + i + "</string>";
            plist += "</dict></plist>";
            for (int s = 1; s <= 2; s++) Resources.Table["UI/Game/CakegameStep/P902_StirDown/song" + s] = new TextAsset(plist);
            Particle("Particles/correctbig");

            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P902Event));
            var bowl = Add(bg, "bowl");
            for (int i = 1; i <= 3; i++) Add(bowl, "rotateLayer" + i);
            foreach (var n in new[] { "colorflour", "batter", "batterMiddle", "batter2", "batter3", "wave", "circlehint" }) Add(bowl, n, typeof(UISprite));
            bowl.transform.Find("circlehint").gameObject.AddComponent<CircleHintTip>();
            var spoon = Add(bowl, "spoon", typeof(SpoonScaleTip));
            Add(spoon, "spoonSprite", typeof(UISprite), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            // The notes light in turn at one place on the bowl's rim; the spoon is stirred over it.
            var noteLayer = Add(bg, "noteLayer");
            for (int i = 1; i <= 6; i++)
            {
                var note = Add(noteLayer, "note" + i, typeof(UISprite), typeof(BoxCollider2D));
                note.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
                note.transform.position = new Vector3(0.4f, 0, 0);
            }
            Add(null, "PBase", typeof(P902StirDown));
        };
    }

    [Fact]
    public void StirringOverTheLitNotePlaysTheTuneAndTheWholeTuneMovesOnToTheMolds()
    {
        RegisterStirScene(4);
        var info = NewGame(PageNumber.P001, PageNumber.P902);
        info.p901_colorFlourNo = 3;
        LoadAndRun("P902_StirDown", 0.5f);
        Assert.Equal("colorflour3", GameObject.Find("bgPanel/bowl/colorflour").GetComponent<UISprite>().spriteName);
        UICamera.Notify(GameObject.Find("bgPanel"), "FinishBowlIn", null);
        GameObject spoon = GameObject.Find("bgPanel/bowl/spoon");
        UISprite progress = GameObject.Find("UI Root/Screen_Top/progress").GetComponent<UISprite>();

        // Stirring away from the notes plays nothing; each move over the lit note plays one note.
        var touch = Press(spoon);
        MoveTo(touch, new Vector3(-0.3f, 0, 0));
        EngineLoop.Run(0.3f);
        Assert.Equal(0f, progress.fillAmount);
        MoveTo(touch, new Vector3(0.4f, 0, 0));
        MoveTo(touch, new Vector3(0.4f, 0.05f, 0));
        EngineLoop.Run(0.3f);
        Assert.Equal(0.5f, progress.fillAmount, 3);

        // Letting go half way keeps the step: the notes stay.
        Release(touch);
        EngineLoop.Run(2f);
        Assert.True(GameObject.Find("bgPanel/noteLayer") != null);
        Assert.Equal("P902_StirDown", SceneManager.GetActiveScene().name);

        // The rest of the tune; the next move ends the stirring by itself and the step moves on.
        touch = Press(spoon);
        MoveTo(touch, new Vector3(0.4f, 0, 0));
        MoveTo(touch, new Vector3(0.4f, 0.05f, 0));
        EngineLoop.Run(0.3f);
        Assert.Equal(1f, progress.fillAmount, 3);
        MoveTo(touch, new Vector3(0.4f, 0, 0));
        Assert.True(GameObject.Find("bgPanel/noteLayer") == null);
        EngineLoop.Run(4f);
        Assert.Equal("P903_SelecetMolds", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P903, info.currentModuleNumber);
    }

    // ---- P904: a tap on the bowl pours the batter into the mold on show; three molds, then baking
    static void RegisterPourScene()
    {
        SceneManager.SceneTable["P904_Pour"] = () =>
        {
            GameObject root = PageBase();
            Add(root, "(finger)", typeof(UISprite));
            Particle("Particles/correctbig");
            var bg = Add(null, "bgPanel");
            Add(bg, "hintStartPos");
            Add(bg, "hintEndPos");
            var bowl = Add(bg, "bowl", typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation), typeof(BoxCollider2D), typeof(EventListener_NGUI));
            var molds = Add(bg, "moldLayer");
            foreach (var n in new[] { "mold_creamcake1", "mold_creamcake2", "mold_creamcake3", "mold_cupcake", "mold_dollcake" })
            {
                var mold = Add(molds, n, typeof(UISprite));
                Add(mold, "liquro", typeof(UISprite));
                if (n == "mold_dollcake") for (int s = 1; s <= 6; s++) Add(mold, "liquro" + s, typeof(UISprite)).SetActive(false);
                Add(mold, "shadow", typeof(UISprite));
                Add(Add(mold, "Panel", typeof(UIPanel)), "up", typeof(UISprite));
            }
            var scene = Add(bg, "Scene", typeof(Animator));
            var page = Add(null, "PBase");
            page.SetActive(false);
            var step = page.AddComponent<P904>();
            step.m_SceneAnimator = scene.GetComponent<Animator>(); step.m_Bowl = bowl; step.m_MoldLayer = molds;
            var events = scene.AddComponent<AnimationEventCallback_P904>();
            events.m_Bowl = bowl; events.m_904 = step; events.m_SceneAnimator = step.m_SceneAnimator;
            page.SetActive(true);
        };
    }

    [Fact]
    public void EachTapOnTheBowlFillsTheChosenMoldAndTheThirdGoesOnToBaking()
    {
        RegisterPourScene();
        var info = NewGame(PageNumber.P001, PageNumber.P904);
        info.p901_colorFlourNo = 2;
        info.p903_shapeNoList.AddRange(new[] { 2, 1, 3 });
        info.p903_spriteNameList.AddRange(new[] { "cup2_1B", "cup1_2B", "cup3_3B" });
        info.p903_spriteUpNameList.AddRange(new[] { "cup2_1A", "cup1_2A", "cup3_3A" });
        LoadAndRun("P904_Pour", 0.5f);
        GameObject bowl = GameObject.Find("bgPanel/bowl"), scene = GameObject.Find("bgPanel/Scene");
        Assert.Equal("02", bowl.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.Skin.Name);

        // Before the stage is in, a tap pours nothing.
        Tap(bowl);
        EngineLoop.Run(1.5f);
        Assert.Null(bowl.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
        UICamera.Notify(scene, "Callback", "StepInFinish");

        for (int i = 1; i <= 3; i++)
        {
            GameObject mold = GameObject.Find("bgPanel/moldLayer/mold_creamcake" + i);
            Assert.True(mold.activeInHierarchy);
            Assert.Equal(info.p903_spriteNameList[i - 1], mold.GetComponent<UISprite>().spriteName);
            Assert.Equal(info.p903_spriteUpNameList[i - 1], mold.transform.Find("Panel/up").GetComponent<UISprite>().spriteName);
            Assert.Equal("shadow" + info.p903_shapeNoList[i - 1] + "_" + i, mold.transform.Find("shadow").GetComponent<UISprite>().spriteName);
            Tap(bowl);
            Tap(bowl);   // a second tap while pouring is not another pour
            if (i == 3) break;
            EngineLoop.Run(4f);
            Assert.Equal(1f, mold.transform.Find("liquro").localScale.y, 3);
            // The filled mold leaves; the next one comes in (the animations' events).
            Assert.True(scene.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("MoldOut"));
            UICamera.Notify(scene, "Callback", "MoldOutFinish");
            UICamera.Notify(scene, "Callback", "MoldInFinish");
        }
        // The third mold is the last: the stage leaves and baking follows.
        EngineLoop.Run(1.5f);
        Assert.True(scene.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("stepOut"));
        EngineLoop.Run(3f);
        Assert.Equal("P905_Bake", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P905, info.currentModuleNumber);
    }

    [Fact]
    public void TheDollCakeHasOneMoldOfItsShapeFilledByOneTap()
    {
        RegisterPourScene();
        var info = NewGame(PageNumber.P003, PageNumber.P904);
        info.p901_colorFlourNo = 6;
        info.p903_shapeNoList.Add(5);
        info.p903_spriteNameList.Add("cup5B");
        info.p903_spriteUpNameList.Add("cup5A");
        LoadAndRun("P904_Pour", 0.5f);
        GameObject mold = GameObject.Find("bgPanel/moldLayer/mold_dollcake");
        Assert.Null(GameObject.Find("bgPanel/moldLayer/mold_creamcake1"));
        Transform liquid = mold.transform.Find("liquro5");
        Assert.True(liquid.gameObject.activeSelf);
        Assert.Equal("shadow5", mold.transform.Find("shadow").GetComponent<UISprite>().spriteName);
        Assert.Equal(new Vector3(0.4f, 0, 1), liquid.localScale);

        UICamera.Notify(GameObject.Find("bgPanel/Scene"), "Callback", "StepInFinish");
        Tap(GameObject.Find("bgPanel/bowl"));
        // The batter rises and widens to the mold's full size while the stage leaves.
        EngineLoop.Run(2.5f);
        Assert.True(liquid.localScale.x > 0.6f && liquid.localScale.y > 0.3f);
        EngineLoop.Run(2.8f);
        Assert.Equal("P905_Bake", SceneManager.GetActiveScene().name);
    }

    // ---- P905: an oven is picked, its dial turned to the mark; the cakes rise and icing follows
    static void RegisterBakeScene()
    {
        SceneManager.SceneTable["P905_Bake"] = () =>
        {
            PageBase();
            foreach (var n in new[] { "Particles/correctbig", "Particles/correctsmall", "Particles/P905_bakedone" }) Particle(n);
            var bg = Add(null, "bgPanel", typeof(Animator));
            var background = Add(bg, "background");
            Add(background, "bg1");
            Add(background, "bg2");
            var tools = Add(bg, "SelectTool", typeof(Animator));
            tools.SetActive(false);
            var ovens = new[] { Locked(tools, "icon_borad1Layer", typeof(BoxCollider2D), typeof(EventListener_NGUI)), Locked(tools, "icon_borad2Layer", typeof(BoxCollider2D), typeof(EventListener_NGUI)) };
            var doors = new GameObject[2];
            for (int i = 0; i < 2; i++) doors[i] = Add(bg, "door" + (i + 1), typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation));
            // The dial: its knob at the centre, three marks round it (one shown at random).
            var popup1 = Add(bg, "popup1", typeof(BoxCollider2D));
            popup1.SetActive(false);
            Add(popup1, "maskPanel", typeof(UIPanel));
            Add(popup1, "konb2").transform.eulerAngles = new Vector3(0, 0, 100);
            for (int i = 1; i <= 3; i++)
            {
                var hint = Add(popup1, "hint" + i, typeof(UIWidget));
                hint.transform.eulerAngles = new Vector3(0, 0, 140 + 50 * i);
                Add(hint, "arrow").SetActive(false);
                hint.SetActive(false);
            }
            // The keypad: a number to type and the screen.
            var popup2 = Add(bg, "popup2", typeof(Animator));
            popup2.SetActive(false);
            Add(popup2, "maskPanel", typeof(UIPanel));
            Add(popup2, "hintnum", typeof(UILabel));
            Add(popup2, "Label", typeof(UILabel));
            for (int i = 0; i <= 9; i++) Add(popup2, "button" + i, typeof(UIButton), typeof(BoxCollider2D));
            var moldLayer = Add(bg, "moldLayer", typeof(Animator));
            var creamcakePos = Add(moldLayer, "creamcakePos");
            creamcakePos.SetActive(false);
            for (int i = 1; i <= 3; i++)
            {
                var mold = Add(creamcakePos, "mold" + i, typeof(UISprite));
                var layer = Add(mold, "CreamCakeLayer" + i);
                for (int k = 1; k <= 4; k++) Add(layer, "cake" + k, typeof(UISprite));
                Add(mold, "mold" + i + "up", typeof(UISprite));
            }
            // The other desserts' molds, hidden until their game shows them.
            var cupcakePos = Add(moldLayer, "cupcakePos");
            for (int i = 1; i <= 3; i++)
            {
                var mold = Add(cupcakePos, "mold" + i, typeof(UISprite));
                Add(mold, "CupCakeLayer" + i, typeof(UISprite));
                Add(mold, "mold" + i + "up", typeof(UISprite));
            }
            var dollMold = Add(Add(moldLayer, "dollcakePos"), "mold", typeof(UISprite));
            for (int n = 1; n <= 6; n++)
            {
                var doll = Add(dollMold, "Down_DollcakeLayer" + n);
                for (int k = 1; k <= 3; k++) Add(doll, "cake" + k, typeof(UISprite));
                doll.SetActive(false);
            }
            Add(dollMold, "liquor", typeof(UISprite));
            Add(dollMold, "mold1up", typeof(UISprite));
            var tartPos = Add(moldLayer, "tartPos");
            for (int n = 1; n <= 7; n++)
            {
                var tart = Add(tartPos, "tart" + n);
                Add(tart, "tartB", typeof(UISprite));
                Add(tart, "tartBefore", typeof(UI2DSprite));
                Add(tart, "tartA", typeof(UI2DSprite));
                tart.SetActive(false);
            }
            foreach (var n in new[] { "cupcakePos", "dollcakePos", "tartPos", "cakerollPos", "macaronPos" })
                (moldLayer.transform.Find(n) ?? Add(moldLayer, n).transform).gameObject.SetActive(false);
            var page = Add(null, "PBase");
            page.SetActive(false);
            var step = page.AddComponent<P905>();
            step.m_SceneAnimator = bg.GetComponent<Animator>(); step.m_MoldsAnimator = moldLayer.GetComponent<Animator>();
            step.m_SeclectTool = tools; step.m_OvenIcon = ovens; step.m_Popup1 = popup1; step.m_Popup2 = popup2;
            step.m_Background = background; step.m_MoldLayer = moldLayer; step.m_Door1 = doors[0]; step.m_Door2 = doors[1];
            var events = bg.AddComponent<AnimationCallback_P905>();
            events.m_Popup1 = popup1; events.m_Popup2 = popup2;
            page.SetActive(true);
        };
    }

    /// Turns the dial's knob by a drag round it from its angle to the given one, in small steps.
    static void TurnKnob(GameObject popup, float from, float to)
    {
        Vector3 centre = popup.transform.Find("konb2").position;
        Vector3 At(float deg) => centre + Quaternion.Euler(0, 0, deg) * Vector3.right * 0.3f;
        var touch = Press(popup, At(from));
        for (float a = from; Mathf.Abs(a - to) > 0.01f; a = Mathf.MoveTowards(a, to, 5f)) MoveTo(touch, At(Mathf.MoveTowards(a, to, 5f)));
        Release(touch);
    }

    [Fact]
    public void TheDialTurnedToItsMarkBakesTheChosenCakesAndTheStepGoesOnToIcing()
    {
        RegisterBakeScene();
        var info = NewGame(PageNumber.P001, PageNumber.P905);
        info.p901_colorFlourNo = 4;
        info.p903_shapeNoList.AddRange(new[] { 3, 1, 2 });
        info.p903_spriteNameList.AddRange(new[] { "cup3_1B", "cup1_2B", "cup2_3B" });
        info.p903_spriteUpNameList.AddRange(new[] { "cup3_1A", "cup1_2A", "cup2_3A" });
        LoadAndRun("P905_Bake", 1f);
        Transform layer2 = GameObject.Find("bgPanel/moldLayer/creamcakePos/mold2/CreamCakeLayer2").transform;
        Assert.Equal("cake1_3", layer2.Find("cake3").GetComponent<UISprite>().spriteName);
        Assert.Equal((Color)CakeBase.GetCakeColorByFlourColorNo(4)[2], layer2.Find("cake3").GetComponent<UISprite>().color);
        Assert.Equal("cup1_2B", layer2.parent.GetComponent<UISprite>().spriteName);
        Assert.Equal(0.8f, layer2.localScale.y, 3);

        // The first oven: it goes in, the door shuts on the molds and the dial pops up.
        Tap(GameObject.Find("bgPanel/SelectTool/icon_borad1Layer"));
        EngineLoop.Run(6.5f);
        GameObject popup1 = GameObject.Find("bgPanel/popup1");
        UICamera.Notify(GameObject.Find("bgPanel"), "Callback", "Popup1InFinish");
        var mark = (Transform)DataManagerShortcuts.GetUserData(popup1, "CurrentTips");
        Transform knob = popup1.transform.Find("konb2");

        // Let go short of the mark: nothing happens, the dial can be turned again.
        TurnKnob(popup1, 100f, 130f);
        EngineLoop.Run(2f);
        Assert.Equal(130f, knob.eulerAngles.z, 1);
        Assert.True(popup1.activeSelf);

        // Turned onto the mark: the dial closes, the cakes rise to their full height, the door
        // opens and the spreading step follows.
        TurnKnob(popup1, 130f, mark.eulerAngles.z + 20f);
        EngineLoop.Run(5f);
        Assert.False(popup1.activeSelf);
        Assert.Equal(1f, layer2.localScale.y, 3);
        EngineLoop.Run(4f);
        Assert.Equal("P906_SpreadCake", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P906, info.currentModuleNumber);
    }

    [Fact]
    public void OnTheBoughtOvenTheNumberTypedDigitByDigitBakesAndAWrongDigitClearsTheScreen()
    {
        RegisterBakeScene();
        WJUtils.SetInAppPurchased(StoreTemplate.Tem("Tools").IapId, true);
        var info = NewGame(PageNumber.P001, PageNumber.P905);
        info.p901_colorFlourNo = 1;
        info.p903_shapeNoList.AddRange(new[] { 1, 1, 1 });
        info.p903_spriteNameList.AddRange(new[] { "cup1_1B", "cup1_2B", "cup1_3B" });
        info.p903_spriteUpNameList.AddRange(new[] { "cup1_1A", "cup1_2A", "cup1_3A" });
        LoadAndRun("P905_Bake", 1f);
        Tap(GameObject.Find("bgPanel/SelectTool/icon_borad2Layer"));
        EngineLoop.Run(6f);
        GameObject popup2 = GameObject.Find("bgPanel/popup2");
        Assert.True(popup2.activeSelf);
        UICamera.Notify(GameObject.Find("bgPanel"), "Callback", "Popup2InFinish");
        string number = popup2.transform.Find("hintnum").GetComponent<UILabel>().text;
        UILabel screen = popup2.transform.Find("Label").GetComponent<UILabel>();
        void Press(char digit) => Click(popup2.transform.Find("button" + digit).gameObject);

        // A wrong first digit shows, then the screen goes back to 0.
        Press(number[0] == '1' ? '2' : '1');
        EngineLoop.Run(1.2f);
        Assert.Equal("0", screen.text);
        // The number typed: the keypad closes and the cakes bake.
        Press(number[0]);
        Press(number[1]);
        Assert.Equal(number, screen.text);
        EngineLoop.Run(5f);
        Assert.False(popup2.activeSelf);
        Assert.Equal(1f, GameObject.Find("bgPanel/moldLayer/creamcakePos/mold1/CreamCakeLayer1").transform.localScale.y, 3);
    }

    /// A new game of this dessert at the bake step, with these molds (shapes) and flour colour.
    static GameManager.MiniGameInfo BakeGame(PageNumber game, int flour, params int[] shapes)
    {
        EngineLoop.Reset();
        LoadingScene.IsLoading = false;
        RegisterBakeScene();
        var info = NewGame(game, PageNumber.P905);
        info.p901_colorFlourNo = flour;
        foreach (int shape in shapes)
        {
            info.p903_shapeNoList.Add(shape);
            info.p903_spriteNameList.Add("cup" + shape + "B");
            info.p903_spriteUpNameList.Add("cup" + shape + "A");
        }
        LoadAndRun("P905_Bake", 1f);
        return info;
    }

    /// Picks the first oven and turns its dial onto the mark.
    static void BakeWithTheDial()
    {
        Tap(GameObject.Find("bgPanel/SelectTool/icon_borad1Layer"));
        EngineLoop.Run(6.5f);
        GameObject popup1 = GameObject.Find("bgPanel/popup1");
        UICamera.Notify(GameObject.Find("bgPanel"), "Callback", "Popup1InFinish");
        TurnKnob(popup1, 100f, ((Transform)DataManagerShortcuts.GetUserData(popup1, "CurrentTips")).eulerAngles.z);
    }

    [Fact]
    public void EachDessertBakesInItsOwnMoldsAndGoesOnToItsNextStep()
    {
        const string molds = "bgPanel/moldLayer/";
        // Cupcakes: three cups of the flour's batter.
        BakeGame(PageNumber.P005, 6, 2, 2, 3);
        Assert.Equal("cakesolid6", GameObject.Find(molds + "cupcakePos/mold3/CupCakeLayer3").GetComponent<UISprite>().spriteName);
        Assert.Equal("cup3B", GameObject.Find(molds + "cupcakePos/mold3").GetComponent<UISprite>().spriteName);
        Assert.Null(GameObject.Find(molds + "creamcakePos"));

        // The doll cake: the one layer of its shape, squashed, rises back while baking.
        BakeGame(PageNumber.P003, 3, 4);
        Transform doll = GameObject.Find(molds + "dollcakePos/mold/Down_DollcakeLayer4").transform;
        Assert.Equal("cake4_2", doll.Find("cake2").GetComponent<UISprite>().spriteName);
        Assert.Equal("cakeLiquor4", GameObject.Find(molds + "dollcakePos/mold/liquor").GetComponent<UISprite>().spriteName);
        Assert.Equal(0.9f, doll.localScale.y, 3);
        BakeWithTheDial();
        EngineLoop.Run(5f);
        Assert.Equal(1f, doll.localScale.y, 3);
        EngineLoop.Run(4f);
        Assert.Equal("P917_SpreadDollCake", SceneManager.GetActiveScene().name);

        // The tart of its shape; its baked look fades in.
        BakeGame(PageNumber.P006, 5, 3);
        GameObject tart = GameObject.Find(molds + "tartPos/tart3");
        Assert.Equal("tartBefore5", tart.transform.Find("tartB").GetComponent<UISprite>().spriteName);
        BakeWithTheDial();
        EngineLoop.Run(5f);
        Assert.Equal(1f, tart.transform.Find("tartBefore").GetComponent<UI2DSprite>().alpha, 3);
        EngineLoop.Run(4f);
        Assert.Equal("P925_Jam", SceneManager.GetActiveScene().name);

        // Macarons and the cake roll show their trays.
        BakeGame(PageNumber.P002, 1, 1, 1, 1);
        Assert.NotNull(GameObject.Find(molds + "macaronPos"));
        BakeGame(PageNumber.P004, 1);
        Assert.NotNull(GameObject.Find(molds + "cakerollPos"));
    }

    // ---- P906: each layer is iced with the creams dragged over it; the creams are kept per layer
    static void RegisterSpreadScene()
    {
        SceneManager.SceneTable["P906_SpreadCake"] = () =>
        {
            PageBase();
            Prefab("UI/Tip/FingerMoveTip", null, typeof(FingerMoveTip));
            Particle("Particles/correctsmall");
            for (int i = 1; i <= 8; i++) Particle("Particles/P906_creamtools" + i);
            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P906Event));
            var layer = Add(bg, "CreamCakeLayer");
            for (int k = 1; k <= 4; k++) Add(layer, "cake" + k, typeof(UISprite));
            // The icing canvas covers the cake: 200 x 200 pixels, one world unit across.
            var cream = Add(layer, "cream", typeof(UITexture), typeof(CandyCanvas));
            cream.GetComponent<UITexture>().width = cream.GetComponent<UITexture>().height = 200;
            cream.transform.localScale = Vector3.one * 0.005f;
            var ui = Add(bg, "creamUILayer", typeof(Animator));
            var scroll = Add(ui, "Scroll View", typeof(UIScrollView));
            for (int i = 1; i <= 8; i++)
            {
                var icon = Locked(scroll, "icon_cream" + i, typeof(UISprite), typeof(BoxCollider2D), typeof(UIButton));
                icon.transform.position = new Vector3(1.2f, 0.9f - 0.2f * i, 0);
                Add(icon, "collision");
                icon.AddComponent<P906CreamDrag>().cloneOnDrag = true;
            }
            Add(null, "PBase", typeof(P906SpreadCake));
        };
    }

    /// Drags a cream tool from the shelf over the cake along the given points and lets go (the
    /// first move lifts a copy of the tool off the shelf; it paints from the next move on).
    static void Spread(int cream, params Vector3[] path)
    {
        GameObject icon = GameObject.Find("bgPanel/creamUILayer/Scroll View/icon_cream" + cream);
        var touch = Press(icon);
        foreach (var p in path) MoveTo(touch, p);
        Release(touch);
        EngineLoop.Run(0.6f);
    }

    static readonly Vector3[] Stroke = { new Vector3(-0.45f, 0, 0), new Vector3(0.45f, 0, 0), new Vector3(0.45f, 0.25f, 0), new Vector3(-0.45f, 0.25f, 0) };

    [Fact]
    public void CreamSpreadOverEachLayerIsKeptPerLayerAndTheThirdLayerGoesOnToStacking()
    {
        RegisterSpreadScene();
        var info = NewGame(PageNumber.P001, PageNumber.P906);
        info.p901_colorFlourNo = 1;
        info.p903_shapeNoList.AddRange(new[] { 2, 3, 1 });
        LoadAndRun("P906_SpreadCake", 0.5f);
        GameObject bg = GameObject.Find("bgPanel");
        Assert.Equal("cake2_1", GameObject.Find("bgPanel/CreamCakeLayer/cake1").GetComponent<UISprite>().spriteName);
        UICamera.Notify(bg, "CakeInFinish", null);
        UICamera.Notify(bg, "CreamUiInFinish", null);
        GameObject next = GameObject.Find("UI Root/Screen_TopRight").transform.GetChild(0).gameObject;

        // Layer 1: a touch at the cake's edge is too little icing (no Next); a stroke with cream 1,
        // then cream 4 over it.
        Spread(1, new Vector3(0.6f, 0.45f, 0), new Vector3(0.45f, 0.45f, 0));
        Assert.False(next.activeSelf);
        Spread(1, Stroke);
        Assert.True(next.activeSelf);
        Assert.True(GameObject.Find("bgPanel/creamUILayer/Scroll View/icon_cream1").activeSelf);
        Spread(4, Stroke);
        Assert.True(File.Exists(CakeBase.GetP906CreamTextureFilePath(1)));
        // A locked cream (2) is not dragged.
        Spread(2, Stroke);
        Assert.Null(GameObject.Find("bgPanel/creamUILayer/Scroll View/icon_cream2(clone)"));
        EngineLoop.Run(1f);
        Click(next.transform.Find("Next").gameObject);
        EngineLoop.Run(1.5f);
        Assert.Equal(new List<int> { 1, 4 }, info.p906_creamInfo[0]);
        Assert.True(bg.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CakeOut"));

        // Layers 2 and 3 come in smaller, in their own shapes.
        foreach (int layer in new[] { 2, 3 })
        {
            UICamera.Notify(bg, "CakeOutFinish", null);
            Assert.Equal("cake" + info.p903_shapeNoList[layer - 1] + "_1", GameObject.Find("bgPanel/CreamCakeLayer/cake1").GetComponent<UISprite>().spriteName);
            Assert.Equal(CakeBase.GetCakeLayerScaleRatio(layer), GameObject.Find("bgPanel/CreamCakeLayer").transform.localScale.x, 3);
            UICamera.Notify(bg, "CakeInFinish", null);
            Spread(layer == 2 ? 7 : 1, Stroke);
            EngineLoop.Run(1f);
            Click(next.transform.Find("Next").gameObject);
            EngineLoop.Run(1.5f);
        }
        Assert.Equal(new List<int> { 7 }, info.p906_creamInfo[1]);
        Assert.Equal(new List<int> { 1 }, info.p906_creamInfo[2]);
        UICamera.Notify(bg, "CakeOutFinish", null);
        EngineLoop.Run(3f);
        Assert.Equal("P907_FoldCake", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P907, info.currentModuleNumber);
    }

    // ---- P907: each layer hangs from the line; a tap drops it; where they settle is kept
    static void RegisterStackScene()
    {
        SceneManager.SceneTable["P907_FoldCake"] = () =>
        {
            PageBase();
            Particle("Particles/correctbig");
            Prefab("UI/Game/Cake/CreamCake/Prefabs/DropCreamCake", cake =>
            {
                var layer = Add(cake, "CreamCakeLayer");
                for (int k = 1; k <= 4; k++) Add(layer, "cake" + k, typeof(UISprite));
                Add(layer, "cream", typeof(UITexture));
            }, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CakeCollisionEvent));
            var bg = Add(null, "bgPanel", typeof(Animator));
            Add(bg, "CakeHoldLayer").transform.position = new Vector3(0, -0.5f, 0);
            Add(bg, "line");
            Add(bg, "TouchHolder", typeof(BoxCollider2D), typeof(NGUIEventDelegate));
            Add(bg, "edgeGround", typeof(BoxCollider2D));
            Add(null, "PBase", typeof(P907FoldCake));
            bg.AddComponent<P907Event>();
        };
    }

    [Fact]
    public void LayersDroppedFromTheLineKeepWhereTheySettledALayerOnTheGroundIsLostAndTheDessertSceneFollows()
    {
        RegisterStackScene();
        var info = NewGame(PageNumber.P001, PageNumber.P907);
        info.p901_colorFlourNo = 5;
        info.p903_shapeNoList.AddRange(new[] { 1, 2, 3 });
        info.p906_creamInfo.AddRange(new[] { new List<int> { 2 }, new List<int>(), new List<int> { 1 } });
        var icing = new Texture2D(4, 4);
        CakeBase.SaveP906CreamTexture(ref icing, 1);
        LoadAndRun("P907_FoldCake", 0.5f);
        GameObject bg = GameObject.Find("bgPanel"), line = GameObject.Find("bgPanel/line"), touch = GameObject.Find("bgPanel/TouchHolder");

        for (int layer = 1; layer <= 3; layer++)
        {
            GameObject cake = line.transform.GetChild(0).gameObject;
            Assert.Equal("DropCreamCake" + layer, cake.name);
            Assert.Equal("cake" + layer + "_2", cake.transform.Find("CreamCakeLayer/cake2").GetComponent<UISprite>().spriteName);
            Assert.Equal(CakeBase.GetCakeLayerScaleRatio(layer), cake.transform.localScale.x, 3);
            // Layer 2 got no icing: its cream is hidden; the others show what was spread.
            GameObject cream = cake.transform.Find("CreamCakeLayer/cream").gameObject;
            Assert.Equal(layer != 2, cream.activeSelf);
            if (layer == 1) Assert.NotNull(cream.GetComponent<UITexture>().mainTexture);

            // Once the line is in, a tap drops the layer where the line has carried it; taps wait
            // for the next layer.
            UICamera.Notify(bg, "LineInFinish", null);
            line.transform.position = new Vector3(0.1f * layer, 0.5f, 0);
            Tap(touch);
            Assert.Same(bg.transform, cake.transform.parent);
            Assert.Equal(RigidbodyType2D.Dynamic, cake.GetComponent<Rigidbody2D>().bodyType);
            Assert.False(touch.GetComponent<BoxCollider2D>().enabled);
            // The second layer misses the cake and falls on the ground.
            if (layer == 2) UICamera.Notify(cake, "OnCollisionEnter2D", new Collision2D { collider = GameObject.Find("bgPanel/edgeGround").GetComponent<BoxCollider2D>() });
            EngineLoop.Run(0.2f);
            UICamera.Notify(bg, "LineOutFinish", null);
            EngineLoop.Run(0.5f);
        }
        Assert.Equal(new[] { 1, 3 }, info.p907_cakeLocalPositionList.Keys);
        Assert.Equal(new Vector3(0.1f, 1f, 0), info.p907_cakeLocalPositionList[1]);
        Assert.Equal(new Vector3(0.3f, 1f, 0), info.p907_cakeLocalPositionList[3]);
        EngineLoop.Run(4f);
        Assert.Equal("P001_Creamcake", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P908, info.currentModuleNumber);
    }

    // ---- P908 (in the dessert scene): powder shaken from a bottle over the cake stays on it and is
    // kept; Next goes on to the decorations in the same scene
    static UIAtlas Atlas(string path, int size, params string[] sprites)
    {
        var atlas = Prefab(path, null, typeof(UIAtlas)).GetComponent<UIAtlas>();
        var tex = new Texture2D(size, size);
        tex.SetPixels(Array.ConvertAll(new Color[size * size], c => Color.white));
        atlas.texture = tex;
        foreach (var n in sprites) atlas.spriteList.Add(new UISpriteData { name = n, width = size, height = size });
        return atlas;
    }

    static void RegisterPowderScene(bool planform)
    {
        SceneManager.SceneTable["P001_Creamcake"] = () =>
        {
            GameObject root = PageBase();
            UIAtlas cakeAtlas = Atlas("Test/CakeAtlas", 300, "cake1_1", "cake2_1", "cake3_1");
            UIAtlas powderAtlas = Atlas("Test/PowderAtlas", 20, "powder1", "powder3");
            Prefab("UI/Game/Cake/CreamCake/Prefabs/Final_CreamCake", cake =>
            {
                var layers = Add(cake, "CakeLayer", typeof(UIPanel));
                for (int i = 1; i <= 3; i++)
                {
                    var layer = Add(layers, "CreamCakeLayer" + i);
                    for (int k = 1; k <= 4; k++) Add(layer, "cake" + k, typeof(UISprite));
                    var top = layer.transform.Find("cake1").GetComponent<UISprite>();
                    top.atlas = cakeAtlas;
                    top.width = top.height = 300;
                    Add(layer, "cream", typeof(UITexture));
                }
                Add(cake, "PowderLayer", typeof(UIWidget)).GetComponent<UIWidget>().width = 300;
                cake.transform.Find("PowderLayer").GetComponent<UIWidget>().height = 300;
                Add(cake, "DecoLayer");
            }, typeof(CreamCake));
            // The powder shelf: twelve bottles (each with its mouth), the powder piece they copy.
            // Under the UI root's scale: one pixel is 2/768 world units.
            var powder = Add(root, "P908_PowderLayer");
            powder.transform.localScale = Vector3.one * (2f / 768f);
            powder.SetActive(false);
            Add(powder, "(finger)", typeof(UISprite));
            Add(powder, "fingerPoint");
            Add(powder, "(powderOriginal)", typeof(UISprite));
            var shelf = Add(powder, "shelf", typeof(UIScrollView));
            shelf.transform.localPosition = new Vector3(460, 0, 0);
            for (int i = 1; i <= 12; i++)
            {
                var bottle = Locked(shelf, "powder" + i, typeof(UISprite), typeof(BoxCollider2D), typeof(EventListener_NGUI));
                bottle.GetComponent<UISprite>().atlas = powderAtlas;
                Add(bottle, "bottleMouthPoint");
            }
            powder.AddComponent<PowderBottles>().m_IsPlanform = planform;
            var deco = Add(root, "P909_DecoLayer");
            deco.SetActive(false);
            var bg = Add(null, "bgPanel");
            Add(bg, "cakePos").transform.localScale = Vector3.one * 0.005f;
            Add(bg, "dish", typeof(UISprite));
            Add(null, "PBase", typeof(P001Scene));
        };
    }

    /// Drags a bottle off the shelf to the left and shakes it over the cake.
    static void ShakeBottle(GameObject bottle, int shakes)
    {
        var touch = Press(bottle);
        MoveTo(touch, bottle.transform.position + new Vector3(-0.5f, 0, 0));
        MoveTo(touch, new Vector3(0.1f, 0.5f, 0));
        for (int i = 0; i < shakes; i++) MoveTo(touch, new Vector3(0.1f * (i % 3), 0.5f + 0.05f * (i % 2), 0));
        Release(touch);
        EngineLoop.Run(1.5f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)] // planform bottles: one piece a burst, dropped just below the mouth
    public void PowderShakenOverTheCakeStaysOnItIsKeptAndNextGoesOnToDecorating(bool planform)
    {
        RegisterPowderScene(planform);
        var info = NewGame(PageNumber.P001, PageNumber.P908);
        info.p901_colorFlourNo = 1;
        for (int i = 1; i <= 3; i++)
        {
            info.p903_shapeNoList.Add(i);
            info.p906_creamInfo.Add(new List<int>());
            info.p907_cakeLocalPositionList[i] = Vector3.zero;
        }
        LoadAndRun("P001_Creamcake", 1.5f);
        Transform powderLayer = GameObject.Find("bgPanel/cakePos").transform.GetChild(0).Find("PowderLayer");
        GameObject shelf = GameObject.Find("UI Root/P908_PowderLayer/shelf");

        // A locked bottle (3) does not leave the shelf.
        ShakeBottle(shelf.transform.Find("powder3").gameObject, 10);
        Assert.Equal(0, powderLayer.childCount);

        // Bottle 1 shaken over the cake: the powder that lands stays on the cake.
        ShakeBottle(shelf.transform.Find("powder1").gameObject, 40);
        int landed = powderLayer.childCount;
        Assert.True(landed > 0);
        Assert.Equal("powder1", powderLayer.GetChild(0).GetComponent<UISprite>().spriteName);
        Assert.Null(GameObject.Find("bgPanel/(depth_2000)/powder1(Clone)"));

        // Next: what landed is kept for the later steps, and the decorations come in this scene.
        Click(GameObject.Find("UI Root/Screen_TopRight").transform.GetChild(0).Find("Next").gameObject);
        Assert.Equal(landed, info.p908_powderInfoList.Count);
        Assert.Equal(powderLayer.GetChild(0).localPosition, info.p908_powderInfoList[0].localPosition);
        EngineLoop.Run(1f);
        Assert.Equal(PageNumber.P909, info.currentModuleNumber);
        Assert.True(GameObject.Find("UI Root/P909_DecoLayer").activeSelf);
        Assert.Equal("P001_Creamcake", SceneManager.GetActiveScene().name);
    }
}
