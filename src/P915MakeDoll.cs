/*
 * Runs the doll-making page. The first step picks a body from a six-item shelf. The next button
 * then moves to a tabbed stage of hair, head and cloth shelves with eight items each. An item
 * reaches ChooseItem either by a tap (OnItemClick) or by a drag (P915DragDropItem). ChooseItem
 * makes a copy of the item jump onto the matching doll slot, applies a sprite or a Spine skin
 * there, records the number in the mini-game info and then offers the next button. mCurrentStep is
 * the shared state that picks the target slot, the visible shelf, the tag layout and what the next
 * button does.
 */
using UnityEngine;

using DG.Tweening;
using Spine.Unity;
using Spine;

public class P915MakeDoll : MainStepBase
{
    /// <summary>
    /// Container under bgPanel that holds the doll's slots, each found by name: body, headdeco,
    /// hairup, hairdown, cloth and shadow.
    /// </summary>
    private GameObject mDollCakeGo;
    /// <summary>
    /// Parent of the cloth shelf. Its scroll view is reset by ChangeTab and auto-scrolled on
    /// entering the second stage.
    /// </summary>
    private GameObject mItemScrollLayer;
    private UIScrollView mItemScrollView;

    private GameObject mHeadLayer;
    private GameObject mHairLayer;
    private GameObject mClothLayer;

    /// <summary>
    /// Animator on Screen_Right that plays the tab-change and stage-exit animations.
    /// </summary>
    private Animator mScrollAnimator;
	
    /// <summary>
    /// Each flag is set in ChooseItem's completion callback once a choice has been made in its
    /// step.
    /// </summary>
    private bool mIsChooseHair = false;
    private bool mIsChooseHeadDeco = false;
    private bool mIsChooseCloth = false;

    public enum CurrentStep
    {
        DollBody = 0,
        DollHead = 1,
        DollHair = 2,
        DollCloth = 3
    }

    public CurrentStep mCurrentStep;

    #region init

    protected override PageNumber GetPageNum () {
        return PageNumber.P915;
    }

    /// <summary>
    /// Finds the doll and both shelf stages and hooks up their handlers, then starts at the body
    /// step.
    /// </summary>
    protected override void SuperAwake () {
        base.SuperAwake ();        
        InitDollCake ();
        InitDollBody ();
        InitDollOther ();		
        mCurrentStep = CurrentStep.DollBody;
    }

    protected override void SuperStart () {
        base.SuperStart ();
    }
	
    protected override void OnFinishLoading() {
        base.OnFinishLoading ();
        Common.PlaySoundEffect ("Candy:p003_vo01");
        Common.PlaySoundEffect ("Common:menuin_02");
    }

