// Making a dessert (job 7): the macaron steps (P912 molds, P913 cream, P914 sugar) and the doll cake
// steps (P915 doll, P916 stirring, P917 spreading). Each step's scene is built here as the Unity
// scene holds it; the player's touches go through UICamera.Notify, time through EngineLoop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using static SceneKit;

/// <summary>
/// These tests exercise the macaron and doll cake steps, each in a scene built here. Drags use
/// Press, MoveTo and Release with world points, and animation events are sent by hand through
/// UICamera.Notify.
/// </summary>
public class MacaronDollStepTests : EngineTest
{
    /// Pulled left out of its menu, then carried through world points and let go.
    static void DragOutLeft(GameObject go, params Vector3[] path)
    {
        Vector3 from = go.transform.position;
        Press(go, from);
        MoveTo(from + new Vector3(-0.3f, 0, 0));
        EngineLoop.Run(0.2f);
        foreach (Vector3 to in path) MoveTo(to);
        Release();
    }

    /// <summary>
    /// Each listed particle prefab is registered with a 1 s duration and lifetime, so effects end
    /// within the tests' short runs.
    /// </summary>
    static void Particles(params string[] paths)
    {
        foreach (var path in paths)
        {
            var main = Prefab(path, null, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>().main;
            main.duration = 1f;
            main.startLifetime = 1f;
        }
    }

    // ---- P912: the macaron molds
    static void RegisterMacaronMoldsScene()
    {
        SceneManager.SceneTable["P912_MacaronMolds"] = () =>
        {
            GameObject root = PageBase();
            Particles("Particles/correctsmall", "Particles/correctbig");
            var bg = Add(null, "bgPanel");
            var tray = Add(bg, "box", typeof(BoxCollider2D));
            var slots = Add(tray, "molds");
            // Three tray slots sit at x = -0.3, 0 and 0.3 and start inactive. A slot can be found
            // by path only once a mold has filled it.
            var molds = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                molds[i] = Add(slots, "slot" + (i + 1));
                molds[i].transform.position = new Vector3(-0.3f + 0.3f * i, 0, 0);
                // Each slot has mold1 and mold2 children with an "up" sprite. The test reads
                // slot1's mold1 and slot2's mold2.
                foreach (var m in new[] { "mold1", "mold2" }) Add(Add(molds[i], m, typeof(UISprite)), "up", typeof(UISprite));
                Add(molds[i], "cream", typeof(UISprite));
                molds[i].SetActive(false);
            }
            var menu = Add(root, "MoldUI", typeof(Animator));
            var scroll = Add(menu, "Scroll View", typeof(UIScrollView));
            // The menu's animation callback receives the scroll view, and the MoldInFinish event
            // goes through this component.
            menu.AddComponent<AnimationEventCallback_P912>().m_ScrollView = scroll.GetComponent<UIScrollView>();
            var items = new GameObject[6];
            for (int i = 1; i <= 6; i++)
            {
                items[i - 1] = Locked(scroll, "icon_mold" + i, typeof(UISprite), typeof(BoxCollider2D), typeof(EventListener_NGUI), typeof(UIDragScrollView));
                // The six menu items sit at x = 1.1, from y = 0.5 (item 1) down to -1.0 (item 6).
                items[i - 1].transform.position = new Vector3(1.1f, 0.8f - 0.3f * i, 0);
            }
            var scene = Add(bg, "Scene", typeof(Animator));
            var page = Add(null, "PBase");
            // PBase is turned off while P912 and the scene's event callback get their references,
            // then turned on.
            page.SetActive(false);
            var step = page.AddComponent<P912>();
            step.m_ScrollViewAnimator = menu.GetComponent<Animator>(); step.m_SceneAnimator = scene.GetComponent<Animator>();
            step.m_ScrollView = scroll.GetComponent<UIScrollView>(); step.m_ScrollViewItems = items; step.m_Molds = molds;
            step.m_BoxCollider = tray.GetComponent<BoxCollider2D>();
            step.m_BowlSkAnimation = Add(bg, "bowl", typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation)).GetComponent<Spine.Unity.SkeletonAnimation>();
            var events = scene.AddComponent<AnimationEventCallback_P912_Scene>();
            events.m_SceneAnimator = step.m_SceneAnimator; events.m_ScrollViewAnimator = step.m_ScrollViewAnimator; events.m_P912 = step;
            page.SetActive(true);
        };
    }

    [Fact]
    public void MacaronMoldsFillTheTrayInTurnAreSavedAsShapesAndTheBowlPoursOnToBaking()
    {
        RegisterMacaronMoldsScene();
        var info = NewGame(PageNumber.P002, PageNumber.P912);
        info.p901_colorFlourNo = 3;
        LoadAndRun("P912_MacaronMolds", 1f);
        // Flour colour 3 gives every slot's cream sprite the name "moldcream3".
        Assert.Equal("moldcream3", GameObject.Find("bgPanel").transform.Find("box/molds/slot1/cream").GetComponent<UISprite>().spriteName);
        GameObject Item(int n) => GameObject.Find("UI Root/MoldUI/Scroll View/icon_mold" + n);

        // Until the menu has slid in (its animation event) a tap does nothing.
        Click(Item(4));
        EngineLoop.Run(1f);
        // Before MoldInFinish, the tap on item 4 filled no slot, so slot1 is still inactive.
        Assert.Null(GameObject.Find("bgPanel/box/molds/slot1"));
        UICamera.Notify(GameObject.Find("UI Root/MoldUI"), "Callback", "MoldInFinish");

        // A tap flies mold 4 into the first slot.
        Click(Item(4));
        EngineLoop.Run(1f);
        Assert.Equal("mold4_up", GameObject.Find("bgPanel/box/molds/slot1/mold1/up").GetComponent<UISprite>().spriteName);

        // Dragged out of the menu but let go away from the tray, mold 1 goes back; dropped on the
        // tray it fills the second slot.
        DragOutLeft(Item(1), new Vector3(0.5f, 0.9f, 0));
        EngineLoop.Run(0.5f);
        Assert.Null(GameObject.Find("bgPanel/box/molds/slot2"));
        DragOutLeft(Item(1), new Vector3(0.2f, -0.2f, 0));
        EngineLoop.Run(1.2f);
        Assert.Equal("mold1_up", GameObject.Find("bgPanel/box/molds/slot2/mold2/up").GetComponent<UISprite>().spriteName);
        Assert.False(NextButton().activeInHierarchy);

        // A third fills the tray (Next shows), a fourth replaces the first slot.
        Click(Item(4));
        EngineLoop.Run(1f);
        Click(Item(1));
        EngineLoop.Run(1f);
        Assert.True(NextButton().activeInHierarchy);

        // Next: the molds are handed on as shapes in tray order; the bowl comes in and pours (its
        // animation events), the lid closes and the next module's scene loads.
        Click(NextButton());
        // The shapes are written during the Next click, in tray order: slot 1 = 1, slot 2 = 1,
        // slot 3 = 4.
        Assert.Equal(new List<int> { 1, 1, 4 }, info.p903_shapeNoList);
        GameObject scene = GameObject.Find("bgPanel/Scene");
        UICamera.Notify(scene, "Callback", "BowlInFinish");
        EngineLoop.Run(1.2f);
        Assert.True(scene.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BowlPour1"));
        // The pour and lid events are sent in this order. Four seconds then covers the load of the
        // baking scene.
        foreach (var e in new[] { "Pour1Finish", "Pour2Finish", "CoverInFinish" }) UICamera.Notify(scene, "Callback", e);
        EngineLoop.Run(4f);
        Assert.Equal("P905_Bake", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P905, info.currentModuleNumber);
    }

    // ---- P915: the doll (body first, then cloth, hair and head decoration through the tabs)
    static void RegisterMakeDollScene()
    {
        SceneManager.SceneTable["P915_MakeDoll"] = () =>
        {
            GameObject root = PageBase();
            Particles("Particles/correctsmall", "Particles/correctbig");
            Add(root, "dragOutPanel");
            var menu = Add(root, "Screen_Right", typeof(Animator), typeof(P915Event));
            // The shelf area covers x 0.9 to 1.3 and y -1 to 1. A drop at (1.1, 0.5) therefore
            // counts as over the shelf and chooses nothing.
            var shelfArea = Add(menu, "shelfArea", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            shelfArea.transform.position = new Vector3(1.1f, 0, 0);
            shelfArea.size = new Vector2(0.4f, 2f);
            var shelves = new[] { ("bodyScroll", "dollshelf", 6), ("partScroll", "clothshelf", 8), ("partScroll", "hairshelf", 8), ("partScroll", "headshelf", 8) };
            foreach (var (scrollName, shelfName, count) in shelves)
            {
                // bodyScroll holds only the doll shelf. The three part shelves share partScroll,
                // which is created once and found again on later passes.
                var scroll = menu.transform.Find(scrollName)?.gameObject ?? Add(menu, scrollName, typeof(UIScrollView));
                var shelf = Add(scroll, shelfName);
                for (int i = 1; i <= count; i++)
                {
                    var item = Locked(shelf, "item" + i, typeof(UISprite), typeof(BoxCollider2D));
                    // Items in each shelf sit at x = 1.1, from y = 0.6 for item 1 downwards in
                    // steps of 0.2.
                    item.transform.position = new Vector3(1.1f, 0.8f - 0.2f * i, 0);
                    Add(item, "correct").SetActive(false);
                    var drag = item.AddComponent<P915DragDropItem>();
                    // With cloneOnDrag, dragging leaves the shelf item in place; after the failed
                    // drop the test still finds head5 active.
                    drag.cloneOnDrag = true;
                    drag.scrollBackTouchCollider = shelfArea;
                }
            }
            foreach (var tag in new[] { "hairTag", "headTag", "clothTag" }) Add(menu, tag, typeof(BoxCollider2D));
            var bg = Add(null, "bgPanel");
            Add(bg, "dollhint");
            var doll = Add(bg, "DollLayer");
            // The doll starts at local x = -0.4, the drop point used for the head decoration.
            // After Next it must move to x = 0.
            doll.transform.localPosition = new Vector3(-0.4f, 0, 0);
            // Every doll part starts hidden and shows only once chosen.
            foreach (var part in new[] { "body", "cloth", "headdeco" }) Add(doll, part, typeof(UISprite)).SetActive(false);
            foreach (var part in new[] { "hairup", "hairdown" }) Add(doll, part, typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation)).SetActive(false);
            Add(doll, "shadow").SetActive(false);
            Add(null, "PBase", typeof(P915MakeDoll));
        };
    }

    [Fact]
    public void TheDollTakesABodyThenClothAndHairFromTheTabsAndMovesOnToStirring()
    {
        RegisterMakeDollScene();
        var info = NewGame(PageNumber.P003, PageNumber.P915);
        LoadAndRun("P915_MakeDoll", 1f);
        GameObject menu = GameObject.Find("UI Root/Screen_Right"), doll = GameObject.Find("bgPanel/DollLayer");
        Assert.False(NextButton().activeInHierarchy);

        // A body: it flies onto the doll, which gets hair 1 by default; then Next may be pressed.
        Click(GameObject.Find("UI Root/Screen_Right/bodyScroll/dollshelf/item2"));
        EngineLoop.Run(1f);
        Assert.Equal("dollBody2", doll.transform.Find("body").GetComponent<UISprite>().spriteName);
        Assert.Equal((2, 1), (info.p915_bodyNo, info.p915_hairNo));
        Assert.True(doll.transform.Find("hairup").gameObject.activeSelf);
        Assert.True(NextButton().activeInHierarchy);

        // Next opens the parts shelf on the cloth tab.
        Click(NextButton());
        // The parts shelf's entry event is sent by hand before the first cloth tap.
        UICamera.Notify(menu, "UI2InStart", null);
        Click(GameObject.Find("UI Root/Screen_Right/partScroll/clothshelf/item5"));
        EngineLoop.Run(1f);
        Assert.Equal(5, info.p915_clothNo);
        Assert.Equal("dollCloth5", doll.transform.Find("cloth").GetComponent<UISprite>().spriteName);
        // The chosen cloth item shows its "correct" mark.
        Assert.True(GameObject.Find("UI Root/Screen_Right/partScroll/clothshelf/item5/correct").activeSelf);

        // The hair tab: the shelf changes while hidden (the animation's event); hair 6 is a skin.
        Click(GameObject.Find("UI Root/Screen_Right/hairTag"));
        // The tab swap happens on the ChangeTab event, after which the cloth shelf is no longer
        // found.
        UICamera.Notify(menu, "ChangeTab", null);
        Assert.Null(GameObject.Find("UI Root/Screen_Right/partScroll/clothshelf"));
        Click(GameObject.Find("UI Root/Screen_Right/partScroll/hairshelf/item6"));
        EngineLoop.Run(1f);
        Assert.Equal(6, info.p915_hairNo);
        // Hair is a Spine skin: hair 6 sets the skin "hair06" on hairdown.
        Assert.Equal("hair06", doll.transform.Find("hairdown").GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.Skin.Name);
        // No head decoration has been chosen yet, so its number is still 0.
        Assert.Equal(0, info.p915_headDecoNo);

        // A head decoration dragged but let go over the shelf is not chosen; dropped on the doll it is.
        Click(GameObject.Find("UI Root/Screen_Right/headTag"));
        UICamera.Notify(menu, "ChangeTab", null);
        GameObject head5 = GameObject.Find("UI Root/Screen_Right/partScroll/headshelf/item5");
        DragOutLeft(head5, new Vector3(1.1f, 0.5f, 0));
        EngineLoop.Run(1f);
        Assert.Equal(0, info.p915_headDecoNo);
        Assert.True(head5.activeSelf);
        DragOutLeft(head5, new Vector3(-0.4f, 0.2f, 0));
        EngineLoop.Run(1f);
        Assert.Equal(5, info.p915_headDecoNo);
        Assert.Equal("dollHead5", doll.transform.Find("headdeco").GetComponent<UISprite>().spriteName);

        // Next: the doll moves to the middle and the next module's scene loads.
        Click(NextButton());
        // In 0.6 s the doll reaches the middle; another 4.5 s covers the load of the stirring
        // scene.
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, doll.transform.localPosition.x);
        EngineLoop.Run(4.5f);
        Assert.Equal("P916_StirMaterial", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P916, info.currentModuleNumber);
    }

    // ---- P914: the sugar on the three macarons
    static GameObject MacaronInScene(GameObject parent, string name)
    {
        // The macaron has three layers at x = -0.4, 0 and 0.4, each with a top, bottom, cream and
        // sugar sprite. Macaron is added once all of them exist.
        var cake = Add(parent, name);
        var layers = Add(cake, "CakeLayer", typeof(UIPanel));
        for (int i = 1; i <= 3; i++)
        {
            var layer = Add(layers, "macaronlayer" + i);
            layer.transform.position = new Vector3(-0.8f + 0.4f * i, 0, 0);
            foreach (var n in new[] { "macarondown", "macaronup", "cream", "sugar" }) Add(layer, n, typeof(UISprite));
        }
        Add(cake, "DecoLayer");
        cake.AddComponent<Macaron>();
        return cake;
    }

    static void RegisterMacaronSugarScene()
    {
        SceneManager.SceneTable["P914_MacaronSugar"] = () =>
        {
            GameObject root = PageBase();
            Particles("Particles/correctsmall", "Particles/correctbig");
            Add(root, "dragOutPanel");
            var scroll = Add(Add(root, "P914_MacaronSugarLayer"), "scroll", typeof(UIScrollView));
            for (int i = 1; i <= 12; i++)
            {
                // The D2 format names the items item01 to item12, and their sprites are sugar1 to
                // sugar12. At 0.002 scale they stack down from y = 0.75.
                var item = Locked(scroll, $"item{i:D2}", typeof(UISprite), typeof(BoxCollider2D), typeof(P914DragDropItem));
                item.GetComponent<UISprite>().spriteName = "sugar" + i;
                item.GetComponent<P914DragDropItem>().cloneOnDrag = true;
                item.transform.position = new Vector3(1.1f, 0.9f - 0.15f * i, 0);
                item.transform.localScale = Vector3.one * 0.002f;
            }
            MacaronInScene(Add(null, "bgPanel"), "Final_Macaron");
            Add(null, "PBase", typeof(P914MacaronSugar));
        };
    }

    [Fact]
    public void SugarGoesOnTheMacaronsInTurnThenWhereDroppedAndTheStepGoesOnToDecorating()
    {
        RegisterMacaronSugarScene();
        var info = NewGame(PageNumber.P002, PageNumber.P914);
        info.p901_colorFlourNo = 2;
        // Shape and cream are read per macaron. Macaron 2 has shape 4 and cream 7, so its cream
        // sprite is "cream4_7".
        info.p903_shapeNoList.AddRange(new[] { 1, 4, 4 });
        info.p913_macaronCreamList.AddRange(new[] { 1, 7, 4 });
        LoadAndRun("P914_MacaronSugar", 1f);
        GameObject Item(int n) => GameObject.Find($"UI Root/P914_MacaronSugarLayer/scroll/item{n:D2}");
        Transform Sugar(int i) => GameObject.Find("bgPanel/Final_Macaron/CakeLayer").transform.Find("macaronlayer" + i + "/sugar");
        // The macarons show the shapes and creams made before; no sugar yet.
        Assert.Equal("cream4_7", GameObject.Find("bgPanel/Final_Macaron/CakeLayer/macaronlayer2/cream").GetComponent<UISprite>().spriteName);
        Assert.False(Sugar(1).gameObject.activeSelf);

        // While a macaron has none, a tap or a drop anywhere sugars the first bare one.
        Click(Item(7));
        EngineLoop.Run(0.8f);
        Click(Item(1));
        EngineLoop.Run(0.8f);
        Assert.Equal("sugar7", Sugar(1).GetComponent<UISprite>().spriteName);
        Assert.False(NextButton().activeInHierarchy);
        DragOutLeft(Item(8), new Vector3(0.5f, 0.8f, 0));
        EngineLoop.Run(0.8f);
        Assert.Equal(new List<int> { 7, 1, 8 }, info.p914_macaronSugarList);
        Assert.True(NextButton().activeInHierarchy);

        // All sugared: a drop replaces the sugar of the macaron under it; a miss flies back.
        DragOutLeft(Item(2), Sugar(2).position);
        EngineLoop.Run(0.8f);
        DragOutLeft(Item(5), new Vector3(0.5f, 0.8f, 0));
        EngineLoop.Run(0.8f);
        Assert.Equal(new List<int> { 7, 2, 8 }, info.p914_macaronSugarList);
        Assert.Equal("sugar2", Sugar(2).GetComponent<UISprite>().spriteName);
        Assert.True(Item(5).activeSelf);
        // A tap now goes round from the last one placed: after 2 comes 3.
        Click(Item(1));
        EngineLoop.Run(0.8f);
        Assert.Equal(new List<int> { 7, 2, 1 }, info.p914_macaronSugarList);

        Click(NextButton());
        EngineLoop.Run(4f);
        // The deco step P909 runs in the macaron dessert's own scene.
        Assert.Equal("P002_Macaron", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P909, info.currentModuleNumber);
    }

    // ---- P917: cream spread over the doll cake with the brushes
    static void DollCakePrefab(string path)
    {
        Prefab(path, cake =>
        {
            var doll = Add(cake, "DollLayer");
            foreach (var part in new[] { "body", "cloth", "headdeco", "hairup", "hairdown" }) Add(doll, part, typeof(UISprite));
            var layer = Add(Add(cake, "CakeLayer", typeof(UIPanel)), "DollcakeLayer");
            for (int k = 1; k <= 3; k++) Add(layer, "cake" + k, typeof(UISprite));
            var cream = Add(layer, "cream", typeof(UITexture), typeof(CandyCanvas), typeof(BoxCollider2D));
            // The cream canvas is 200 × 200 px. Under bgPanel's 0.002 scale it spans 0.4 world
            // units, from -0.2 to 0.2 around the cake.
            cream.GetComponent<UITexture>().width = cream.GetComponent<UITexture>().height = 200;
            Add(cake, "DecoLayer");
        }, typeof(DollCake));
    }

    static void RegisterSpreadDollCakeScene()
    {
        SceneManager.SceneTable["P917_SpreadDollCake"] = () =>
        {
            PageBase();
            Particles("Particles/correctbig");
            // There is one particle prefab for each of the eight brushes.
            for (int i = 1; i <= 8; i++) Particles("Particles/P917_creamtools" + i);
            Prefab("UI/Tip/FingerMoveTip", null, typeof(FingerMoveTip));
            DollCakePrefab("UI/Game/Cake/Dollcake/Prefabs/Final_Dollcake2");
            // NGUI's pixel units: 500 px to a world unit.
            var bg = Add(null, "bgPanel", typeof(P917Event));
            bg.transform.localScale = Vector3.one * 0.002f;
            Add(bg, "cakePos");
            var tools = Add(bg, "creamUILayer");
            var scroll = Add(tools, "Scroll View", typeof(UIScrollView));
            for (int i = 1; i <= 8; i++)
            {
                var icon = Locked(scroll, "icon_cream" + i, typeof(UISprite), typeof(BoxCollider2D), typeof(UIButton));
                // The brushes sit at x = 1.1, from y = 0.7 down to -0.7.
                icon.transform.position = new Vector3(1.1f, 0.9f - 0.2f * i, 0);
                Add(icon, "collision");
                Add(icon, "icon", typeof(UISprite));
                // Brushes are cloned on drag, so the shelf icon stays available and the test can
                // find it active after a stroke.
                icon.AddComponent<P917CreamDrag>().cloneOnDrag = true;
            }
            Add(null, "PBase", typeof(P917SpreadDollCake));
        };
    }

    /// A brush pulled off its shelf and drawn through these points (the cake's cream spans ±0.2).
    static void Spread(GameObject brush, params Vector3[] path)
    {
        DragOutLeft(brush, path);
        EngineLoop.Run(0.6f);
    }

    [Fact]
    public void CreamSpreadOverEnoughOfTheDollCakeIsKeptAndTheStepGoesOnToPowder()
    {
        RegisterSpreadDollCakeScene();
        var info = NewGame(PageNumber.P003, PageNumber.P917);
        info.p901_colorFlourNo = 4;
        info.p903_shapeNoList.Add(2);
        LoadAndRun("P917_SpreadDollCake", 1f);
        // The doll cake of the chosen shape is loaded, coloured by the flour.
        Transform cake = GameObject.Find("bgPanel/cakePos").transform.GetChild(0);
        // Shape 2 picks the sprite "cake2_1" for the first piece. Flour 4 tints it with the first
        // colour GetCakeColorByFlourColorNo returns.
        Assert.Equal("cake2_1", cake.Find("CakeLayer/DollcakeLayer/cake1").GetComponent<UISprite>().spriteName);
        Assert.Equal((Color)CakeBase.GetCakeColorByFlourColorNo(4)[0], cake.Find("CakeLayer/DollcakeLayer/cake1").GetComponent<UISprite>().color);
        // Brushes respond only after the cream UI's entry event, sent here by hand.
        UICamera.Notify(GameObject.Find("bgPanel"), "CreamUiInFinish", null);
        GameObject Brush(int n) => GameObject.Find("bgPanel/creamUILayer/Scroll View/icon_cream" + n);

        // A stroke that barely touches the cream is not enough: no Next, nothing kept.
        Spread(Brush(4), new Vector3(0.8f, 0.5f, 0), new Vector3(0, 0.24f, 0));
        Assert.False(NextButton().activeInHierarchy);
        Assert.Empty(info.p917_creamInfo);
        // Across the cake it is: the cream is kept and saved as a picture; the brush flies back.
        Spread(Brush(4), new Vector3(-0.25f, 0, 0), new Vector3(0.25f, 0, 0));
        Assert.True(NextButton().activeInHierarchy);
        // The first kept cream is written to the texture file for index 0.
        Assert.True(System.IO.File.Exists(CakeBase.GetP917CreamTextureFilePath(0)));
        Assert.True(Brush(4).activeSelf);
        // Another cream starts a clean canvas; the creams are kept in order.
        Spread(Brush(1), new Vector3(-0.25f, 0, 0), new Vector3(0.25f, 0, 0));
        // Each kept cream is appended, so brush 4 and then brush 1 give 4, 1.
        Assert.Equal(new List<int> { 4, 1 }, info.p917_creamInfo);

        Click(NextButton());
        EngineLoop.Run(4f);
        // After spreading, the game returns to the doll cake scene with module P908.
        Assert.Equal("P003_Dollcake", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P908, info.currentModuleNumber);
    }

    // ---- P913: cream piped on each macaron by joining the dots of the cream's picture
    static void RegisterMacaronCreamScene()
    {
        SceneManager.SceneTable["P913_MacaronCream"] = () =>
        {
            PageBase();
            Particles("Particles/correctsmall", "Particles/correctbig", "Particles/p005touch");
            // NGUI's pixel units: 500 px to a world unit.
            var bg = Add(null, "bgPanel");
            // The dots and bottles are placed in world units while the sprites keep NGUI pixel
            // sizes.
            bg.transform.localScale = Vector3.one * 0.002f;
            var scene = Add(bg, "Scene", typeof(Animator));
            var cake = Add(scene, "macaron");
            foreach (var n in new[] { "macarondown", "macaronup", "cream" }) Add(cake, n, typeof(UISprite));
            var atlas = Add(scene, "atlas", typeof(UIAtlas)).GetComponent<UIAtlas>();
            // The atlas holds 6 shapes × 8 creams named cream{shape}_{cream}, all 120 × 80. The
            // piped cream sprite must take that size.
            for (int shape = 1; shape <= 6; shape++)
                for (int c = 1; c <= 8; c++) atlas.spriteList.Add(new UISpriteData { name = $"cream{shape}_{c}", width = 120, height = 80 });
            cake.transform.Find("cream").GetComponent<UISprite>().atlas = atlas;

            var bottles = Add(bg, "CreamBottles");
            // The bottles start hidden until the scene shows them.
            bottles.SetActive(false);
            var scroll = Add(bottles, "Scroll View", typeof(UIScrollView));
            for (int i = 1; i <= 8; i++)
            {
                var bottle = Locked(scroll, "icon_cream" + i, typeof(UISprite), typeof(BoxCollider2D), typeof(EventListener_NGUI), typeof(UIButtonScale), typeof(UIDragScrollView));
                bottle.transform.position = new Vector3(1.1f, 0.9f - 0.2f * i, 0);
                Add(bottle, "drawPos");
            }
            var graphs = Add(bg, "graphs", typeof(UIWidget));
            for (int i = 1; i <= 8; i++)
            {
                var graph = Add(graphs, "draw" + i);
                for (int d = 1; d <= 3; d++)
                {
                    var dot = Add(graph, "dot" + d, typeof(UISprite));
                    dot.GetComponent<UISprite>().width = dot.GetComponent<UISprite>().height = 20;
                    // Each graph has three dots at x = -0.3, 0 and 0.3 and y = 0.3, the same
                    // points the test's Dot(d) returns.
                    dot.transform.position = new Vector3(-0.3f + 0.3f * (d - 1), 0.3f, 0);
                }
                graph.SetActive(false);
            }
            // The line sprite starts hidden; CreamBottles_P913 receives it as m_LineOriginal.
            var line = Add(bg, "line", typeof(UISprite));
            line.SetActive(false);
            var creamBottles = bottles.AddComponent<CreamBottles_P913>();
            creamBottles.m_GraphsParent = graphs; creamBottles.m_LineOriginal = line;

            var page = Add(null, "PBase");
            page.SetActive(false);
            // P913 gets its references while PBase is inactive and starts when it is turned on.
            var step = page.AddComponent<P913>();
            step.m_CreamBottels = creamBottles; step.m_SceneAnimtor = scene.GetComponent<Animator>(); step.m_Cake = cake;
            step.m_CakeAtlasPath = "UI/Game/Cake/Macaron/";
            page.SetActive(true);
        };
    }

    [Fact]
    public void CreamIsPipedOnEachMacaronByJoiningItsDotsFromEitherEndAndTheStepGoesOnToSugar()
    {
        RegisterMacaronCreamScene();
        var info = NewGame(PageNumber.P002, PageNumber.P913);
        info.p901_colorFlourNo = 5;
        info.p903_shapeNoList.AddRange(new[] { 3, 1, 6 });
        LoadAndRun("P913_MacaronCream", 1f);
        GameObject cake = GameObject.Find("bgPanel/Scene/macaron");
        // The top of macaron 1 combines shape 3 and flour 5 as "macaron_UP3_5".
        Assert.Equal("macaron_UP3_5", cake.transform.Find("macaronup").GetComponent<UISprite>().spriteName);
        Vector3 Dot(int d) => new Vector3(-0.3f + 0.3f * (d - 1), 0.3f, 0);
        // A bottle pulled out of the shelf; its nozzle goes through these points, then the finger lifts.
        void Pipe(int cream, params int[] dots)
        {
            GameObject bottle = GameObject.Find("bgPanel/CreamBottles/Scroll View/icon_cream" + cream);
            // The bottle is pressed at its shelf position and pulled 0.3 left before the piping
            // moves.
            Vector3 from = bottle.transform.position, start = from + new Vector3(-0.3f, 0, 0);
            Press(bottle, from);
            MoveTo(start);
            EngineLoop.Run(0.3f);
            // The nozzle passes the origin before going to the dots.
            MoveTo(new Vector3(0, 0, 0));
            foreach (int d in dots) MoveTo(Dot(d));
            Release();
        }

        // Dot 2 skipped does not join 1 to 3; lifted unfinished, the piping is lost.
        Pipe(4, 1, 3);
        EngineLoop.Run(1f);
        Assert.False(cake.transform.Find("cream").gameObject.activeSelf);
        // From dot 1 to 3: the cream of bottle 4 on the first macaron (shape 3).
        Pipe(4, 1, 2, 3);
        EngineLoop.Run(1f);
        Assert.Equal("cream3_4", cake.transform.Find("cream").GetComponent<UISprite>().spriteName);
        Assert.Equal((120, 80), (cake.transform.Find("cream").GetComponent<UISprite>().width, cake.transform.Find("cream").GetComponent<UISprite>().height));
        // The cream is shown on the macaron but not saved until all three are piped.
        Assert.Empty(info.p913_macaronCreamList);
        // The next macaron comes in; from the last dot back to the first counts too.
        EngineLoop.Run(3f);
        // Three seconds brings in macaron 2, whose shape is 1.
        Assert.Equal("macaron_UP1_5", cake.transform.Find("macaronup").GetComponent<UISprite>().spriteName);
        // Dots in reverse order, 3 then 2 then 1, also complete the piping.
        Pipe(1, 3, 2, 1);
        EngineLoop.Run(4f);
        // A tapped bottle waits with its nozzle on dot 1; taken from there, it pipes on.
        Click(GameObject.Find("bgPanel/CreamBottles/Scroll View/icon_cream7"));
        EngineLoop.Run(0.5f);
        // The tapped bottle is moved under bgPanel's "(depth_2000)" object with its drawPos on dot
        // 1.
        GameObject placed = GameObject.Find("bgPanel/(depth_2000)").transform.GetChild(0).gameObject;
        Assert.True(Vector3.Distance(Dot(1), placed.transform.Find("drawPos").position) < 1e-3f);
        Press(placed, Dot(1));
        EngineLoop.Run(0.2f);
        MoveTo(Dot(2));
        MoveTo(Dot(3));
        Release();
        // The last macaron closes, the creams are handed on and the next module's scene loads.
        EngineLoop.Run(7f);
        // The creams are saved in macaron order: 4, 1, 7.
        Assert.Equal(new List<int> { 4, 1, 7 }, info.p913_macaronCreamList);
        Assert.Equal("P914_MacaronSugar", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P914, info.currentModuleNumber);
    }

    // ---- P916: flour, sugar, milk and egg into the bowl, then a colour, then stirring
    static void RegisterStirMaterialScene()
    {
        SceneManager.SceneTable["P916_StirMaterial"] = () =>
        {
            GameObject root = PageBase();
            Particles("Particles/correctsmall", "Particles/P901_colorpour02");
            Prefab("UI/Tip/FingerMoveTip", null, typeof(FingerMoveTip));
            Prefab("UI/Tip/FingerClickTip", null, typeof(FingerClickTip), typeof(MeshRenderer));
            var top = root.transform.Find("Screen_Top").gameObject;
            Add(top, "progress", typeof(UISprite));
            Add(top, "BlenderPogress", typeof(Animator)).SetActive(false);
            var tools = Add(root, "SelectTool", typeof(Animator));
            Locked(tools, "icon_borad1Layer");
            Locked(tools, "icon_borad2Layer");
            // The tool selector starts hidden until the colour step is done.
            tools.SetActive(false);

            var bg = Add(null, "bgPanel", typeof(Animator), typeof(P916Event));
            var bowlLayer = Add(bg, "bowlLayer");
            Add(bowlLayer, "eggDragLayer", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            var bowl = Add(bowlLayer, "bowl", typeof(BoxCollider2D));
            Add(bowl, "eggPos1");
            Add(bowl, "eggPos2");
            Add(bowlLayer, "P901_StirEffect", typeof(ParticleSystem), typeof(Renderer));
            // Flour and sugar are sprites with a particle child; milk and egg are Spine objects.
            // All four sit on y = -0.7 at x = -0.9, -0.6, -0.3 and 0, with 0.1 colliders.
            var ingredients = new[] { ("flour", typeof(UISprite)), ("sugar", typeof(UISprite)), ("milk", typeof(Spine.Unity.SkeletonAnimation)), ("egg", typeof(Spine.Unity.SkeletonAnimation)) };
            for (int i = 0; i < ingredients.Length; i++)
            {
                var (name, look) = ingredients[i];
                var go = Add(bg, name, typeof(MeshRenderer), look, typeof(BoxCollider2D));
                go.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
                go.transform.position = new Vector3(-0.9f + 0.3f * i, -0.7f, 0);
                if (look == typeof(UISprite)) Add(go, name + "Particle", typeof(ParticleSystem), typeof(Renderer));
                // Each ingredient has a matching "Pos" object beside it.
                Add(bg, name + "Pos");
            }
            foreach (var n in new[] { "colorFlourPos", "correctSmallPos" }) Add(bg, n);
            var shelf = Add(bg, "shelfLayer");
            for (int i = 1; i <= 8; i++)
            {
                var jar = Locked(shelf, "colorpour0" + i, typeof(UISprite), typeof(BoxCollider2D));
                jar.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
                // The colour jars sit at y = 0.8, from x = -0.7 (jar 1) to 0.7 (jar 8).
                jar.transform.position = new Vector3(-0.9f + 0.2f * i, 0.8f, 0);
                Add(jar, "particlePos");
            }
            // The whisk's collider hangs 0.3 below the blender's (0.3, 0.9) position.
            var blender1 = Add(Add(bg, "blender1Layer"), "blender1", typeof(TweenScale), typeof(BoxCollider2D));
            blender1.transform.position = new Vector3(0.3f, 0.9f, 0);
            var whisk = Add(blender1, "blendertool", typeof(UISprite), typeof(UISpriteAnimationEx), typeof(BoxCollider2D));
            whisk.transform.localPosition = new Vector3(0, -0.3f, 0);
            whisk.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
            Add(blender1, "blendertool2", typeof(UISprite), typeof(UISpriteAnimationEx));
            var blender2 = Add(bg, "blender2Layer");
            Add(blender2, "blendertool", typeof(UISprite), typeof(UISpriteAnimationEx));
            Add(blender2, "blender2up", typeof(TweenScale));
            Add(blender2, "blender2Btn", typeof(UIButton), typeof(BoxCollider2D));
            Add(null, "dragPanel");
            Add(null, "PBase", typeof(P916StirMaterial));
        };
    }

    [Fact]
    public void IngredientsThenAColourGoInTheBowlTheWhiskStirsItAndTheStepGoesOnToTheMolds()
    {
        RegisterStirMaterialScene();
        var info = NewGame(PageNumber.P003, PageNumber.P916);
        LoadAndRun("P916_StirMaterial", 1f);
        GameObject bg = GameObject.Find("bgPanel");
        Animator scene = bg.GetComponent<Animator>();
        // The flour dish's entry event is sent by hand before anything is dragged.
        UICamera.Notify(bg, "FlourInFinish", null);
        // An item goes into the bowl by passing just above the origin and being released at the
        // origin.
        void IntoBowl(GameObject go)
        {
            Press(go, go.transform.position);
            MoveTo(new Vector3(0.05f, 0.3f, 0));
            MoveTo(Vector3.zero);
            Release();
        }

        // Flour let go beside the bowl goes back; all four dropped in, the dish leaves.
        GameObject flour = GameObject.Find("bgPanel/flour");
        Vector3 flourPlace = flour.transform.position;
        Press(flour, flourPlace);
        // Released at (0.6, 0), beside the bowl, the flour returns to its place.
        MoveTo(new Vector3(0.6f, 0, 0));
        Release();
        EngineLoop.Run(0.5f);
        Assert.True(Vector3.Distance(flourPlace, flour.transform.position) < 1e-4f);
        // After three of the four ingredients the dish stays put; only the egg, the fourth, sends
        // it out and removes the egg.
        foreach (var n in new[] { "flour", "sugar", "milk" }) IntoBowl(GameObject.Find("bgPanel/" + n));
        EngineLoop.Run(2f);
        Assert.False(scene.GetCurrentAnimatorStateInfo(0).IsName("flourDishOut"));
        IntoBowl(GameObject.Find("bgPanel/egg"));
        EngineLoop.Run(5f);
        Assert.True(scene.GetCurrentAnimatorStateInfo(0).IsName("flourDishOut"));
        Assert.Null(GameObject.Find("bgPanel/egg"));

        // Colour 2 into the bowl is the cake's colour; then the tools come.
        UICamera.Notify(bg, "ColorFlourInFinish", null);
        IntoBowl(GameObject.Find("bgPanel/shelfLayer/colorpour02"));
        Assert.Equal(2, info.p901_colorFlourNo);
        EngineLoop.Run(6.5f);
        Assert.True(scene.GetCurrentAnimatorStateInfo(0).IsName("shelfOut"));

        // The whisk held in the bowl fills the bar; once full the stir ends and the whisk leaves.
        Click(GameObject.Find("UI Root/SelectTool/icon_borad1Layer"));
        UICamera.Notify(bg, "Blender1InFinish", null);
        GameObject whisk = GameObject.Find("bgPanel/blender1Layer/blender1");
        UISprite bar = GameObject.Find("UI Root/Screen_Top/progress").GetComponent<UISprite>();
        Press(whisk, whisk.transform.position);
        // The whisk is held moved into the bowl. After 2 s the bar is between 0.3 and 0.5, and
        // after 3.2 s more the next move and release find it full.
        MoveTo(whisk.transform.position + new Vector3(0.05f, -0.15f, 0));
        EngineLoop.Run(2f);
        Assert.InRange(bar.fillAmount, 0.3f, 0.5f);
        EngineLoop.Run(3.2f);
        MoveTo(whisk.transform.position + new Vector3(-0.05f, 0, 0));
        Release();
        Assert.Equal(1f, bar.fillAmount);
        EngineLoop.Run(2.5f);
        Assert.True(scene.GetCurrentAnimatorStateInfo(0).IsName("Blender1Out"));
        // The end of that animation (its event) moves on to the next module's scene.
        UICamera.Notify(bg, "BlenderOutFinish", null);
        EngineLoop.Run(3f);
        Assert.Equal("P903_SelecetMolds", SceneManager.GetActiveScene().name);
        Assert.Equal(PageNumber.P903, info.currentModuleNumber);
    }
}
