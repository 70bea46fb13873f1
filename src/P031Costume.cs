/*
 * Runs the candy dress-up page, where each category (cloth, item, hat, head) gets a numbered piece
 * picked from a slide-out frame of nine icons, by drag and drop, or at random. currentType names
 * the open category and is empty while the frame is closed. tempCurrentType holds the category
 * waiting on the frame's reopen animation, which P031Event.OnFrameCloseEnd then commits. Opening
 * the frame tweens the candy layer aside, and closing tweens it back to its saved position.
 * Snapshots move the frame off screen and recentre the candy before capturing.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;


public class P031Costume : PBase
{
    private GameObject mCandyLayer;
    private GameObject mCandy;
    private GameObject mFrameCloseBtn;
    /// <summary>
    /// World-space x shift added to the candy layer's saved position while the frame is open;
    /// computed once in OnFinishLoading.
    /// </summary>
    private float mCandyMoveOffsetX = 0;
    
    [HideInInspector]
    public string currentType = string.Empty;
    [HideInInspector]
    public string tempCurrentType = string.Empty;

    // Type Button
    private GameObject clothBtn;
    private GameObject itemBtn;
    private GameObject hatBtn;
    private GameObject headBtn;

    private GameObject mainMenuBtn;

    private GameObject randomBtn;
    private GameObject frameLayer;

    // icon item
    private List<GameObject> mIconObjectList;
    protected override void SuperAwake()
    {
        base.SuperAwake();
    }

    protected override void SuperStart()
    {
        base.SuperStart();

        Common.PlaySoundEffect("Candy:cloth");
    }


    override protected void OnFinishLoading()
    {
        base.OnFinishLoading();
        // The starting positions of frameLayer and candyLayer are saved so candyMoveAction and the
        // snapshot hooks can return them exactly.
        frameLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "frameLayer");
        DataManagerShortcuts.SaveCurrentPosition(frameLayer);

        randomBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root/Screen_TopLeft"), "Random");

        // set candy object
        mCandy = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "candy");

        mCandyLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "candyLayer");
        DataManagerShortcuts.SaveCurrentPosition(mCandyLayer);

        // set close event
        mFrameCloseBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "close");
        mFrameCloseBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnClickClose;

        // set type btn
        clothBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cloth");
        itemBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "item");
        hatBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "hat");
        headBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "head");
        // All four category buttons share one handler, which tells them apart by GameObject name.
        clothBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnTypeBtnClick;
        itemBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnTypeBtnClick;
        hatBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnTypeBtnClick;
        headBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnTypeBtnClick;

        mIconObjectList = new List<GameObject>();
        // Icons are looked up as icon1 to icon9; a list index is the piece number minus one, which
        // RefreshLock relies on.
        for (var index = 1; index <= 9; index++)
        {
            GameObject icon = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "icon" + index);
            mIconObjectList.Add(icon);

            NGUIEventDelegate nGUIEvent = icon.AddComponent<NGUIEventDelegate>();
            nGUIEvent.OnSingleClick += OnIconClick;
        }

        mainMenuBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "GameMenu");

        // Caculate candy move offset
        Vector3[] cornersInWorld = NGUITools.GetWorldCorners(Camera.main);
        // NGUI returns the corners as bottom-left, top-left, top-right, bottom-right, so [3].x
        // minus [0].x is the visible width. Example: width 8 and candy at x 0.5 give a target of
        // -2 and an offset of -2.5, so the slid-out candy sits a quarter width left of world x 0.
        Vector3 candyMoveOffset = -(new Vector3((cornersInWorld[3].x - cornersInWorld[0].x) / 4, 0, 0));
        mCandyMoveOffsetX = candyMoveOffset.x - mCandy.transform.position.x;

        // Lock states are re-applied every 0.1 s from now on; SuperDestroy cancels the repeat.
        InvokeRepeating("RefreshLock", 0f, 0.1f);


    }

    protected override void SuperDestroy()
    {
        base.SuperDestroy();

        CancelInvoke("RefreshLock");
    }

    private void RefreshLock()
    {
        // No category is open, so there is no key to build.
        if (currentType == string.Empty)
        {
            return;
        }
        for (int index = 0; index < 9; index++)
        {
            GameObject icon = mIconObjectList[index];
            LockObject lockObject = icon.GetComponent<LockObject>();
            // Example: the third icon under hat gets the key "31:candy_hat:3"; RandomChangeCloth
            // checks the same key format.
            string freeKey = string.Format("31:candy_{0}:{1}", currentType, (index + 1 ));
            lockObject.GetFreeKey = freeKey;
            lockObject.SetState();

        }
        
    }

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P031;
    }

    public void RandomChangeCloth()
    {
        var costumeTypeList = new List<string>() { "cloth", "item", "head", "hat" };
        if (Common.IsDecoPurchased())
        {
            // With the purchase every piece 1 to 9 is a candidate, since the int overload of
            // Random.Range excludes 10. Begin and EndBatchChangeCloth wrap the four changes.
            mCandy.GetComponent<CandyModel>().BeginBatchChangeCloth();
            mCandy.GetComponent<CandyModel>().ChangeCloth("cloth", Random.Range(1, 10));
            mCandy.GetComponent<CandyModel>().ChangeCloth("hat", Random.Range(1, 10));
            mCandy.GetComponent<CandyModel>().ChangeCloth("head", Random.Range(1, 10));
            mCandy.GetComponent<CandyModel>().ChangeCloth("item", Random.Range(1, 10));
            mCandy.GetComponent<CandyModel>().EndBatchChangeCloth();

        }
        else
        {

            // Without the purchase, only pieces that are NONE or unlocked through GETFREE are
            // candidates. IAP pieces are always skipped.
            Dictionary<string, List<int>> unlockedCostumeNumberDictionary = new Dictionary<string, List<int>>();
            for (int i = 0; i < 4; i++)
            {

                List<int> unlockedCostumeNumberList = new List<int>();
                for (var index = 1; index < 10; index++)
                {

                    string itemLockKey = string.Format("31:candy_{0}:{1}", costumeTypeList[i], index);
                    CandyUtils.LockType lockType = CandyUtils.GetLockType(itemLockKey);
                    if (lockType == CandyUtils.LockType.NONE)
                    {
                        unlockedCostumeNumberList.Add(index);
                    }
                    else if (lockType == CandyUtils.LockType.IAP)
                    {
                        continue;
                    }
                    else if (lockType == CandyUtils.LockType.GETFREE)
                    {
                        if (WJUtils.IsGetFreeUnlocked(itemLockKey))
                        {
                            unlockedCostumeNumberList.Add(index);
                        }
                    }

                }
                unlockedCostumeNumberDictionary.Add(costumeTypeList[i], unlockedCostumeNumberList);

            }
            

            mCandy.GetComponent<CandyModel>().BeginBatchChangeCloth();

            foreach (var costumeType in unlockedCostumeNumberDictionary.Keys)
            {
                // One piece per category is drawn from that category's candidate list.
                mCandy.GetComponent<CandyModel>().ChangeCloth(costumeType, CandyUtils.RandomList(unlockedCostumeNumberDictionary[costumeType]));
            }

            mCandy.GetComponent<CandyModel>().EndBatchChangeCloth();

        }
        
       
        // The happy reaction only starts from the idle state, so repeated changes do not set the
        // trigger while it plays.
        if(mCandy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            mCandy.GetComponent<Animator>().SetTrigger("happy");
            Common.PlaySoundEffect("Candy:change");
        }

        // The particle and its sound play on every change, even when the candy is not idle.
        GameObject happyParticle = WJUtils.FindGameObjectByName(mCandy, "happyParticle");
        if (happyParticle)
        {
            ParticleSystem particleSystem = happyParticle.GetComponent<ParticleSystem>();
            particleSystem.Play();

            Common.PlaySoundEffect("Effect:changecloth"); 
        }
        // Refreshes the tick on the open category's icons after the change.
        SetCorrect();
    }




    private void OnClickClose(NGUIEventDelegate sender)
    {
        GameObject frameLeft = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "frameLeft");

        // move candyLayer and close the frame
        var frameAnimator = frameLeft.GetComponent<Animator>();
        // normalizedTime below 1 means the frame's current animation has not finished, so clicks
        // during open or close are ignored.
        if (frameAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            return;
        }


        frameLeft.GetComponent<Animator>().SetTrigger("close");
        frameLeft.GetComponent<Animator>().SetBool("isOpen", false);
        currentType = string.Empty;
        resetAllTypeBtnStatus();
        candyMoveAction(false);

        Common.PlaySoundEffect("Common:button");

    }

    private void OnTypeBtnClick(NGUIEventDelegate sender)
    {
        // Clicks are dropped when WJUtils.CanClick refuses the "type" key or while the frame is
        // still animating.
        if (!WJUtils.CanClick("type"))
        {
            return;
        }
        GameObject frameLeft = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "frameLeft");
        var frameAnimator = frameLeft.GetComponent<Animator>();
        if (frameAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            return;
        }
        
        // To Open Panel
        if (currentType == string.Empty)
        {
            currentType = sender.gameObject.name;
            this.ChangeIconSprite(currentType);


            frameLeft.GetComponent<Animator>().SetTrigger("open");
            frameLeft.GetComponent<Animator>().SetBool("isOpen", true);

            GameObject button = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), sender.gameObject.name);
            button.GetComponent<UISprite>().spriteName = sender.gameObject.name + "Highlight";
            button.GetComponent<UIButton>().normalSprite = sender.gameObject.name + "Highlight";
            button.GetComponent<UISprite>().MakePixelPerfect();

            // The candy slides out only on a fresh open; a reopen leaves it where it is.
            candyMoveAction(true);
            SetCorrect();
            Common.PlaySoundEffect("Common:menuin_02");
            
        }
        // To Close Panel
        else if (currentType == sender.gameObject.name)
        {
            frameLeft.GetComponent<Animator>().SetTrigger("close");
            frameLeft.GetComponent<Animator>().SetBool("isOpen", false);
            GameObject button = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), sender.gameObject.name);
            button.GetComponent<UISprite>().MakePixelPerfect();

            // Every button goes back to its Normal sprite, which also drops the highlight from the
            // one just clicked.
            resetAllTypeBtnStatus();
            currentType = string.Empty;
            candyMoveAction(false);
        }
        // To ReOpen Panel
        else if (currentType != sender.gameObject.name)
        {

            frameLeft.GetComponent<Animator>().SetTrigger("reopen");
            frameLeft.GetComponent<Animator>().SetBool("isOpen", true);
            // RefreshLock and SetCorrect see no open category until OnFrameCloseEnd commits
            // tempCurrentType.
            currentType = string.Empty;
            tempCurrentType = sender.gameObject.name;

            resetAllTypeBtnStatus();

            GameObject button = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), sender.gameObject.name);
            button.GetComponent<UISprite>().spriteName = sender.gameObject.name + "Highlight";
            button.GetComponent<UIButton>().normalSprite = sender.gameObject.name + "Highlight";
            button.GetComponent<UISprite>().MakePixelPerfect();
        }
        // This click sound plays in all three cases, alongside the open sound in the first.
        Common.PlaySoundEffect("Common:01");
    }

    private void OnIconClick(NGUIEventDelegate sender)
    {

        // When CheckItemLock returns true the change is skipped.
        if(CandyUtils.CheckItemLock(sender.gameObject))
        {
            return;
        }

        ChangeClothByIcon(sender.name);
    }

    public void ChangeClothByIcon(string iconName)
    {
        // The piece number is the name's last character, so "icon7" gives 7; only single-digit
        // names are covered.
        string indexString = iconName.Substring(iconName.Length - 1);
        int index = int.Parse(indexString);

        // get current number
        int currentNo = PlayerPrefs.GetInt(string.Format("candy_{0}No", currentType), 1);
        // Click current type, not the default
        if (index == currentNo)
        {
            // Tapping the worn piece again sets item or head to 0, while cloth and hat keep their
            // piece; either way no reaction plays.
            if (currentType != "cloth" && currentType != "hat")
            {
                mCandy.GetComponent<CandyModel>().ChangeCloth(currentType, 0);
                SetCorrect();
            }
            return;
        }

        // change cloth
        mCandy.GetComponent<CandyModel>().ChangeCloth(currentType, index);

        if (mCandy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            mCandy.GetComponent<Animator>().SetTrigger("happy");
            Common.PlaySoundEffect("Candy:change");
        }

        GameObject happyParticle = WJUtils.FindGameObjectByName(mCandy, "happyParticle");
        if (happyParticle)
        {
            ParticleSystem particleSystem = happyParticle.GetComponent<ParticleSystem>();
            particleSystem.Play();
            Common.PlaySoundEffect("Effect:changecloth");
        }
        SetCorrect();
    }



    public void ChangeIconSprite(string type)
    {
        if (type == string.Empty)
        {
            return;
        }
        // Highlights the category button, e.g. "head" becomes "headHighlight".
        GameObject button = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), type);
        button.GetComponent<UISprite>().spriteName = type + "Highlight";
        button.GetComponent<UIButton>().normalSprite = type + "Highlight";
        button.GetComponent<UISprite>().MakePixelPerfect();

        for (var index = 1; index <= 9; index++)
        {
            GameObject icon = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "icon" + index);
            UISprite iconSprite = icon.GetComponent<UISprite>();
            // Icon sprites use a two-digit number, so type "hat" with index 3 gives "hat03";
            // normalSprite is set too so UIButton does not restore the old sprite on its next
            // state change.
            iconSprite.spriteName = string.Format("{0}{1:00}", type, index);
            iconSprite.MakePixelPerfect();

            icon.GetComponent<UIButton>().normalSprite = string.Format("{0}{1:00}", type, index);
        }

    }

    private void resetAllTypeBtnStatus()
    {
        // Setting both spriteName and normalSprite keeps UIButton from switching back to a
        // highlight on its next state change.
        clothBtn.GetComponent<UISprite>().spriteName = "clothNormal"; 
        clothBtn.GetComponent<UIButton>().normalSprite = "clothNormal";
        clothBtn.GetComponent<UISprite>().MakePixelPerfect();

        itemBtn.GetComponent<UISprite>().spriteName = "itemNormal"; 
        itemBtn.GetComponent<UIButton>().normalSprite = "itemNormal";
        itemBtn.GetComponent<UISprite>().MakePixelPerfect();

        hatBtn.GetComponent<UISprite>().spriteName = "hatNormal"; 
        hatBtn.GetComponent<UIButton>().normalSprite = "hatNormal";
        hatBtn.GetComponent<UISprite>().MakePixelPerfect();

        headBtn.GetComponent<UISprite>().spriteName = "headNormal"; 
        headBtn.GetComponent<UIButton>().normalSprite = "headNormal";
        headBtn.GetComponent<UISprite>().MakePixelPerfect();
    }

    private void candyMoveAction(bool isMoveOut)
    {
        Vector3 candyMoveTo;
        if (isMoveOut)
        {
            // Moving out targets the saved position plus the offset; moving back targets the saved
            // position itself.
            candyMoveTo = DataManagerShortcuts.GetSavedPositon(mCandyLayer) + new Vector3(mCandyMoveOffsetX, 0, 0);
        }
        else
        {
            candyMoveTo = DataManagerShortcuts.GetSavedPositon(mCandyLayer);
        }
        // Kills any running move so a quick open then close does not leave two tweens fighting
        // over the position.
        mCandyLayer.transform.DOKill();
        mCandyLayer.transform.DOMove(candyMoveTo, 1);
    }


    override protected void OnNotifySnapshotBefore()
    {
        randomBtn.SetActive(false);
        // x 9999 takes the frame out of view for the capture; OnNotifySnapshotClose puts it back
        // at its saved position.
        frameLayer.transform.position = new Vector3(9999, 0, 0);

        if (currentType == string.Empty)
        {

        }
        else
        {
            // With the frame open the candy is returned to its saved spot, both directly and
            // through a zero-length DOMove, and the widget is marked changed so NGUI redraws it.
            mCandyLayer.transform.position = DataManagerShortcuts.GetSavedPositon(mCandyLayer);
            mCandyLayer.transform.DOMove(DataManagerShortcuts.GetSavedPositon(mCandyLayer), 0);
            mCandyLayer.GetComponent<UIWidget>().MarkAsChanged();
        }

        base.OnNotifySnapshotBefore();
    }

    override protected void OnNotifySnapshotAfter()
    {
        base.OnNotifySnapshotAfter();
    }

    override protected void OnNotifySnapshotClose()
    {
        GameObject frameLeft = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "frameLeft");

        frameLayer.transform.position = DataManagerShortcuts.GetSavedPositon(frameLayer);
        randomBtn.SetActive(true);


        if (currentType == string.Empty)
        {

        }
        else
        {
            // An open frame gets the candy put back at the slid-out position.
            mCandyLayer.transform.position = DataManagerShortcuts.GetSavedPositon(mCandyLayer) + new Vector3(mCandyMoveOffsetX, 0, 0);
        }

        base.OnNotifySnapshotClose();
    }




    protected override void DoSnapshot()
    {
        // Hides the frame and recentres the candy first; the 0.04 s interval gives that time to
        // show before the capture.
        OnNotifySnapshotBefore();

        var sq = DOTween.Sequence();
        sq.AppendInterval(0.04f);
        sq.AppendCallback(() =>
        {

            WJSound2D.PlayEffectOneShot("camera", 1);


            // The mask has every bit set except the UI layer's, so the capture leaves out UI; with
            // UI on layer 5 it is ~32.
            int uiMask = ~(1 << LayerMask.NameToLayer("UI"));
            Texture2D texture = WJUtils.CaptureScreen(Camera.main, false, uiMask);

            // Inside the callback the page state is restored first, then the captured texture is
            // clipped, shown through LBSnapshot, and the watermark hidden.
            WJUtils.AppendWatermarkTemplate(mSnapshotWaterMark, tex2d =>
            {

                OnNotifySnapshotAfter();

                CandyUtils.ClipCaptureTexture(ref texture);
                LBSnapshot.Current.ShowSnapshot(texture);

                mSnapshotWaterMark.SetActive(false);

                // Umeng
                WJUtils.UmengEvent("useCamera");

            }, 0.1f, -10);




        });
    }




    public void SetCorrect()
    {

        // -1 matches no icon, so with the frame closed every tick is hidden.
        int currentNo = -1;
        if (currentType != string.Empty)
        {
            currentNo = PlayerPrefs.GetInt(string.Format("candy_{0}No", currentType), 1);
        }
        for (int index = 1; index <= 9; index++)
        {
            GameObject icon = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "icon" + index);
            GameObject correct = WJUtils.FindGameObjectByName(icon, "correct");
            // One icon shows the tick when the worn number is 1 to 9; for 0 none does.
            if (currentNo == index)
            {
                correct.SetActive(true);
            }
            else
            {
                correct.SetActive(false);
            }
        }

    }


}