    private void InitDollCake () {
        mDollCakeGo = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "DollLayer");
    }

    /// <summary>
    /// Each of the six body items gets a lock key such as "915:dollBody:3" for item3, plus a tap
    /// handler. The shelf's parent scroll view is then auto-scrolled.
    /// </summary>
    private void InitDollBody () {
        mScrollAnimator = GameObject.Find ("UI Root/Screen_Right").GetComponent <Animator> ();
        GameObject itemLayer = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "dollshelf");
        for (int i = 1; i <= 6; i++) {
            GameObject item = WJUtils.FindGameObjectByNameInAllChildren (itemLayer, "item" + i);
            LockObject lockInfo = item.GetComponent<LockObject>();
            lockInfo.GetFreeKey = "915:dollBody:" + i;
            item.AddComponent <NGUIEventDelegate> ().OnSingleClick += OnItemClick;
        }
        UIScrollView scrollView = itemLayer.transform.parent.gameObject.GetComponent <UIScrollView> ();
        WJNGUITools.ScrollViewAutoScroll (scrollView, 2f, .5f);
    }

    /// <summary>
    /// The three tags' local positions are saved as the baseline for OnTagClick's slides. The cloth
    /// tag starts shifted 38 to the right with its collider off, marking it as selected, which
    /// matches the cloth step that the next button later sets. The hair shelf is hidden and the
    /// cloth shelf is shown.
    /// </summary>
    private void InitDollOther() {
        mHairLayer = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "hairshelf");
        mHeadLayer = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "headshelf");
        mClothLayer = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "clothshelf");
        GameObject hairTag = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "hairTag");
        GameObject headTag = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "headTag");
        GameObject clothTag = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "clothTag");
        hairTag.AddComponent <NGUIEventDelegate> ().OnSingleClick += OnTagClick;
        headTag.AddComponent <NGUIEventDelegate> ().OnSingleClick += OnTagClick;
        clothTag.AddComponent <NGUIEventDelegate> ().OnSingleClick += OnTagClick;
        DataManagerShortcuts.SaveCurrentLocalPosition (hairTag);
        DataManagerShortcuts.SaveCurrentLocalPosition (headTag);
        DataManagerShortcuts.SaveCurrentLocalPosition (clothTag);
        clothTag.transform.localPosition += new Vector3 (38f, 0f, 0f);
        clothTag.GetComponent<BoxCollider2D> ().enabled = false;
        mHairLayer.SetActive (false);
        mClothLayer.SetActive (true);
        // Hair, head and cloth shelves each hold item1 to item8 and get keys in the same pattern,
        // such as "915:dollHair:8".
        for (int i = 1; i <= 8; i++) {
            GameObject item = WJUtils.FindGameObjectByNameInAllChildren (mHairLayer, "item" + i);
            LockObject lockInfo = item.GetComponent<LockObject>();
            lockInfo.GetFreeKey = "915:dollHair:" + i;
            item.AddComponent <NGUIEventDelegate> ().OnSingleClick += OnItemClick;
        }
        for (int i = 1; i <= 8; i++) {
            GameObject item = WJUtils.FindGameObjectByNameInAllChildren (mHeadLayer, "item" + i);
            LockObject lockInfo = item.GetComponent<LockObject>();
            lockInfo.GetFreeKey = "915:dollHead:" + i;
            item.AddComponent <NGUIEventDelegate> ().OnSingleClick += OnItemClick;
        }
        for (int i = 1; i <= 8; i++) {
            GameObject item = WJUtils.FindGameObjectByNameInAllChildren (mClothLayer, "item" + i);            
            LockObject lockInfo = item.GetComponent<LockObject>();
            lockInfo.GetFreeKey = "915:dollCloth:" + i;
            item.AddComponent <NGUIEventDelegate> ().OnSingleClick += OnItemClick;
        }
        mItemScrollLayer = mClothLayer.transform.parent.gameObject;
        mItemScrollView = mItemScrollLayer.GetComponent<UIScrollView> ();
    }

    #endregion

    #region event handler

    /// <summary>
    /// Precondition: the slot for mCurrentStep exists under the doll. Touch is disabled for the
    /// duration of the animation. The copy scales to 1, or to 1.3 for hair, while it jumps once,
    /// 0.5 high, to the slot's world position over 0.5 s. When the jump completes, the slot is
    /// filled, the copy is destroyed and the shelf item is shown again.
    /// </summary>
    public void ChooseItem(int no, GameObject cloneGo, GameObject clickObject) {
        SetSceneTouchEnable (false);		
        GameObject item1 = null;
        GameObject item2 = null;
        float scale = 1f;
        string spriteName = string.Empty;
        string spriteName2 = string.Empty;		
        switch (mCurrentStep) {
        case CurrentStep.DollBody:
            item1 = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "body");
            scale = 1f;
            spriteName = "dollBody" + no;
            Singleton<GameManager>.Instance.GetCurrentMiniGameInfo ().p915_bodyNo = no;
            break;
        case CurrentStep.DollHead:
            item1 = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "headdeco");
            scale = 1f;
            spriteName = "dollHead" + no;
            Singleton<GameManager>.Instance.GetCurrentMiniGameInfo ().p915_headDecoNo = no;
            break;
        case CurrentStep.DollHair:
            item1 = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "hairup");
            item2 = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "hairdown");
            scale = 1.3f;
            // For no = 3 these give "dollHair3_1" and "dollHair3_2".
            spriteName = "dollHair" + no + "_1";
            spriteName2 = "dollHair" + no + "_2";
            Singleton<GameManager>.Instance.GetCurrentMiniGameInfo ().p915_hairNo = no;
            break;
        case CurrentStep.DollCloth:
            item1 = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "cloth");
            scale = 1f;
            spriteName = "dollCloth" + no;
            Singleton<GameManager>.Instance.GetCurrentMiniGameInfo ().p915_clothNo = no;
            break;
        }
        // The target is read before the tweens start, so the jump aims at the slot's current world
        // position.
        Vector3 oriInstPos = item1.transform.position;
        cloneGo.transform.DOScale (scale, .5f);
        SetCorrect (clickObject);
        cloneGo.transform.DOJump (oriInstPos, .5f, 1, .5f).OnComplete (
            () => {
                if (mCurrentStep == CurrentStep.DollHair) {
                    // Hair slots are Spine skeletons: no = 3 selects skin "hair03" on both the
                    // upper and lower parts, and the slots are reset to the setup pose so the new
                    // skin's attachments show.
                    item1.GetComponent <SkeletonAnimation> ().skeleton.SetSkin ("hair0" + no);
                    item1.GetComponent <SkeletonAnimation> ().skeleton.SetSlotsToSetupPose();
                    item2.GetComponent <SkeletonAnimation> ().skeleton.SetSkin ("hair0" + no);
                    item2.GetComponent <SkeletonAnimation> ().skeleton.SetSlotsToSetupPose();
                    item1.SetActive (true);
                    item2.SetActive (true);
                }else {                    
                    item1.GetComponent <UISprite> ().spriteName = spriteName;
                    item1.GetComponent <UISprite> ().MakePixelPerfect ();
                    item1.SetActive (true);
                    if (item2) {
                        item2.GetComponent <UISprite> ().spriteName = spriteName2;
                        item2.GetComponent <UISprite> ().MakePixelPerfect ();    
                        item2.SetActive (true);
                    }                    
                }                
                // Choosing a body also shows both hair slots with hair 1 recorded as the default,
                // and turns on the shadow.
                if (mCurrentStep == CurrentStep.DollBody) {                    
                    item1 = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "hairup");
                    item2 = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "hairdown");
                    item1.SetActive (true);
                    item2.SetActive (true);
                    Singleton<GameManager>.Instance.GetCurrentMiniGameInfo ().p915_hairNo = 1;                    
                    WJUtils.FindGameObjectByNameInAllChildren(mDollCakeGo, "shadow").SetActive(true);
                }
                Destroy (cloneGo);
                // The shelf item was hidden by OnItemClick or OnClone while its copy was
                // animating.
                clickObject.SetActive (true);
                // For the body step, item1 was reassigned above, so the particle plays on the
                // hairup slot.
                PlayCorrectSmallParticle (item1);
                switch (mCurrentStep) {
                case (CurrentStep.DollHead):
                    mIsChooseHeadDeco = true;    
                    break;
                case(CurrentStep.DollHair):
                    mIsChooseHair = true;
                    break;
                case(CurrentStep.DollCloth):
                    mIsChooseCloth = true;
                    break;
                }
                // Touch comes back only here, after the animation, which also undoes the disabling
                // done at the start of a drag.
                SetSceneTouchEnable (true);
                CheckShowNextBtn ();
            });
    }

    /// <summary>
    /// Locked items are ignored. For "item7" the number is 7. The copy is added to dragOutPanel at
    /// the item's world position and scale, and outside the body step its pivot is set to center.
    /// The shelf item stays hidden until ChooseItem's callback shows it again.
    /// </summary>
    private void OnItemClick(NGUIEventDelegate sender) {        
        if (CandyUtils.CheckItemLock (sender.gameObject)) {
            return;
        }
        string no = sender.gameObject.name;
        int itemNo = int.Parse (no.Substring (no.Length - 1));
        GameObject clickObject = sender.gameObject;
        GameObject shelfLayer = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "dragOutPanel");
        GameObject itemClone = NGUITools.AddChild (shelfLayer, sender.gameObject);
        itemClone.transform.position = sender.gameObject.transform.position;
        itemClone.transform.localScale = sender.gameObject.transform.localScale;
        if (mCurrentStep != P915MakeDoll.CurrentStep.DollBody) {
            itemClone.GetComponent <UISprite>().pivot = UIWidget.Pivot.Center;
        }
        Destroy (WJUtils.FindGameObjectByName (itemClone, "correct"));
        clickObject.SetActive (false);
        ChooseItem (itemNo, itemClone, clickObject);
        Common.PlaySoundEffect ("Common:01");
    }

    /// <summary>
    /// A tag name that matches none of the three falls back to the hair step, and tapping the
    /// current step's tag does nothing. The selected tag slides 38 right of its saved x with its
    /// collider off, and the other two slide back to their saved x with colliders on. The body case
    /// changes no tags.
    /// </summary>
    private void OnTagClick(NGUIEventDelegate sender) {
        CurrentStep sendStep = CurrentStep.DollHair;
        if (sender.name == "hairTag") {
            sendStep = CurrentStep.DollHair;
        } else if (sender.name == "clothTag") {
            sendStep = CurrentStep.DollCloth;
        } else if (sender.name == "headTag") {
            sendStep = CurrentStep.DollHead;
        }
        if (mCurrentStep == sendStep) {
            return;
        }
        mCurrentStep = sendStep;
        GameObject hairTag = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "hairTag");
        GameObject headTag = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "headTag");
        GameObject clothTag = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root"), "clothTag");
        switch (mCurrentStep) {
        case CurrentStep.DollBody:
            break;
        case CurrentStep.DollHair:
            hairTag.GetComponent<BoxCollider2D> ().enabled = false;
            headTag.GetComponent<BoxCollider2D> ().enabled = true;
            clothTag.GetComponent<BoxCollider2D> ().enabled = true;
            hairTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (hairTag).x + 38f, .2f);
            headTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (headTag).x, .2f);
            clothTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (clothTag).x, .2f);
            break;
        case CurrentStep.DollHead:
            hairTag.GetComponent<BoxCollider2D> ().enabled = true;
            headTag.GetComponent<BoxCollider2D> ().enabled = false;
            clothTag.GetComponent<BoxCollider2D> ().enabled = true;
            hairTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (hairTag).x, .2f);
            headTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (headTag).x + 38f, .2f);
            clothTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (clothTag).x, .2f);
            break;
        case CurrentStep.DollCloth:
            hairTag.GetComponent<BoxCollider2D> ().enabled = true;
            headTag.GetComponent<BoxCollider2D> ().enabled = true;
            clothTag.GetComponent<BoxCollider2D> ().enabled = false;
            hairTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (hairTag).x, .2f);
            headTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (headTag).x, .2f);
            clothTag.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (clothTag).x + 38f, .2f);
            break;
        }
        // The DecoChange animation restarts from time 0. This handler changes no shelf; ChangeTab
        // does that.
        mScrollAnimator.Play ("DecoChange", 0, 0f);
        Common.PlaySoundEffect ("Common:01");
        Common.PlaySoundEffect ("P003:sfx_03", 0.2f, false, 1f, false, null);
    }

    /// <summary>
    /// Shows only the current step's shelf, or none for the body step, then resets the shared
    /// scroll view.
    /// </summary>
    public void ChangeTab() {
        switch (mCurrentStep) {
        case CurrentStep.DollBody:
            mHairLayer.SetActive (false);
            mHeadLayer.SetActive (false);
            mClothLayer.SetActive (false);
            break;
        case CurrentStep.DollHair:
            mHairLayer.SetActive (true);
            mHeadLayer.SetActive (false);
            mClothLayer.SetActive (false);
            break;
        case CurrentStep.DollHead:
            mHairLayer.SetActive (false);
            mHeadLayer.SetActive (true);
            mClothLayer.SetActive (false);
            break;
        case CurrentStep.DollCloth:
            mHairLayer.SetActive (false);
            mHeadLayer.SetActive (false);
            mClothLayer.SetActive (true);
            break;
        }
        mItemScrollView.ResetPosition ();
    }

    /// <summary>
    /// In the body step the hint is hidden, and the next button appears only if the body slot is
    /// active in the hierarchy. Every other step shows it right away.
    /// </summary>
    private void CheckShowNextBtn() {
        if (mCurrentStep == CurrentStep.DollBody) {
            WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "dollhint").SetActive(false);
            GameObject bodyGo = WJUtils.FindGameObjectByNameInAllChildren (mDollCakeGo, "body");
            if (bodyGo.activeInHierarchy) {
                ShowNextBtn ();
            }
        } else {
            ShowNextBtn ();
        }
    }

    public void UI2InStart() {
        WJNGUITools.ScrollViewAutoScroll (mItemScrollView, 2f, .5f);
        Common.PlaySoundEffect ("Common:menuin_02");
    }

    #endregion

    #region gotonext

    /// <summary>
    /// The button works in two phases. From the body step it plays the first stage's exit, switches
    /// to the cloth step and auto-scrolls the shelf. From any later step it plays the second
    /// stage's exit, slides the doll to local x 0, and then waits the big particle's returned
    /// duration before moving to the next step.
    /// </summary>
    protected override void OnClickNextButton () {
        base.OnClickNextButton ();

        if (mCurrentStep == CurrentStep.DollBody) {
            mScrollAnimator.Play ("MakeDollUI1Out");
            mCurrentStep = CurrentStep.DollCloth;
            WJNGUITools.ScrollViewAutoScroll (mItemScrollView, 2f, .5f);
        } else {
            mScrollAnimator.Play ("MakeDollUI2Out");
            mDollCakeGo.transform.DOLocalMoveX (0, .5f).OnComplete (() => {				
                float delay = PlayCorrectBigParticle (null);
                GoToNextStepDelay (delay);
            });
        }
    }
    #endregion

    /// <summary>
    /// Searches the chosen item's grandparent for item1 to item8 and shows the correct marker only
    /// on the chosen one. Names or markers that aren't found are skipped by the checks.
    /// </summary>
    private void SetCorrect(GameObject chooseItem) {
        GameObject parent = chooseItem.transform.parent.parent.gameObject;
        for (int i = 1; i <= 8; i++) {
            GameObject item = WJUtils.FindGameObjectByNameInAllChildren (parent, "item" + i);
            if (item) {
                GameObject correct = WJUtils.FindGameObjectByName (item, "correct");
                if (correct) {
                    if (item == chooseItem) {
                        correct.SetActive (true);
                    } else {
                        correct.SetActive (false);
                    }
                }
            }
        }
    }
}
