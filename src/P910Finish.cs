/*
 * Shows the last screenshot on a finish board and lets the player share it, save it to the system
 * album, or store the current cake in a recipe slot. Awake fills the labels, wires all three
 * buttons to one click handler, and then resizes the screenshot and board so the image keeps the
 * screenshot's aspect ratio. The recipe button saves at once when CakeBase reports an empty slot;
 * otherwise it opens a dialog whose OK button saves over the slot that CakeBase picks for
 * deletion. The GameBase and CakeBase references found at the end of Awake are used by the click
 * handlers and step callbacks, and OnDestroy releases the screenshot.
 */
using UnityEngine;
using System;

public class P910Finish : SubStepBase
{
    private GameBase mGameBase;
    private CakeBase mCakeBase;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P910;
    }

    void Awake()
    {
        InitBoard();
        InitButton();

        GameObject obj_screenshot = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "screenshot");
        obj_screenshot.GetComponent<UITexture>().mainTexture = WJUtils.GetLastScreenshotTexture2D();

        UITexture tex = obj_screenshot.GetComponent<UITexture>();
        // Bakes the widget's local scale into its pixel size. For example, a 400x300 widget at
        // scale 1.5 becomes 600x450 with scale one, so its on-screen size stays the same.
        int w = (int)(tex.width * obj_screenshot.transform.localScale.x);
        int h = (int)(tex.height * obj_screenshot.transform.localScale.y);

        GameObject board = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "board");

        Vector3 scale = board.transform.localScale;
        tex.width = w;
        tex.height = h;
        tex.transform.localScale = Vector3.one;

        Vector2 new_scale = scale;
        float ratio1 = (float)WJUtils.GetLastScreenshotTexture2D().width / WJUtils.GetLastScreenshotTexture2D().height;
        float ratio2 = (float)w / h;
        // Screenshot aspect divided by widget aspect. For example, a 1920x1080 screenshot (1.78)
        // in a 600x450 widget (1.33) gives 1.33, so the board is stretched 1.33 times horizontally
        // to show the image undistorted.
        float ratio = ratio1 / ratio2;
        new_scale.x = ratio;
        new_scale.y = 1;

        board.transform.localScale = new_scale;

        Vector3 new_btn_scale = Vector3.one;
        // Only children whose names start with "btn" get the inverse x scale (0.75 for a ratio of
        // 1.33), which cancels the board's stretch so the buttons keep their proportions.
        foreach(Transform child in board.transform)
        {
            if (child.gameObject.name.StartsWith("btn"))
            {
                new_btn_scale.x = 1/new_scale.x;
                new_btn_scale.y = 1;
                child.localScale = new_btn_scale;
            }
        }

        // These lookups run after the buttons are wired, which is fine because the handlers read
        // the fields only when clicked.
        mGameBase = GameObject.Find("PBase").GetComponent<GameBase>();
        mCakeBase = GameObject.FindObjectOfType<CakeBase>();
    }

    private void InitBoard()
    {
        UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            // A label whose name starts with "@" is its own string key. The recipe name label
            // instead gets its key built from the last unlocked recipe.
            if (label.name.StartsWith("@"))
            {
                label.text = StringsTemplate.Tem(label.name).text;
            }
            else if (label.name == "recipeName")
            {
                label.text = StringsTemplate.Tem("@recipe:" + CakeBase.GetLastUnlockRecipe()).text;
            }
        }

    }

    private void InitButton()
    {
        GameObject obj_btnShare = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "btnShare");
        obj_btnShare.GetComponent<NGUIEventDelegate>().OnSingleClick += new NGUIEventDelegate.EventParams(OnButtonClick);

        GameObject obj_btnPhoto = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "btnPhoto");
        obj_btnPhoto.GetComponent<NGUIEventDelegate>().OnSingleClick += new NGUIEventDelegate.EventParams(OnButtonClick);

        GameObject obj_btnRecipe = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "btnRecipe");
        if (obj_btnRecipe)
        {
            obj_btnRecipe.GetComponent<NGUIEventDelegate>().OnSingleClick += new NGUIEventDelegate.EventParams(OnButtonClick);
        }
    }

    /// <summary>
    /// All buttons share this handler, and it dispatches on the sender's GameObject name.
    /// </summary>
    void OnButtonClick(NGUIEventDelegate sender)
    {
        string buttonname = sender.name;
        PageNumber pagenumber = GameManager.Instance.GetCurrentMiniGameInfo().gameNumber;
        if (buttonname == "btnShare")
        {
            Common.PlaySoundEffect("Common:button");
            WJUtils.UmengEvent("photoshare", GameManager.Instance.GetSceneName(pagenumber));
            WJUtils.SharePhoto(WJUtils.SaveLastScreenshot(false), string.Empty, "YOUR_FACEBOOK_APP_ID");
        }
        else if (buttonname == "btnPhoto")
        {
            Common.PlaySoundEffect("Common:button");
            WJUtils.UmengEvent("photosave", GameManager.Instance.GetSceneName(pagenumber));
            WJUtils.SaveLastScreenshotToSystemAlbum("CandyCakeShop");
        }
        else if (buttonname == "btnRecipe")
        {
            // A value of -1 means no slot is empty.
            int slotNo = mCakeBase.GetEmptyMyRecipeSlot();
            if (slotNo == -1)
            {
                ShowFullDialog();
            }
            else
            {
                SaveToRecipe();
            }
        }
    }

    private void SaveToRecipe()
    {
        // Removing the collider and tinting the sprite and label to the disabled colour stops
        // further clicks on this button.
        GameObject obj_btnSave = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "btnRecipe");
        Destroy(obj_btnSave.GetComponent<BoxCollider2D>());
        UISprite btnBgSprite = obj_btnSave.GetComponent<UISprite>();
        btnBgSprite.color = obj_btnSave.GetComponent<UIButton>().disabledColor;
        UILabel mapDescLabel = WJUtils.FindComponent<UILabel>(obj_btnSave, "@snapshot:recipe");
        mapDescLabel.color = btnBgSprite.color;

        // Checked again because the full-slot dialog also calls this method. When no slot is
        // empty, CakeBase chooses the slot to overwrite.
        int slotNo = mCakeBase.GetEmptyMyRecipeSlot();
        if (slotNo == -1)
        {
            slotNo = mCakeBase.GetNextRecipeSlotDeleteNo();
        }

        string cake_name = mCakeBase.GetCakeName();

        // The dish shadow is hidden before the capture and is not turned back on here.
        GameObject dishshadow_obj = WJUtils.FindGameObjectByName(mCakeBase.gameObject, "dishshadow");
        if (dishshadow_obj != null)
        {
            dishshadow_obj.SetActive(false);
        }

        // Names combine the cake name and slot number, so cake "Choco" in slot 2 gives
        // "CakePic_Choco2".
        mGameBase.CaptureCakePic("CakePic_" + cake_name + slotNo);

        mCakeBase.SaveToMyRecipe(slotNo);

        GameObject resultImage = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "screenshot");
        Texture resultImgTex = resultImage.GetComponent<UITexture>().mainTexture;
        // Any texture already stored under the target name is removed before "noMask" is renamed
        // to it.
        CandyUtils.RemoveTextureToPersistent("RecipeNoMask_" + cake_name + slotNo);
        CandyUtils.RenameTexturePersistent("noMask", "RecipeNoMask_" + cake_name + slotNo);

        // The confirmation popup's OK button only hides it.
        GameObject popupBoard = Common.InstantiateDump("UI/Game/CakegameStep/P909_Deco/Prefabs/NoticeBoardSaveRecipe",
                                           GameObject.Find("UI Root"), true);
        PopupBoxBase popupBase = popupBoard.GetComponent<PopupBoxBase>();
        popupBase.Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);
        GameObject okbtn = WJUtils.FindGameObjectByNameInAllChildren(popupBoard, "OK");
        okbtn.AddComponent<NGUIEventDelegate>().OnSingleClick += delegate(NGUIEventDelegate sender)
        {
            popupBoard.GetComponent<PopupBoxBase>().Hide(null, true);
            return;
        };
        WJUtils.UmengEvent("cake_torecipe", cake_name.ToLower());
    }

    private void AniInFinish()
    {
        mGameBase.ShowNextBtn();
    }

    /// <summary>
    /// Finishing the step moves straight to the next step through the callback.
    /// </summary>
    public override void StepFinishStart()
    {
        base.StepFinishStart();
        StepFinishCallBack();
    }

    /// <summary>
    /// Releases the screenshot that Awake assigned to the board's texture.
    /// </summary>
    void OnDestroy()
    {
        WJUtils.ReleaseLastScreenshot();
    }

    protected override void StepFinishCallBack()
    {
        mGameBase.ShowNextStep();
    }

    private void ShowFullDialog()
    {
        // When WJUtils.CanClick(0.5f) returns false, no dialog is opened.
        if (!WJUtils.CanClick(0.5f))
        {
            return;
        }
        GameObject popupBoard = Common.InstantiateDump("UI/Game/Finish/Prefabs/NoticeBoard_Fullcake",
                                           GameObject.Find("UI Root"), true);
        PopupBoxBase popupBase = popupBoard.GetComponent<PopupBoxBase>();
        popupBase.Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);
        GameObject okbtn = WJUtils.FindGameObjectByNameInAllChildren(popupBoard, "OK");
        // OK saves first and then hides the popup, while Close only hides it.
        okbtn.AddComponent<NGUIEventDelegate>().OnSingleClick += delegate(NGUIEventDelegate sender)
        {
            SaveToRecipe();
            popupBoard.GetComponent<PopupBoxBase>().Hide(null, true);
            return;
        };
        GameObject closebtn = WJUtils.FindGameObjectByNameInAllChildren(popupBoard, "Close");
        closebtn.AddComponent<NGUIEventDelegate>().OnSingleClick += delegate(NGUIEventDelegate sender)
        {
            popupBoard.GetComponent<PopupBoxBase>().Hide(null, true);
            return;
        };
    }
}
