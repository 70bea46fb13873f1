// Side scenes (job 8): the costume room P031 and the poster P009, their scenes and the prefabs they
// load built here as the Unity project holds them, events delivered as NGUI delivers them.
using System;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using static SceneKit;

/// <summary>
/// Each scene test registers a builder in SceneManager.SceneTable under the page's scene name,
/// loads that scene, advances EngineLoop time and sends NGUI events through Click, Touch or
/// UICamera.Notify. It then checks PlayerPrefs keys, sprite names and which objects are active.
/// </summary>
public class SideSceneTests : EngineTest
{
    /// A lockable list item: its lock and get-free marks, level badge, "new" tag and check mark.
    static GameObject Item(GameObject parent, string name, params Type[] comps)
    {
        // The four marks are children with a UISprite each, and "level/num" holds the level
        // badge's UILabel. Callers find them by these child names.
        var go = Add(parent, name);
        foreach (var n in new[] { "Lock", "GetFree", "new", "correct" }) Add(go, n, typeof(UISprite));
        Add(Add(go, "level"), "num", typeof(UILabel));
        // GameObject.Find only returns active objects. So the tests check whether a piece is
        // marked worn by whether "…/correct" is found.
        go.transform.Find("correct").gameObject.SetActive(false);
        // The caller's components go on first, and LockObject is added after them on every item.
        foreach (var t in comps) go.AddComponent(t);
        go.AddComponent<LockObject>();
        return go;
    }

    // ---- the costume room P031
    const string Icons = "bgPanel/frameLayer/frameLeft/";

    /// <summary>
    /// The builder only runs when the scene is loaded. The key must be the same
    /// GetSceneName(PageNumber.P031) string that the tests pass to SceneManager.LoadScene.
    /// </summary>
    static void RegisterCostumeScene()
    {
        SceneManager.SceneTable[Singleton<GameManager>.Instance.GetSceneName(PageNumber.P031)] = () =>
        {
            GameObject root = PageBase();
            // PageBase returns the page root, and its Screen_TopLeft child gets the Random button.
            Add(root.transform.Find("Screen_TopLeft").gameObject, "Random", typeof(UIButton));
            var bg = Add(null, "bgPanel");
            bg.SetActive(false); // the scene's serialized fields are set before anything wakes
            // frameLeft carries both the frame Animator and P031Event. The drag test sends
            // OnFrameCloseEnd to this object to finish a type switch.
            var frameLeft = Add(Add(bg, "frameLayer"), "frameLeft", typeof(Animator), typeof(P031Event));
            frameLeft.GetComponent<Animator>().Play("idle");
            Add(frameLeft, "close", typeof(UISprite), typeof(BoxCollider2D));
            // There are nine icons, reached as Icons + "icon1" to "icon9". With cloneOnDrag set, a
            // drag moves a copy: the drag test finds exactly one object named "icon2…" left once
            // the copy has faded.
            for (int i = 1; i <= 9; i++) Item(frameLeft, "icon" + i, typeof(UISprite), typeof(UIButton), typeof(BoxCollider2D), typeof(P031DragDropIcon)).GetComponent<P031DragDropIcon>().cloneOnDrag = true;
            // These four type buttons are reached as "bgPanel/cloth", "bgPanel/item" and so on,
            // and they pick which pieces the icons show.
            foreach (var type in new[] { "cloth", "item", "hat", "head" }) Add(bg, type, typeof(UISprite), typeof(UIButton), typeof(BoxCollider2D));

            // The character: a Spine skeleton whose item slot has items 1 to 3 (none at setup).
            var data = new SkeletonDataAsset();
            SkeletonData sd = data.GetSkeletonData(false);
            // Slot index 0 is named item01 and has no setup attachment, so nothing is shown until
            // a piece is worn.
            sd.Slots.Add(new SlotData(0, "item01"));
            // Keys are built as "clothes/item01/item0" + n + "_item01". For n = 3 the key is
            // "clothes/item01/item03_item01", holding an attachment named "item03", which is the
            // name the click test reads back from the slot.
            foreach (int n in new[] { 1, 2, 3 }) sd.DefaultSkin.SetAttachment(0, "clothes/item01/item0" + n + "_item01", new RegionAttachment("item0" + n));
            var candy = Add(Add(bg, "candyLayer", typeof(UIWidget)), "candy", typeof(Animator), typeof(BoxCollider2D));
            candy.GetComponent<BoxCollider2D>().size = new Vector2(2, 4);
            candy.AddComponent<SkeletonAnimation>().skeletonDataAsset = data;
            // CandyModel sits on the same object as the SkeletonAnimation and the Animator.
            candy.AddComponent<CandyModel>();
            candy.GetComponent<Animator>().Play("idle");
            Add(candy, "happyParticle", typeof(ParticleSystem));
            // The panel is activated only now, so every child, the skeleton data and the models
            // wake together with their fields already set.
            bg.SetActive(true);
            // P031Costume is added last, after the whole panel is active.
            Add(null, "PBase", typeof(P031Costume));
        };
    }

