/*
 * Recipe book page with two layers: default recipes (recipe1 with tag layer taglayer1) and the
 * player's saved recipes (recipe2 with taglayer2). Each layer has six cake-type tags and six pages
 * of five boards. mRecipeState decides which layer the shared helpers act on, and mCurrentTagNo
 * holds the tag and page being shown. SuperAwake wires every click handler and opens tag 1 of the
 * default layer. Later clicks switch layer or tag, open confirmation or ingredient popups, mark
 * recipes as seen, and call RefreshNew so the "new" badges follow the CakeBase data. A lock
 * overlay covers the purchasable cake types until they are bought.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class P102Recipe : PBase
{

    /// <summary>
    /// Which of the two layers is showing. ChangeCakeTypeByTagNo, ChangeCakeTypeTagBtn, CheckLock
    /// and RefreshNew all branch on it, so it must be set before they are called.
    /// </summary>
    private enum RecipeState
    {
        Recipe,
        MyRecipe
    }

    private Animator mRecipeAnimator;
    private RecipeState mRecipeState;
    private GameObject mRecipeLayer;
    private GameObject mMyRecipeLayer;
    private GameObject mLockLayer;

    /// <summary>
    /// One-based tag that is shown. It doubles as the page number and is cast straight to
    /// CakeBase.CakeType and to PageNumber, so tag n, page n, cake type n and mini game n must line
    /// up.
    /// </summary>
    private int mCurrentTagNo = 1;

    /// <summary>
    /// Cake types whose show event has already been reported while this page is alive, so each type
    /// is reported at most once.
    /// </summary>
    private List<int> mClickToShowCakeTypeList = new List<int>();

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P102;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();
        mRecipeAnimator = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "RecipeLayer").GetComponent<Animator>();
        InitLabels();
        InitRecipe();
        // RefreshNew runs after InitRecipe because it reads mRecipeState, which InitRecipe sets to
        // Recipe.
        RefreshNew();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();

        Common.PlaySoundEffect("Candy:p101_vo04");
    }

    protected override void SuperDestroy()
    {
        base.SuperDestroy();

        // On leaving the page, CakeBase is told to set every recipe old.
        CakeBase.SetAllRecipeOld();
    }

    private void InitRecipe()
    {
        mRecipeState = RecipeState.Recipe;
        // The object named button_myrecipe opens the saved-recipe layer and button_recipe opens
        // the default layer. The local variable names are crossed, but the handlers match the
        // object names.
        GameObject recipeBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "button_myrecipe");
        GameObject myRecipeBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "button_recipe");
        GameObject makeCakeBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "button_makecake");

        recipeBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnMyRecipeClick;
        myRecipeBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnRecipeClick;
        makeCakeBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnMakeCakeClick;

        mRecipeLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "recipe1");
        mMyRecipeLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "recipe2");

        // The lock overlay's "lock" child opens the store. Whether the overlay is visible is
        // decided by CheckLock.
        mLockLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "lockLayer");
        GameObject lockBtn = WJUtils.FindGameObjectByName(mLockLayer, "lock");
        lockBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnLockClick;

        #region 切換蛋糕種類

        GameObject tagLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "taglayer1");
        GameObject myRecipeTagLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "taglayer2");

        // Both tag layers hold tag1 to tag6. Each tag's resting position is saved here so that
        // ChangeCakeTypeTagBtn can slide the chosen tag 30 units left of it and send the others
        // back. This saving must happen before the first ChangeCakeTypeTagBtn call below.
        for (int tagNo = 1; tagNo <= 6; tagNo++)
        {
            GameObject tag = WJUtils.FindGameObjectByName(tagLayer, "tag" + tagNo);
            tag.AddComponent<NGUIEventDelegate>().OnSingleClick += OnCakeTypeTagClick;
            DataManagerShortcuts.SaveCurrentLocalPosition(tag);
        }

        for (int tagNo = 1; tagNo <= 6; tagNo++)
        {
            GameObject tag = WJUtils.FindGameObjectByName(myRecipeTagLayer, "tag" + tagNo);
            tag.AddComponent<NGUIEventDelegate>().OnSingleClick += OnCakeTypeTagClick;
            DataManagerShortcuts.SaveCurrentLocalPosition(tag);
        }

        #endregion

        #region 我的配方

        // Saved-recipe boards: six pages of board1 to board5. Each board's delete child gets its
        // own handler, which reads the slot from the parent board's name.
        for (int pageNo = 1; pageNo <= 6; pageNo++)
        {
            GameObject pageLayer = WJUtils.FindGameObjectByName(mMyRecipeLayer, "page" + pageNo);
            for (int boardNo = 1; boardNo <= 5; boardNo++)
            {
                GameObject board = WJUtils.FindGameObjectByName(pageLayer, "board" + boardNo);
                board.AddComponent<NGUIEventDelegate>().OnSingleClick += OnMyRecipeBoardClick;

                GameObject deleteBtn = WJUtils.FindGameObjectByName(board, "delete");
                deleteBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnDeleteClick;
            }
        }

        #endregion

        #region 配方選單

        // Default-recipe boards open an ingredient popup for the clicked slot.
        for (int pageNo = 1; pageNo <= 6; pageNo++)
        {
            GameObject pageLayer = WJUtils.FindGameObjectByName(mRecipeLayer, "page" + pageNo);
            for (int boardNo = 1; boardNo <= 5; boardNo++)
            {
                GameObject board = WJUtils.FindGameObjectByName(pageLayer, "board" + boardNo);
                board.AddComponent<NGUIEventDelegate>().OnSingleClick += OnRecipeBoardClick;
            }
        }

        #endregion

        // Opens tag 1 on the default layer: tag1 slides out, only page1 is shown, and page1's five
        // boards are filled.
        ChangeCakeTypeTagBtn(1, true);
        ChangeCakeTypeByTagNo(1);

        LoadRecipeInfo(1);
    }

    /// <summary>
    /// The overlay appears only on the default-recipe layer, and only for tags 3, 5 and 6 when the
    /// matching purchase is missing. Every other tag, and the whole saved-recipe layer, hides it.
    /// It runs after each tag change through ChangeCakeTypeTagBtn and after a purchase notice.
    /// </summary>
    private void CheckLock()
    {
        if (mRecipeState == RecipeState.Recipe)
        {
            if (mCurrentTagNo == 3)  // 甜甜圈
            {
                if (Common.IsDollCakePurchased() == false)
                    mLockLayer.SetActive(true);
                else
                    mLockLayer.SetActive(false);
            }
            else if (mCurrentTagNo == 5)  // 紙杯
            {
                if (Common.IsCupCakePurchased() == false)
                    mLockLayer.SetActive(true);
                else
                    mLockLayer.SetActive(false);
            }
            else if (mCurrentTagNo == 6)  // 塔
            {
                if (Common.IsTartPurchased() == false)
                    mLockLayer.SetActive(true);
                else
                    mLockLayer.SetActive(false);
            }
            else
                mLockLayer.SetActive(false);
        }
        else
            mLockLayer.SetActive(false);
    }

    /// <summary>
    /// Opens the store on the item that unlocks the current tag. Tags other than 3, 5 and 6 open it
    /// with an empty item name.
    /// </summary>
    private void OnLockClick(NGUIEventDelegate sender)
    {
        if (mCurrentTagNo == 3)  // 甜甜圈
        {
            Store.ShowMainStore("DollCake");
        }
        else if (mCurrentTagNo == 5)  // 紙杯
        {
            Store.ShowMainStore("CupCake");
        }
        else if (mCurrentTagNo == 6)  // 塔
        {
            Store.ShowMainStore("Tart");
        }
        else
            Store.ShowMainStore(string.Empty);
    }

    /// <summary>
    /// Re-evaluates the lock after a purchase, so a type that was just bought unlocks without
    /// reopening the page.
    /// </summary>
    protected override void OnNotityPurchased()
    {
        CheckLock();
    }

    #region UI事件

    private void OnMakeCakeClick(NGUIEventDelegate sender)
    {
        Common.PlaySoundEffect("Common:01");

        // The tag number becomes the mini game page directly; for example, tag 3 starts
        // (PageNumber)3.
        PageNumber nextPage = (PageNumber)mCurrentTagNo;

        Singleton<GameManager>.Instance.mCurrentModelInfo = null;
        Singleton<GameManager>.Instance.SetMiniGameNumber((PageNumber)nextPage);
        // Random.Range with int arguments excludes the upper bound, so the customer is one of
        // ModelName values 1 to 7.
        Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().npcName = (NpcBase.ModelName)UnityEngine.Random.Range(1, 8);
        Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().isBirthDay = false;

        PageNumber nextSubPage = Singleton<GameManager>.Instance.GetNextModule();
        PageNumber curSubPage = Singleton<GameManager>.Instance.GetCurrentModuleScene();
        string nextSceneName = Singleton<GameManager>.Instance.GetSceneName(curSubPage);
        // The target scene is reached through the P251_Loading scene with a 1.0f value.
        LoadingScene.GotoScene(nextSceneName, "P251_Loading", 1.0f);        
    }

    /// <summary>
    /// Always returns to tag 1 of the default layer, whatever tag was open. The state is set before
    /// ChangeCakeTypeByTagNo and ChangeCakeTypeTagBtn because both pick their layer from it.
    /// </summary>
    private void OnRecipeClick(NGUIEventDelegate sender)
    {
        mRecipeAnimator.Play("RecipeLayerChange2");
        Common.PlaySoundEffect("P101:sfx_25");
        mRecipeState = RecipeState.Recipe;
        ChangeCakeTypeByTagNo(1);
        ChangeCakeTypeTagBtn(1, false);

        Common.PlaySoundEffect("Candy:p101_vo04");

        RefreshNew();
    }

    /// <summary>
    /// Always opens tag 1 of the saved-recipe layer and refills page1 from storage. RefreshNew then
    /// redraws the tag badges for this layer's kind of recipe.
    /// </summary>
    private void OnMyRecipeClick(NGUIEventDelegate sender)
    {
        mRecipeAnimator.Play("RecipeLayerChange1");
        Common.PlaySoundEffect("P101:sfx_25");
        mRecipeState = RecipeState.MyRecipe;
        Common.PlaySoundEffect("Candy:p101_vo05");

        ChangeCakeTypeByTagNo(1);
        ChangeCakeTypeTagBtn(1, false);

        LoadMyRecipeInfo(1);

        RefreshNew();
    }

    /// <summary>
    /// Activates only page tagNo of the active layer and records the tag. A tagNo outside 1 to 6
    /// would hide all six pages.
    /// </summary>
    private void ChangeCakeTypeByTagNo(int tagNo)
    {
        GameObject currentLayer;
        if (mRecipeState == RecipeState.Recipe)
            currentLayer = mRecipeLayer;
        else
            currentLayer = mMyRecipeLayer;

        for (int pageNo = 1; pageNo <= 6; pageNo++)
        {
            GameObject page = WJUtils.FindGameObjectByName(currentLayer, "page" + pageNo);

            if (pageNo == tagNo)
            {
                page.SetActive(true);
            }
            else
            {
                page.SetActive(false);
            }
        }

        mCurrentTagNo = tagNo;

    }

    /// <summary>
    /// Tweens over 0.2 s on the tag layer matching mRecipeState. The chosen tag moves to its saved
    /// position plus (-30, 0, 0), and any other tag not already at its saved position moves back.
    /// CheckLock runs last because the tag or layer may have changed.
    /// </summary>
    private void ChangeCakeTypeTagBtn(int tagNo, bool withAni = true)
    {
        GameObject currentLayer;
        GameObject tagLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "taglayer1");
        GameObject myRecipeTagLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "taglayer2");

        if (mRecipeState == RecipeState.Recipe)
            currentLayer = tagLayer;
        else
            currentLayer = myRecipeTagLayer;

        for (int tagNoInLayer = 1; tagNoInLayer <= 6; tagNoInLayer++)
        {
            GameObject tag = WJUtils.FindGameObjectByName(currentLayer, "tag" + tagNoInLayer);
            if (tagNo == tagNoInLayer)
            {
                tag.transform.DOLocalMove(DataManagerShortcuts.GetSavedLocalPositon(tag) + new Vector3(-30, 0, 0), 0.2f);
            }
            else
            {
                // This is an exact Vector3 comparison. A tag caught mid-tween is not at its saved
                // spot, so it is sent back too.
                if (tag.transform.localPosition.Equals(DataManagerShortcuts.GetSavedLocalPositon(tag)) == false)
                {
                    tag.transform.DOLocalMove(DataManagerShortcuts.GetSavedLocalPositon(tag), 0.2f);
                }
            }
        }

        CheckLock();
    }

    private void OnCakeTypeTagClick(NGUIEventDelegate sender)
    {
        string name = sender.name;
        // The tag number is the last character of the object name, so "tag4" gives 4. Tag names
        // must end in a single digit.
        int tagNo = int.Parse(name.Substring(name.Length - 1, 1));

        // 已經點同一個tag就不要再show畫面
        if (mCurrentTagNo == tagNo)
            return;

        ChangeCakeTypeByTagNo(tagNo);
        ChangeCakeTypeTagBtn(tagNo, true);

        Common.PlaySoundEffect("Common:01");

        if (mRecipeState == RecipeState.Recipe)
        {
            // The page animation restarts from time 0 on layer 0, so every tag switch replays it.
            mRecipeAnimator.Play("RecipeLayerPage1", 0, 0);
            LoadRecipeInfo(tagNo);
        }
        else
        {
            LoadMyRecipeInfo(tagNo);
            mRecipeAnimator.Play("RecipeLayerPage2", 0, 0);
        }
    }

    private void InitLabels()
    {
        // Sets up the labels under bgPanel/RecipeLayer through CandyUtils.AutoSetLabel.
        GameObject curLayer = GameObject.Find("bgPanel/RecipeLayer");
        CandyUtils.AutoSetLabel(curLayer);
    }

    /// <summary>
    /// Fills the five boards of saved-recipe page tagNo. A saved slot shows the sprite "CakePic_" +
    /// cake name + slot (slot 2 of cake X gives CakePic_X2), a delete button and an enabled board.
    /// An empty slot shows "none" and a disabled board. The new badge follows CakeBase for every
    /// slot.
    /// </summary>
    private void LoadMyRecipeInfo(int tagNo)
    {
        GameObject pageLayer = WJUtils.FindGameObjectByName(mMyRecipeLayer, "page" + tagNo);
        string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)tagNo);

        // 取得目前選到哪個配方
        int currentChooseMyRecipe = PlayerPrefs.GetInt("ChooseMadeCake" + cakeName, -1);

        for (int boardNo = 1; boardNo <= 5; boardNo++)
        {
            GameObject board = WJUtils.FindGameObjectByName(pageLayer, "board" + boardNo);
            UI2DSprite image = WJUtils.FindGameObjectByName(board, "image").GetComponent<UI2DSprite>();
            GameObject deleteBtn = WJUtils.FindGameObjectByName(board, "delete");
            GameObject noneObj = WJUtils.FindGameObjectByName(board, "none");
            bool haveRecipe = CakeBase.HaveMyRecipe(cakeName, boardNo);

            bool isNew = CakeBase.IsNewUnlockMyRecipe(cakeName, boardNo);
            GameObject newObj = WJUtils.FindGameObjectByName(board, "new");

            GameObject showingObj = WJUtils.FindGameObjectByName(board, "showing");
            // The showing mark is cleared first, so only the stored choice ends up marked.
            showingObj.SetActive(false);

            if (haveRecipe)
            {
                image.sprite2D = CandyUtils.GetSprite("CakePic_" + cakeName + boardNo);
                deleteBtn.SetActive(true);
                noneObj.SetActive(false);
                board.GetComponent<UIButton>().isEnabled = true;
                if (currentChooseMyRecipe == boardNo)
                    showingObj.SetActive(true);
            }
            else
            {
                image.gameObject.SetActive(false);
                deleteBtn.SetActive(false);
                noneObj.SetActive(true);
                board.GetComponent<UIButton>().isEnabled = false;
            }
            if (isNew)
            {
                newObj.SetActive(true);
                CandyUtils.SetSpriteNameByLang(newObj);
            }
            else
            {
                newObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The slot is the last digit of the parent board's name. Nothing is deleted until OK is
    /// pressed in the confirmation popup. The OK handler captures sender, slotNo and cakeName as
    /// they were at click time, so it deletes the slot that was clicked.
    /// </summary>
    private void OnDeleteClick(NGUIEventDelegate sender)
    {
        int slotNo = int.Parse(sender.transform.parent.name.Substring(sender.transform.parent.name.Length - 1, 1));
        string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)mCurrentTagNo);

        // The confirmation popup is created under UI Root/Screen_Center.
        GameObject obj = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/NoticeBoard_deletecake", GameObject.Find("UI Root/Screen_Center"), true);
        obj.GetComponent<PopupBoxBase>().Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);

        GameObject okBtn = WJUtils.FindGameObjectByNameInAllChildren(obj, "OK");
        okBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += s =>
        {
            obj.GetComponent<PopupBoxBase>().Hide(null, true);
            // 刪作品
            CakeBase.DeleteMyRecipe(cakeName, slotNo);
            // The board is updated in place instead of through LoadMyRecipeInfo: the delete button
            // and image are hidden, "none" is shown, the new and showing badges are cleared, and
            // the board is disabled.
            sender.gameObject.SetActive(false);
            GameObject image = WJUtils.FindGameObjectByName(sender.transform.parent.gameObject, "image");
            image.SetActive(false);
            GameObject noneObj = WJUtils.FindGameObjectByName(sender.transform.parent.gameObject, "none");
            noneObj.SetActive(true);
            GameObject newObj = WJUtils.FindGameObjectByName(sender.transform.parent.gameObject, "new");
            newObj.SetActive(false);
            GameObject showingObj = WJUtils.FindGameObjectByName(sender.transform.parent.gameObject, "showing");
            showingObj.SetActive(false);
            sender.transform.parent.gameObject.GetComponent<UIButton>().isEnabled = false;

            // 目前使用的選擇為空
            if (PlayerPrefs.GetInt("ChooseMadeCake" + cakeName, 0) == slotNo)
                PlayerPrefs.SetInt("ChooseMadeCake" + cakeName, 0);

            // Redraws the badges from CakeBase now that the slot is deleted.
            RefreshNew();

        };

        GameObject closeBtn = WJUtils.FindGameObjectByNameInAllChildren(obj, "Close");
        closeBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += s =>
        {
            obj.GetComponent<PopupBoxBase>().Hide(null, true);
        };
    }

    /// <summary>
    /// Fills the five default-recipe boards of page tagNo. A locked recipe's image is tinted black
    /// and its name replaced by "???". An unlocked one is tinted white. The new badge follows
    /// IsNewUnlockDefaultRecipe for each slot.
    /// </summary>
    private void LoadRecipeInfo(int tagNo)
    {
        GameObject pageLayer = WJUtils.FindGameObjectByName(mRecipeLayer, "page" + tagNo);

        for (int boardNo = 1; boardNo <= 5; boardNo++)
        {
            GameObject board = WJUtils.FindGameObjectByName(pageLayer, "board" + boardNo);
            UISprite image = WJUtils.FindGameObjectByName(board, "image").GetComponent<UISprite>();
            GameObject newObj = WJUtils.FindGameObjectByName(board, "new");
            string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)tagNo);
            // Takes the first UILabel found under the board as its name label.
            UILabel nameLabel = board.GetComponentInChildren<UILabel>();

            if (CakeBase.IsUnlockDefaultRecipe(cakeName, boardNo))
            {
                image.color = Color.white;
            }
            else
            {
                image.color = Color.black;
                nameLabel.text = "???";
            }

            if (CakeBase.IsNewUnlockDefaultRecipe(cakeName, boardNo))
            {
                CandyUtils.SetSpriteNameByLang(newObj);
                newObj.SetActive(true);
            }
            else
            {
                newObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clicking the recipe that is currently chosen offers to withdraw it (the choice becomes 0).
    /// Clicking any other saved recipe offers to show it (the choice becomes that slot). The choice
    /// is stored per cake type under "ChooseMadeCake" + cake name, and here it is read with a
    /// default of 0. The board number is the last digit of its name.
    /// </summary>
    private void OnMyRecipeBoardClick(NGUIEventDelegate sender)
    {
        int no = int.Parse(sender.name.Substring(sender.name.Length - 1, 1));
        string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)mCurrentTagNo);
        int currentChooseNo = PlayerPrefs.GetInt("ChooseMadeCake" + cakeName, 0);

        // 點的剛好是目前選擇的,退出作品  
        if (currentChooseNo == no)
        {
            GameObject obj = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/NoticeBoard_cancelcake", GameObject.Find("UI Root"), true);
            obj.GetComponent<PopupBoxBase>().Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);

            GameObject okBtn = WJUtils.FindGameObjectByNameInAllChildren(obj, "OK");
            okBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += s =>
            {
                // 目前選擇設為無
                PlayerPrefs.SetInt("ChooseMadeCake" + cakeName, 0);
                // The board's parent is its page, so only this page's five showing marks are
                // cleared. Other cake types keep their own stored choice.
                GameObject pageLayer = sender.transform.parent.gameObject;
                for (int boardNo = 1; boardNo <= 5; boardNo++)
                {
                    GameObject board = WJUtils.FindGameObjectByName(pageLayer, "board" + boardNo);
                    GameObject showingObj = WJUtils.FindGameObjectByName(board, "showing");
                    showingObj.SetActive(false);
                }
                obj.GetComponent<PopupBoxBase>().Hide(null, true);
            };

            GameObject closeBtn = WJUtils.FindGameObjectByNameInAllChildren(obj, "Close");
            closeBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += s =>
            {
                obj.GetComponent<PopupBoxBase>().Hide(null, true);
            };
        }
        // 不是目前選擇的
        else
        {
            GameObject obj = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/NoticeBoard_showcake", GameObject.Find("UI Root"), true);
            obj.GetComponent<PopupBoxBase>().Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);

            GameObject okBtn = WJUtils.FindGameObjectByNameInAllChildren(obj, "OK");
            okBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += s =>
            {
                // Saves the slot as this cake type's choice.
                PlayerPrefs.SetInt("ChooseMadeCake" + cakeName, no);
                // Reports the show event with the lowercased cake name, at most once per cake type
                // while this page lives.
                if (mClickToShowCakeTypeList.Contains(mCurrentTagNo) == false)
                {
                    mClickToShowCakeTypeList.Add(mCurrentTagNo);
                    WJUtils.UmengEvent("cake_show", cakeName.ToLower());
                }

                GameObject pageLayer = sender.transform.parent.gameObject;
                for (int boardNo = 1; boardNo <= 5; boardNo++)
                {
                    GameObject board = WJUtils.FindGameObjectByName(pageLayer, "board" + boardNo);
                    GameObject showingObj = WJUtils.FindGameObjectByName(board, "showing");
                    // Only the clicked board keeps its showing mark.
                    if (board == sender.gameObject)
                        showingObj.SetActive(true);
                    else
                        showingObj.SetActive(false);
                }

                // Showing a recipe also marks it seen: its badge is hidden here and RefreshNew
                // updates the tag and layer badges.
                CakeBase.SetMyRecipeOld(cakeName, no);
                sender.gameObject.transform.Find("new").gameObject.SetActive(false); // new標籤消失
                RefreshNew();

                obj.GetComponent<PopupBoxBase>().Hide(null, true);
            };

            GameObject closeBtn = WJUtils.FindGameObjectByNameInAllChildren(obj, "Close");
            closeBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += s =>
            {
                obj.GetComponent<PopupBoxBase>().Hide(null, true);
            };
        }
    }

    private void OnRecipeBoardClick(NGUIEventDelegate sender)
    {
        // The slot is the last digit of the board name. For example, board3 with lowercased cake
        // name x loads Ingredient_x3.
        int no = int.Parse(sender.name.Substring(sender.name.Length - 1, 1));

        string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)mCurrentTagNo).ToLower();
        string prefabname = string.Format("UI/Game/P101_MainUI/Prefabs/Ingredient/Ingredient_{0}{1}", cakeName, no);
        GameObject obj = Common.InstantiateDump(prefabname, GameObject.Find("UI Root/Screen_Center"), true);

        IngredientPopup popup = obj.AddComponent<IngredientPopup>();

        // The CakeBase calls use the cake name as returned. Only the prefab path uses the
        // lowercased form.
        bool isUnlock = CakeBase.IsUnlockDefaultRecipe(CakeBase.GetCakeName((CakeBase.CakeType)mCurrentTagNo), no);

        // The popup opens for locked recipes as well, but only an unlocked recipe is marked seen
        // and loses its badge.
        if (isUnlock)
        {
            CakeBase.SetDefaultRecipeOld(CakeBase.GetCakeName((CakeBase.CakeType)mCurrentTagNo), no);
            sender.gameObject.transform.Find("new").gameObject.SetActive(false); // new標籤消失
            RefreshNew();
        }

        // InitRecipe receives the unlock flag, then the popup is shown.
        popup.InitRecipe(isUnlock);
        popup.ShowDialog();
    }

    /// <summary>
    /// Recomputes every new badge from CakeBase. The two layer buttons use flags across all recipes
    /// of their kind. The six tags on the active layer use per-cake-type flags of that layer's
    /// kind. It therefore has to run after any action that changes a new flag and after every layer
    /// switch.
    /// </summary>
    private void RefreshNew()
    {
        // 我的配方 new 標籤
        GameObject myRecipeTagLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "button_myrecipe"); // 我的配方被當成tag
        GameObject myRecipeTagLayerNewObj = WJUtils.FindGameObjectByName(myRecipeTagLayer, "new");
        CandyUtils.SetSpriteNameByLang(myRecipeTagLayerNewObj);
        if (CakeBase.HaveNewUnlockMyRecipe())
            myRecipeTagLayerNewObj.SetActive(true);
        else
            myRecipeTagLayerNewObj.SetActive(false);

        // 配方 new 標籤
        GameObject tagLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "button_recipe"); // 配方被當成tag
        GameObject tagLayerNewObj = WJUtils.FindGameObjectByName(tagLayer, "new");
        CandyUtils.SetSpriteNameByLang(tagLayerNewObj);
        if (CakeBase.HaveNewUnlockDefaultRecipe())
            tagLayerNewObj.SetActive(true);
        else
            tagLayerNewObj.SetActive(false);

        GameObject currentLayer;
        if (mRecipeState == RecipeState.Recipe)
            currentLayer = mRecipeLayer;
        else
            currentLayer = mMyRecipeLayer;

        // 蛋糕種類 new 標籤
        for (int tagNo = 1; tagNo <= 6; tagNo++)
        {
            // sCakeNameList is indexed by tag number directly, so entries 1 to 6 are read and
            // entry 0 is not used here.
            string cakeName = CakeBase.sCakeNameList[tagNo];
            bool isNew = false;
            if (mRecipeState == RecipeState.Recipe)
                isNew = CakeBase.IsNewUnlockDefaultRecipeByCakeName(cakeName);
            else
                isNew = CakeBase.IsNewUnlockMyRecipeByCakeName(cakeName);

            GameObject tag = WJUtils.FindGameObjectByNameInAllChildren(currentLayer, "tag" + tagNo);
            GameObject newObj = WJUtils.FindGameObjectByName(tag, "new");
            if (isNew)
            {
                CandyUtils.SetSpriteNameByLang(newObj);
                newObj.SetActive(true);
            }
            else
            {
                newObj.SetActive(false);
            }
        }
    }

    #endregion
}
