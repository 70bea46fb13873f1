/*
 * Shows an info dialog with a localized title and buttons that close it, open a web page, email
 * feedback, prompt for a rating or redeem a gift code. ShowDialog builds the dialog from a prefab
 * and shows it, SuperAwake picks the title sprite, and OnButtonClick routes each click by the
 * pressed button's name.
 */
using UnityEngine;
using System;
using GameBC;
using TORVILOR;
public class InfoDialog : PopupBoxBase
{
    public static void ShowDialog()
    {
        GameObject board = Common.InstantiateDump("UI/Base/Perfabs/InfoDialog", UnityEngine.GameObject.Find("UI Root"), true);
        InfoDialog dialog = board.GetComponent<InfoDialog>();
        dialog.Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();
        string language = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower();
        UISprite title = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "title").GetComponent<UISprite>();
        if (language == "chinese")
        {
            title.spriteName = "info_cn";
        }
        else
        {
            title.spriteName = "info";
        }
    }

    public void OnButtonClick()
    {
        // Routing uses the GameObject name of the clicked button, so renaming a button in the
        // prefab silently drops its action.
        string goName = UIButton.current.name;
        if (goName == "ButtonClose")
        {
            Hide(null, true);
        }
        else if (goName == "ButtonFacebook")
        {
            WJUtils.OpenURL("http://www.facebook.com/ExampleGamePage");
        }
        else if (goName == "ButtonConvert")
        {
            // The success handler is set before the gift code screen opens and clears itself, so a
            // later success does not repeat the grant.
            WJUtils.OnHuaWeiGiftCodeSuccessed = () =>
            {
                // A valid code gives the same result as buying the GetAll item: its purchase flag
                // is set, ads are removed, store listeners are notified and the convert button is
                // disabled.
                WJUtils.SetInAppPurchased(StoreTemplate.Tem("GetAll").IapId, true);
                WJUtils.SetAdsRemoved(true);
                WJUtils.RemoveAds();
                Store.NotifyPurchasedCallback();
                WJUtils.FindComponent<UIButton>(this.gameObject, "ButtonConvert").isEnabled = false;
                WJUtils.OnHuaWeiGiftCodeSuccessed = null;
            };
            WJUtils.OpenHuaWeiGiftCode();
        }
        else if (goName == "ButtonEmail")
        {
            WJUtils.SendEMail("contact@example.com|Feedback about Candy's Cake Shop!(Android) V" + WJUtils.GetThisAppVerName());
        }
        else if (goName == "ButtonRate")
        {
            WJUtils.PromptForRating(string.Empty, "If you like this game please rate it to keep free updates coming. Thanks!", "https://play.google.com/store/apps/details?id=com.example.shop", false);
        }
    }

}