    /// <summary>
    /// The slot is looked up again on each call, so asserts see the attachment as it is now. The
    /// attachment is null once the piece is taken off.
    /// </summary>
    static Slot ItemSlot() => GameObject.Find("bgPanel/candyLayer/candy").GetComponent<SkeletonAnimation>().skeleton.FindSlot("item01");

    [Fact]
    public void CostumeIconClickWearsThePieceAndASecondClickTakesItOff()
    {
        RegisterCostumeScene();
        SceneManager.LoadScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P031));
        // 1.2 s of engine time lets the page finish opening before the first check.
        EngineLoop.Run(1.2f);
        Assert.Equal(1, PlayerPrefs.GetInt("candy_itemNo", -1)); // worn by default
        // Under another skin, a piece that only the default skin holds is still worn.
        GameObject.Find("bgPanel/candyLayer/candy").GetComponent<SkeletonAnimation>().skeleton.SetSkin("party");

        // Switching to the item type refreshes the icons, and after 0.2 s icon3 shows "item03".
        Click("bgPanel/item");
        EngineLoop.Run(0.2f);
        Assert.Equal("item03", GameObject.Find(Icons + "icon3").GetComponent<UISprite>().spriteName);
        // Wearing item 3 stores 3 under candy_itemNo and puts "item03" on the slot, even though
        // the skeleton's skin is now "party". The icon's check mark also becomes active.
        Click(Icons + "icon3");
        Assert.Equal(3, PlayerPrefs.GetInt("candy_itemNo", -1));
        Assert.Equal("item03", ItemSlot().Attachment.Name);
        Assert.True(GameObject.Find(Icons + "icon3/correct") != null);

        // A second click on the worn item stores 0, empties the slot and hides the mark again.
        Click(Icons + "icon3");
        Assert.Equal(0, PlayerPrefs.GetInt("candy_itemNo", -1));
        Assert.Null(ItemSlot().Attachment);
        Assert.Null(GameObject.Find(Icons + "icon3/correct"));
    }

    [Fact]
    public void CostumeDragLockedPieceTypeSwitchAndClothesStayOn()
    {
        RegisterCostumeScene();
        SceneManager.LoadScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P031));
        EngineLoop.Run(1.2f);
        Click("bgPanel/item");
        EngineLoop.Run(0.2f);

        // An icon dragged onto the character wears its piece; its copy fades away.
        GameObject icon2 = GameObject.Find(Icons + "icon2");
        // This starts a fresh touch at world (0, 0) that presses icon2.
        Touch(0, 0, icon2);
        // The events follow NGUI's order: press, drag start, drag, then drag end.
        UICamera.Notify(icon2, "OnPress", true);
        UICamera.Notify(icon2, "OnDragStart", null);
        UICamera.Notify(icon2, "OnDrag", Vector2.zero);
        // Drag end goes to currentTouch.dragged, the object that the drag start made the dragged
        // one, which is not necessarily icon2 itself.
        UICamera.Notify(UICamera.currentTouch.dragged, "OnDragEnd", null);
        Assert.Equal(2, PlayerPrefs.GetInt("candy_itemNo", -1));
        Assert.Equal("item02", ItemSlot().Attachment.Name);
        // After 0.5 s the dragged copy has faded away, so only the original icon2 is left in the
        // frame.
        EngineLoop.Run(0.5f);
        Assert.Single(GameObject.Find("bgPanel/frameLayer/frameLeft").GetComponentsInChildren<P031DragDropIcon>(), i => i.name.StartsWith("icon2"));

        // A locked piece (item 7 is sold) is not worn: the mini store opens instead.
        Click(Icons + "icon7");
        // The stored item stays 2 because the click on locked item 7 wears nothing.
        Assert.Equal(2, PlayerPrefs.GetInt("candy_itemNo", -1));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Store>());

        // Another type: the frame plays "reopen"; the new type applies when its close part ends.
        var costume = GameObject.Find("PBase").GetComponent<P031Costume>();
        Click("bgPanel/cloth");
        // Right after the click the type is still empty, because the switch waits for the frame's
        // close part.
        Assert.Equal("", costume.currentType);
        // The test sends the close-end event itself instead of running the frame animation.
        UICamera.Notify(GameObject.Find("bgPanel/frameLayer/frameLeft"), "OnFrameCloseEnd", null);
        Assert.Equal("cloth", costume.currentType);
        // Icons now show cloth sprites, so icon5 is "cloth05". Icon1 is marked because cloth 1 is
        // worn by default.
        Assert.Equal("cloth05", GameObject.Find(Icons + "icon5").GetComponent<UISprite>().spriteName);
        Assert.NotNull(GameObject.Find(Icons + "icon1/correct"));

        // Clothes cannot be taken off: a click on the worn one changes nothing.
        Click(Icons + "icon1");
        // candy_clothNo stays 1, since a click on the worn cloth does not take it off.
        Assert.Equal(1, PlayerPrefs.GetInt("candy_clothNo", -1));
        Assert.NotNull(GameObject.Find(Icons + "icon1/correct"));
    }

    // ---- the poster P009
    const string Right = "bgPanel/Screen_Right/";

    static void RegisterPosterScene()
    {
        SceneManager.SceneTable[Singleton<GameManager>.Instance.GetSceneName(PageNumber.P009)] = () =>
        {
            PageBase();
            GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize = 384; // world units are pixels here
            // The rotate-and-scale edit box prefab is registered under this resource path with no
            // extra children.
            Prefab("UI/Game/P009_Poster/Perfabs/P009RotateScaleBox", null, typeof(P009RotateAndScaleBox));
            Prefab("UI/Game/P101_MainUI/Prefabs/NoticeBoard_needLevel", p =>
            {
                Add(p, "OK", typeof(BoxCollider2D));
                // The label text "Level {0}" gets the needed level put in: for paster17 the test
                // expects "Level 5".
                Add(p, "@notice:needlevel", typeof(UILabel)).GetComponent<UILabel>().text = "Level {0}";
            }, typeof(NeedLevelBoard));
            var bg = Add(null, "bgPanel", typeof(Animator));
            var make = Add(bg, "makeLayer", typeof(Animator));
            var photo = Add(make, "photobg", typeof(UISprite), typeof(BoxCollider2D));
            // photobg's 718 by 540 box is the drop target for every list item.
            photo.GetComponent<BoxCollider2D>().size = new Vector2(718, 540);
            // cakePos has a collider, but it starts disabled.
            Add(make, "cakePos", typeof(UI2DSprite), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().enabled = false;
            // The frame starts hidden. After frame1 is chosen, the test reads "frame1" from its
            // sprite.
            Add(make, "frame", typeof(UISprite)).SetActive(false);
            // pasterLayer receives the placed stickers, and Stickers counts its children.
            Add(make, "pasterLayer");
            var right = Add(bg, "Screen_Right");
            // The four lists: every item can be tapped or dragged onto the photo.
            void List(string layer, string item, int count, params Type[] comps)
            {
                // Each list is reached as Right + layer + "/scroll/" + item + i.
                var scroll = Add(Add(right, layer), "scroll", typeof(UIScrollView), typeof(UITable));
                for (int i = 1; i <= count; i++)
                {
                    var go = Item(scroll, item + i, comps);
                    // The cake list uses UI2DSprite, so its item gets no sprite name here.
                    if (go.GetComponent<UISprite>() != null) go.GetComponent<UISprite>().spriteName = item + i;
                    var dd = go.AddComponent<P009DragDrop>();
                    // Every item of every list drops onto the photo's collider.
                    dd.destCollider = photo.GetComponent<BoxCollider2D>();
                    dd.cloneOnDrag = true;
                }
            }
            // The counts are 4 backgrounds, 1 cake, 6 frames and 17 stickers. paster17 is the one
            // the test expects to be locked by level.
            List("bgLayer", "bg", 4, typeof(UISprite));
            List("cakeLayer", "cake", 1, typeof(UI2DSprite));
            List("frameLayer", "frame", 6, typeof(UISprite));
            List("pasterLayer", "paster", 17, typeof(UISprite));
            var bottle = Add(bg, "bottle", typeof(UISprite), typeof(BoxCollider2D));
            Add(bottle, "collision");
            // The bottle carries a "collision" child and the P009_bottle particle system.
            Add(bottle, "P009_bottle", typeof(ParticleSystem));
            // A 2000 by 2000 box gives the particles a very large collider.
            Add(bg, "particleCollide", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(2000, 2000);
            Add(bg, "particlePanel");
            Add(bg, "dragDropPanel");
            // The capture camera starts inactive. After the last step the test expects
            // P009Paster.png in Application.persistentDataPath.
            Add(bg, "CaptureCamera", typeof(Camera), typeof(TransparentBackgroundScreenshotRecorder)).SetActive(false);
            Add(null, "PBase", typeof(P009Paster));
            bg.AddComponent<P009Event>(); // the animation events' receiver finds PBase when it wakes
        };
    }

    static void Next()
    {
        // One second of engine time passes before the Next button is clicked.
        EngineLoop.Run(1f); // the item flies in, then the next button drops in
        Click("UI Root/Screen_TopRight/NextBtn/Next");
        // One more frame lets the click's handling run before the caller checks anything.
        EngineLoop.Step();
    }

    /// Loads the poster and makes the background, cake and frame choices by taps.
    static P009Paster ToPasteStep()
    {
        // Each tap is followed by Next. After bg2, cake1 and frame1 the test expects the poster to
        // be at P009Step.Paste.
        RegisterPosterScene();
        SceneManager.LoadScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P009));
        EngineLoop.Run(0.5f);
        Click(Right + "bgLayer/scroll/bg2");
        Next();
        Click(Right + "cakeLayer/scroll/cake1");
        Next();
        Click(Right + "frameLayer/scroll/frame1");
        Next();
        return GameObject.Find("PBase").GetComponent<P009Paster>();
    }

    /// The finger at world (x, y); a new touch pressing `pressed`, else the current touch moved.
    static void Touch(float x, float y, GameObject pressed = null)
    {
        // A new Touch is made only when something is pressed or there is no touch yet. Otherwise
        // the current touch keeps its pressed object and only moves.
        if (pressed != null || UICamera.currentTouch == null) UICamera.currentTouch = new UICamera.Touch { pressed = pressed, current = pressed };
        // World to screen uses UICamera.mainCamera. In the poster and clean-up scenes its
        // orthographic size is 384.
        UICamera.currentTouch.pos = UICamera.mainCamera.WorldToScreenPoint(new Vector3(x, y, 0));
    }

    [Fact]
    public void StickerPlacedOnThePosterAndTheCaptureSetsTheNewPasterFlag()
    {
        P009Paster poster = ToPasteStep();
        Assert.Equal(P009Paster.P009Step.Paste, poster.mCurrentStep);
        Assert.Equal("bg2", GameObject.Find("bgPanel/makeLayer/photobg").GetComponent<UISprite>().spriteName);
        Assert.Equal("frame1", GameObject.Find("bgPanel/makeLayer/frame").GetComponent<UISprite>().spriteName);

        // A sticker tapped in the list is copied onto the poster with an edit box on it.
        Click(Right + "pasterLayer/scroll/paster3");
        EngineLoop.Run(0.6f);
        Transform stickers = GameObject.Find("bgPanel/makeLayer/pasterLayer").transform;
        // A single tap puts exactly one copy on the poster.
        Assert.Equal(1, stickers.childCount);
        GameObject sticker = stickers.GetChild(0).gameObject;
        Assert.Equal("paster3", sticker.GetComponent<UISprite>().spriteName);
        Assert.Null(sticker.GetComponent<P009DragDrop>());
        Assert.Same(sticker, GameObject.Find("bgPanel").GetComponentInChildren<P009RotateAndScaleBox>().targetGo);
        // Using paster3 stores 0 under ispaster3New, where 1 is returned if the key is absent, and
        // IsNewPaster then reports false.
        Assert.Equal(0, PlayerPrefs.GetInt("ispaster3New", 1));
        Assert.False(Singleton<GameManager>.Instance.IsNewPaster());
        Next();

        // Glitter: the bottle drawn over the photo; then the capture.
        GameObject bottle = GameObject.Find("bgPanel/bottle");
        // The bottle is pressed, dragged and released through a fresh touch at world (0, 0).
        Touch(0, 0, bottle);
        UICamera.Notify(bottle, "OnPress", true);
        UICamera.Notify(bottle, "OnDrag", Vector2.zero);
        UICamera.Notify(bottle, "OnPress", false);
        // Once glitter starts, no edit box is left on the poster.
        Assert.Null(GameObject.Find("bgPanel").GetComponentInChildren<P009RotateAndScaleBox>());
        Next();
        // The final Next writes the capture and makes IsNewPaster true.
        Assert.True(Singleton<GameManager>.Instance.IsNewPaster());
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/P009Paster.png"));
        Assert.False(LoadingScene.IsLoading);
        // Loading only starts after another 1.1 s.
        EngineLoop.Run(1.1f);
        Assert.True(LoadingScene.IsLoading); // on its way back to the shop
    }

    /// <summary>
    /// This gives the number of stickers placed on the poster.
    /// </summary>
    static int Stickers => GameObject.Find("bgPanel/makeLayer/pasterLayer").transform.childCount;

    [Fact]
    public void PosterRules()
    {
        P009Paster poster = ToPasteStep();
        // A sticker dragged onto the photo is placed; one dropped beside it fades away.
        foreach (float x in new[] { 0f, 450f })
        {
            GameObject item = GameObject.Find(Right + "pasterLayer/scroll/paster5");
            // The press starts at world (100, 0), on paster5 in the list.
            Touch(100, 0, item);
            UICamera.Notify(item, "OnPress", true);
            UICamera.Notify(item, "OnDragStart", null);
            // Drag start makes a copy named "paster5(clone)", and the later events go to that
            // copy.
            GameObject copy = UICamera.currentTouch.dragged;
            Assert.Equal("paster5(clone)", copy.name);
            Touch(x, 0);
            // The delta of -100 matches the first pass's move from x = 100 to x = 0.
            UICamera.Notify(copy, "OnDrag", new Vector2(-100, 0));
            UICamera.Notify(copy, "OnDragEnd", null);
            EngineLoop.Run(0.3f);
        }
        Assert.Equal(1, Stickers);
        // The dropped-beside copy is gone after 0.3 s, and no clone is left in the list.
        Assert.Null(GameObject.Find(Right + "pasterLayer/scroll/paster5(clone)"));
        GameObject sticker = GameObject.Find("bgPanel/makeLayer/pasterLayer").transform.GetChild(0).gameObject;
        // The placed sticker sits at the drop point, world (0, 0).
        Assert.Equal(Vector3.zero, sticker.transform.position);

        // Its edit box dragged off the photo removes it.
        GameObject box = GameObject.Find("bgPanel").GetComponentInChildren<P009RotateAndScaleBox>().gameObject;
        Touch(0, 0, box);
        UICamera.Notify(box, "OnPress", true);
        // The edit box is dragged 500 units left, which takes it off the photo.
        UICamera.Notify(box, "OnDrag", new Vector2(-500, 0));
        UICamera.Notify(box, "OnPress", false);
        // One frame later the sticker is gone from pasterLayer.
        EngineLoop.Step();
        Assert.Equal(0, Stickers);

        // Stickers above the house level stay locked: a tap shows the level board, nothing is placed.
        Click(Right + "pasterLayer/scroll/paster17");
        EngineLoop.Run(0.6f);
        Assert.Equal(0, Stickers);
        Assert.Equal("Level 5", UnityEngine.Object.FindObjectOfType<NeedLevelBoard>().transform.Find("@notice:needlevel").GetComponent<UILabel>().text);
        // paster17's LockObject is in the LevelLock state, so the tap showed the board instead of
        // placing it.
        Assert.Equal(LockObject.State.LevelLock, GameObject.Find(Right + "pasterLayer/scroll/paster17").GetComponent<LockObject>().mCurState);
    }

    // ---- the clean-up P008
    static void RegisterCleanUpScene()
    {
        SceneManager.SceneTable[Singleton<GameManager>.Instance.GetSceneName(PageNumber.P008)] = () =>
        {
            PageBase();
            GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize = 384; // world units are pixels here
            var bg = Add(null, "bgPanel");
            var scene = Add(bg, "scene", typeof(Animator));
            GameObject Box(GameObject parent, string name, float x, float y, params Type[] comps)
            {
                // Box adds the caller's components, a 100 by 100 collider and a local position.
                var go = Add(parent, name, comps);
                go.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
                go.transform.localPosition = new Vector3(x, y, 0);
                return go;
            }
            // Three table layouts (one is picked at random), each with its plates, rubbish and stains.
            for (int d = 1; d <= 3; d++)
            {
                var desk = Add(scene, "clearUp" + d);
                // All three desks start hidden. The test finds the shown one as the active clearUp
                // child.
                desk.SetActive(false);
                for (int t = 1; t <= 3; t++)
                {
                    var type = Add(desk, "type" + t);
                    // Items pos1 to pos4 sit at x = -300 with y = 200 - 100 * i, giving 100, 0,
                    // -100 and -200.
                    for (int i = 1; i <= 4; i++) Box(type, "pos" + i, -300, 200 - 100 * i, typeof(UISprite));
                }
                foreach (var rubbish in new[] { "bumf", "crumbs" })
                {
                    var group = Add(desk, rubbish);
                    // Rubbish goes at x = -100 with y = -100 * i, so bumf1 is at (-100, -100).
                    for (int i = 1; i <= 2; i++) Box(group, rubbish + i, -100, -100 * i, typeof(UISprite));
                }
                var stains = Add(desk, "stain");
                // Each stain gets a UITexture and a Painting.
                for (int i = 1; i <= 3; i++) Add(stains, "stain" + i, typeof(UITexture), typeof(Painting));
            }
            var plate = Box(scene, "greenPlate", 300, 0);
            // The plate at (300, 0) gets a 300 by 500 box that covers all four slot rows.
            plate.GetComponent<BoxCollider2D>().size = new Vector2(300, 500);
            for (int t = 1; t <= 3; t++)
            {
                var pos = Add(plate, "typePos" + t);
                // Slots are at local (0, 200 - 100 * i) under a plate at (300, 0). Slot i is
                // therefore at world (300, 200 - 100 * i), for example pos2 at (300, 0).
                for (int i = 1; i <= 4; i++) Box(pos, "pos" + i, 0, 200 - 100 * i, typeof(UISprite));
            }
            var trash = Add(scene, "trash");
            // The bin target trash2 sits at (0, -300), where the test drops bumf1.
            Box(trash, "trash2", 0, -300, typeof(UISprite));
            var duster = Box(scene, "duster", 0, 300, typeof(UISprite));
            var page = Add(null, "PBase");
            // The page stays inactive while its fields are set, because Unity delays Awake until
            // activation. P008 therefore wakes with the animator, plate, bin and duster already in
            // place.
            page.SetActive(false);
            var p008 = page.AddComponent<P008>();
            p008.m_SceneAnimtor = scene.GetComponent<Animator>();
            p008.m_GreenPlate = plate;
            p008.m_Trash = trash;
            p008.m_Duster = duster;
            page.SetActive(true);
        };
    }

    /// A finger presses go, moves to world (x, y) and lifts.
    static void Drag(GameObject go, float x, float y)
    {
        // The press starts at the object's own world position.
        Touch(go.transform.position.x, go.transform.position.y, go);
        UICamera.Notify(go, "OnPress", true);
        // The finger is held for 0.15 s before moving.
        EngineLoop.Run(0.15f);
        Vector2 from = UICamera.currentTouch.pos;
        Touch(x, y);
        // The drag delta is the screen distance from the press point to the new point.
        UICamera.Notify(go, "OnDrag", UICamera.currentTouch.pos - from);
        UICamera.Notify(go, "OnPress", false);
    }

    [Fact]
    public void CleanUpItemsGoOnTheirTraySlotsAndFourEndTheRound()
    {
        RegisterCleanUpScene();
        SceneManager.LoadScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P008));
        EngineLoop.Run(1.5f); // the tray slides in
        var cleanUp = GameObject.Find("PBase").GetComponent<P008>();
        // The desk is picked at random, so the test takes whichever clearUp child is active.
        Transform desk = GameObject.Find("bgPanel/scene").transform.Cast<Transform>().First(t => t.gameObject.activeSelf && t.name.StartsWith("clearUp"));
        Transform slots = GameObject.Find("bgPanel/scene/greenPlate/typePos1").transform;
        GameObject first = desk.Find("type1/pos1").gameObject;

        // Dropped on another item's slot: it wiggles and flies back.
        Drag(first, 300, 0);
        EngineLoop.Run(1.2f);
        Assert.True(first.activeSelf && first.GetComponent<UISprite>().enabled);
        // An unlit slot keeps alpha 0.5, and a filled one shows 1 below.
        Assert.Equal(0.5f, slots.Find("pos2").GetComponent<UISprite>().alpha);

        // Each item on the slot showing its picture: the slot lights up; the fourth ends the round.
        for (int i = 1; i <= 4; i++)
        {
            GameObject item = desk.Find("type1/pos" + i).gameObject;
            // In the first round, slot i shows the picture of item pos i.
            Assert.Equal(item.GetComponent<UISprite>().spriteName, slots.Find("pos" + i).GetComponent<UISprite>().spriteName);
            Drag(item, 300, 200 - 100 * i);
            EngineLoop.Run(0.2f);
            Assert.False(item.activeSelf);
            Assert.Equal(1f, slots.Find("pos" + i).GetComponent<UISprite>().alpha);
        }
        // Right after the fourth item the step is still TYPE1. It becomes TYPE2 after 1.6 s, when
        // the type1 slots are hidden and the type2 items have their colliders enabled.
        Assert.Equal(P008.Step.TYPE1, cleanUp.m_CurrentStep);
        EngineLoop.Run(1.6f);
        Assert.Equal(P008.Step.TYPE2, cleanUp.m_CurrentStep);
        Assert.False(slots.gameObject.activeSelf);
        Assert.True(desk.Find("type2/pos1").GetComponent<BoxCollider2D>().enabled);

        // Rounds two and three, then rubbish dragged over the bin leaves the desk for good.
        for (int t = 2; t <= 3; t++)
        {
            EngineLoop.Run(1f); // the tray slides in
            foreach (Transform item in desk.Find("type" + t))
            {
                // In the later rounds the target slot is found by matching the item's sprite name,
                // not by its index.
                Transform slot = slots.parent.Find("typePos" + t).Cast<Transform>().First(s => s.GetComponent<UISprite>().spriteName == item.GetComponent<UISprite>().spriteName);
                Drag(item.gameObject, slot.position.x, slot.position.y);
                EngineLoop.Run(0.2f);
            }
            EngineLoop.Run(1.6f);
        }
        // After the third round the page is at the TRASH step.
        Assert.Equal(P008.Step.TRASH, cleanUp.m_CurrentStep);
        GameObject paper = desk.Find("bumf/bumf1").gameObject;
        EngineLoop.Run(1f); // the bin slides in
        Drag(paper, 0, -300);
        EngineLoop.Run(1f);
        Assert.False(paper.activeSelf);
    }

    // ---- the windows P010
    static void RegisterWindowsScene()
    {
        SceneManager.SceneTable[Singleton<GameManager>.Instance.GetSceneName(PageNumber.P010)] = () =>
        {
            GameObject root = PageBase();
            // The sticker atlas prefab is registered under this path as a UIAtlas.
            Prefab("UI/Game/P009_Poster/paster", null, typeof(UIAtlas));
            var bg = Add(null, "bgPanel");
            Add(bg, "bg", typeof(UI2DSprite));
            Add(bg, "roof", typeof(UI2DSprite));
            // clipPanel sits at (0, 100), and a tapped sticker is placed at its origin.
            Add(bg, "clipPanel", typeof(UIPanel)).transform.localPosition = new Vector3(0, 100, 0);
            Add(bg, "colider", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(600, 400);
            foreach (var cake in new[] { "creamcake", "macaron", "dollcake", "cakeroll", "cupcake", "tart" }) Add(bg, cake, typeof(UISprite));
            // The tray hangs under the page root, so the test clicks "UI Root/pasterUI/scroll/…".
            var tray = Add(root, "pasterUI", typeof(Animator));
            var scroll = Add(tray, "scroll", typeof(UIScrollView));
            for (int i = 1; i <= 17; i++)
            {
                var item = Item(scroll, "paster" + i, typeof(UISprite), typeof(UIDragScrollView), typeof(UIButtonScale), typeof(BoxCollider2D));
                item.GetComponent<UISprite>().spriteName = "paster" + i;
                // Items are stacked at x = -300 with y = 100 * i.
                item.transform.localPosition = new Vector3(-300, 100 * i, 0);
            }
            var page = Add(null, "PBase");
            // P010 gets its fields while its page is inactive, so they are set before it wakes.
            page.SetActive(false);
            var p010 = page.AddComponent<P010>();
            p010.m_BgPanle = bg;
            p010.m_PastersUIAnimator = tray.GetComponent<Animator>();
            p010.m_ScrollView = scroll.GetComponent<UIScrollView>();
            page.SetActive(true);
        };
    }

    [Fact]
    public void WindowStickerTappedOnIsSavedAndBackNextVisit()
    {
        RegisterWindowsScene();
        string scene = Singleton<GameManager>.Instance.GetSceneName(PageNumber.P010);
        SceneManager.LoadScene(scene);
        EngineLoop.Run(1.5f); // the tray slides in
        Click("UI Root/pasterUI/scroll/paster4");
        EngineLoop.Run(0.3f);
        Transform clip = GameObject.Find("bgPanel/clipPanel").transform;
        Assert.Equal(1, clip.childCount);
        Assert.Equal(new Vector3(0, 100, 0), clip.GetChild(0).position);
        // The edit box named RotateScaleBox targets the sticker just placed.
        Assert.Equal(clip.GetChild(0).gameObject, GameObject.Find("RotateScaleBox").GetComponent<RotateScaleBox>().targetGo);

        Next();
        Assert.Null(GameObject.Find("RotateScaleBox"));
        // -1 is returned only while the key is absent. The count is not written until the tray has
        // gone, and after 2 s it is 1.
        Assert.Equal(-1, PlayerPrefs.GetInt("P010_PastersCount", -1)); // saved when the tray has gone
        EngineLoop.Run(2f);
        Assert.Equal(1, PlayerPrefs.GetInt("P010_PastersCount", -1));
        Assert.True(LoadingScene.IsLoading);

        // Loading the scene again rebuilds it and restores the saved sticker into clipPanel at
        // local (0, 0, 0).
        SceneManager.LoadScene(scene);
        EngineLoop.Run(0.5f);
        clip = GameObject.Find("bgPanel/clipPanel").transform;
        Assert.Equal(1, clip.childCount);
        Assert.Equal("paster4", clip.GetChild(0).GetComponent<UISprite>().spriteName);
        Assert.Equal(Vector3.zero, clip.GetChild(0).localPosition);
    }

    // ---- Spine helpers and sprite animation (job 15)
    static GameObject Character(params Type[] helpers)
    {
        // The single atlas asset has one material made with the Spine/Skeleton shader.
        var data = new SkeletonDataAsset { atlasAssets = new[] { new AtlasAsset { materials = new[] { new Material(Shader.Find("Spine/Skeleton")) } } } };
        SkeletonData sd = data.GetSkeletonData(false);
        // The hat slot's setup attachment is a region and the body's is a mesh, so both attachment
        // kinds are covered.
        sd.Slots.Add(new SlotData(0, "hat") { AttachmentName = "hat" });
        sd.Slots.Add(new SlotData(1, "body") { AttachmentName = "body" });
        sd.DefaultSkin.SetAttachment(0, "hat", new RegionAttachment("hat"));
        sd.DefaultSkin.SetAttachment(1, "body", new MeshAttachment("body"));
        var go = new GameObject("character");
        // The object stays inactive until the helpers are added, so they wake alongside the
        // SkeletonAnimation.
        go.SetActive(false);
        go.AddComponent<SkeletonAnimation>().skeletonDataAsset = data;
        foreach (var t in helpers) go.AddComponent(t);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// This takes the AtlasRegion from a region attachment, or else from a mesh attachment, and
    /// returns its page's renderer object. Any other attachment type makes the cast throw.
    /// </summary>
    static object Page(Attachment a) => ((AtlasRegion)(a is RegionAttachment r ? r.RendererObject : ((MeshAttachment)a).RendererObject)).page.rendererObject;

    [Fact]
    public void SpineHelpersDressSlotsWithPictures()
    {
        // A texture on a slot: a new attachment with its own material; a second texture only
        // replaces the material's picture; none takes the slot back to its setup attachment.
        GameObject a = Character(typeof(SpineAttachmentChange));
        // One frame lets the components start before the textures are changed.
        EngineLoop.Step();
        var change = a.GetComponent<SpineAttachmentChange>();
        Skeleton skeleton = a.GetComponent<SkeletonAnimation>().skeleton;
        Attachment setupHat = skeleton.FindSlot("hat").Attachment;
        var red = new Texture2D(4, 4) { name = "red" };
        var blue = new Texture2D(4, 4) { name = "blue" };
        change.ChangeTexture("hat", red);
        change.ChangeTexture("body", blue);
        Attachment hat = skeleton.FindSlot("hat").Attachment;
        Assert.NotSame(setupHat, hat);
        Assert.Same(red, ((Material)Page(hat)).mainTexture);
        Assert.Same(blue, ((Material)Page(skeleton.FindSlot("body").Attachment)).mainTexture);
        change.ChangeTexture("hat", blue);
        // A second texture on the hat keeps the same attachment object.
        Assert.Same(hat, skeleton.FindSlot("hat").Attachment);
        Assert.Same(blue, ((Material)Page(hat)).mainTexture);
        change.ChangeTexture("hat", null);
        Assert.Same(setupHat, skeleton.FindSlot("hat").Attachment);

        // Mix and match: the sprite goes into a custom skin, repacked with the default one.
        GameObject m = Character(typeof(SpineMixAndMatch));
        EngineLoop.Step();
        var mix = m.GetComponent<SpineMixAndMatch>();
        Sprite cap = Sprite.Create(red, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        cap.name = "cap";
        // The two lists pair by index: slot "hat" gets the sprite cap.
        mix.ChangeTexture(new System.Collections.Generic.List<string> { "hat" }, new System.Collections.Generic.List<Sprite> { cap });
        skeleton = m.GetComponent<SkeletonAnimation>().skeleton;
        Assert.Equal("repacked skin", skeleton.Skin.Name);
        var region = (AtlasRegion)((RegionAttachment)skeleton.FindSlot("hat").Attachment).RendererObject;
        Assert.Equal("cap", region.name);
        // The body slot keeps its mesh attachment from the default skin.
        Assert.IsType<MeshAttachment>(skeleton.FindSlot("body").Attachment);
        Assert.NotNull(mix.runtimeMaterial);
        // The repacked atlas texture is the runtime material's main texture.
        Assert.Same(mix.runtimeAtlas, mix.runtimeMaterial.mainTexture);
    }

    [Fact]
    public void SpriteAnimationPauseShowsItsDefaultSpriteAndReadButtonOnlyInChinese()
    {
        var atlas = new GameObject("atlas").AddComponent<UIAtlas>();
        // The atlas holds blend1 to blend3 and idle.
        foreach (var n in new[] { "blend1", "blend2", "blend3", "idle" }) atlas.spriteList.Add(new UISpriteData { name = n });
        var go = new GameObject("blender");
        go.SetActive(false);
        go.AddComponent<UISprite>().atlas = atlas;
        var anim = go.AddComponent<UISpriteAnimationEx>();
        anim.namePrefix = "blend";
        // At 10 frames a second, 0.25 s covers about two frames of the blend animation.
        anim.framesPerSecond = 10;
        // The private default sprite field is set through reflection while the object is inactive,
        // so it holds "idle" before the animation wakes.
        typeof(UISpriteAnimationEx).GetField("mDefaultSpriteName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(anim, "idle");
        go.SetActive(true);
        EngineLoop.Run(0.25f);
        Assert.StartsWith("blend", go.GetComponent<UISprite>().spriteName);
        anim.Pause();
        EngineLoop.Run(0.5f);
        // After Pause and 0.5 s, the sprite shows the default name, not a blend frame.
        Assert.Equal("idle", go.GetComponent<UISprite>().spriteName);

        // The read button: hidden in English; in Chinese it stays and a click opens the album page.
        var read = new GameObject("read");
        read.AddComponent<ReadButtonScript>();
        EngineLoop.Step();
        // Under the English setting the button turns itself inactive within one frame.
        Assert.False(read.activeSelf);
        // The language is a shared setting, so the finally block puts English back for the other
        // tests.
        TORVILOR.SettingReader.ScriptableObject.Language = TORVILOR.SettingAsset.LanguageType.Chinese;
        try
        {
            read = new GameObject("read");
            read.AddComponent<ReadButtonScript>();
            EngineLoop.Step();
            Assert.True(read.activeSelf);
            var log = new System.IO.StringWriter();
            var stdout = Console.Out;
            // The click's URL request shows up in console output, so Console.Out is captured and
            // restored in a finally block even if the click throws.
            Console.SetOut(log);
            try { UICamera.Notify(read, "OnClick", null); }
            finally { Console.SetOut(stdout); }
            Assert.Contains("OpenURL http://studio.example/t+album", log.ToString());
        }
        finally { TORVILOR.SettingReader.ScriptableObject.Language = TORVILOR.SettingAsset.LanguageType.English; }
    }
}
