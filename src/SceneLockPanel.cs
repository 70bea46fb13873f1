/*
 * Covers a locked scene with a panel that opens the store and, where video get-free is enabled,
 * offers the get-free popup, then removes itself once the lock key is unlocked. Start hides the
 * get-free button and disables the lock tap, and delayed calls at 1 s and 1.5 s bring them back.
 * OnRefreshUI checks GetFreePanel.IsUnlock every second.
 */
using UnityEngine;
using TORVILOR;

public class SceneLockPanel : PopupBoxBase {

    protected UIButton mLockBtn;
    protected UIButton mGetFreeBtn;
    public string LockKey;

    public static void Popup(string lockKey)
    {
        SceneLockPanel comp = WJUtils.InstantiatePrefab("UI/GetFree/Prefabs/SceneLockPanel", GameObject.Find("UI Root")).AddComponent<SceneLockPanel>();
        comp.LockKey = lockKey;
        comp.Show(0.3f, null, PopupBoxBase.PopupMode.ScaleOutback);
    }

	void Start () {
        mLockBtn = WJUtils.FindComponent<UIButton>(gameObject, "lock");
        mLockBtn.onClick.Add(new EventDelegate(this, "OnClickLock"));
        // The lock tap stays off until OnShowMiniStore runs at 1 s, which also opens the main
        // store by itself.
        mLockBtn.GetComponent<BoxCollider2D>().enabled = false;

        mGetFreeBtn = WJUtils.FindComponent<UIButton>(gameObject, "getfree");
        mGetFreeBtn.onClick.Add(new EventDelegate(this, "OnClickGetFree"));
        // OnShowGetFree shows this button at 1.5 s, but only if video get-free is enabled.
        mGetFreeBtn.gameObject.SetActive(false);

        string language = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower();
        UISprite getFreeSprite = WJUtils.FindComponent<UISprite>(gameObject, "getfree");
        if (language == "chinese")
        {
            mGetFreeBtn.normalSprite = "entrance_cn";
            getFreeSprite.spriteName = "entrance_cn";
        }
        else
        {
            mGetFreeBtn.normalSprite = "entrance";
            getFreeSprite.spriteName = "entrance";
        }

        OnRefreshUI();
        InvokeRepeating("OnRefreshUI", 1f, 1f);

        Invoke("OnShowMiniStore", 1);
        Invoke("OnShowGetFree", 1.5f);
    }

    void OnShowMiniStore()
    {
        mLockBtn.GetComponent<BoxCollider2D>().enabled = true;
        mGetFreeBtn.GetComponent<BoxCollider2D>().enabled = true;
        Store.ShowMainStore(string.Empty);
    }


    void OnShowGetFree()
    {
        if (Common.IsEnableVideoGetFree())
        {
            mGetFreeBtn.gameObject.SetActive(true);
        }		
    }

    void OnClickClose()
    {
        Hide(null, true);
    }

    void OnClickLock()
    {
        Store.ShowMainStore(string.Empty);
    }

    void OnClickGetFree()
    {
        GetFreePanel.Popup(LockKey);
    }

    void OnRefreshUI()
    {
        if (GetFreePanel.IsUnlock(LockKey))
        {
            CancelInvoke("OnRefreshUI");
            // Polling stops first, then the panel hides and is destroyed from the hide callback.
            Hide(delegate() 
            {
                Destroy(this.gameObject);
            }, false);
        }
    }
}
