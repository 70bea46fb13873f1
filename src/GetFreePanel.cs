/*
 * Shows a popup where players watch reward videos to fill a progress bar and, once enough are
 * counted, claim a store item for free; it also holds static helpers for the stored counters and
 * unlock flags. Popup builds the panel and sets Template from a store key, then Start wires the
 * buttons and starts a once-per-second OnRefreshUI. When WJUtils reports that a video has closed,
 * OnNotityGetFree counts the view and refreshes the panel. Counters and flags live in PlayerPrefs,
 * so GETFREE_VIDEO_TIMES is one pool shared by every template, and GetUnlock spends from that
 * pool.
 */
using UnityEngine;
using TORVILOR;
using DG.Tweening;

public class GetFreePanel : PopupBoxBase {
	protected UIButton        mCloseBtn;
    protected UISprite mConnectSpr;
    protected UIButton mGetBtn;
    protected UIButton mWatch;
	protected UILabel     mScheduleLab;
	protected UISprite    mScheduleSpr;
    /// <summary>
    /// Popup sets this before Start runs, and both Start and OnRefreshUI read its key and
    /// GetFreeNeedCount.
    /// </summary>
    public StoreTemplate Template;
    /// <summary>
    /// Raised after a claim in OnClickGet, once the panel has started hiding.
    /// </summary>
    public static event ED_Void OnGetFreeCallback;
    /// <summary>
    /// Only video closes tagged with this key are counted, and OnClickWatch passes the same key
    /// when it plays the video.
    /// </summary>
    private const string _get_free_key = "_getfreepanel_";

	public static void Popup(string lockKey){

		GetFreePanel getFreekBoardComp = Common.InstantiateDump ("UI/GetFree/Prefabs/GetFreePanel",GameObject.Find ("UI Root"), true).AddComponent<GetFreePanel>();
        getFreekBoardComp.Template = StoreTemplate.Tem (lockKey);
        getFreekBoardComp.Show(null, PopupBoxBase.PopupMode.ScaleOutback);
	}

	void Start () {
        mCloseBtn = WJUtils.FindComponent<UIButton>(gameObject, "Close");
		mCloseBtn.onClick.Add (new EventDelegate (this, "OnClickClose"));

        mConnectSpr = WJUtils.FindComponent<UISprite>(gameObject, "BtnConnect");

        mGetBtn = WJUtils.FindComponent<UIButton>(gameObject, "BtnGet");
        mGetBtn.onClick.Add(new EventDelegate(this, "OnClickGet"));

        mWatch = WJUtils.FindComponent<UIButton>(gameObject,"BtnWatch");
        mWatch.onClick.Add(new EventDelegate(this, "OnClickWatch"));

        UISprite title = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "title").GetComponent<UISprite>();
        string language = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower();
        if (language == "chinese")
        {
            title.spriteName = "getfree_cn";
        }
        else
        {
            title.spriteName = "getfree";
        }

        WJUtils.FindComponent<UILabel>(gameObject, "ContentLbl").text = StringsTemplate.Tem("getfree:" + Template.key).text;

        mScheduleLab = WJUtils.FindComponent<UILabel>(gameObject, "Times");
		mScheduleSpr = WJUtils.FindComponent<UISprite>(gameObject, "schedule");

        OnRefreshUI();
        // Refreshing every second lets the watch button appear once a video becomes ready;
        // OnClickWatch cancels this and OnNotityGetFree restarts it.
        InvokeRepeating("OnRefreshUI", 1f, 1f);
        WJUtils.OnGetFreeRewardVideoClose += OnNotityGetFree;
    }

    private void OnDestroy()
    {
        if (mIsShowed)
        {
            --PopupBoxBase.PopupCount;
        }

        // Without this, the static event would keep calling into the destroyed panel.
        WJUtils.OnGetFreeRewardVideoClose -= OnNotityGetFree;
    }

    private void OnNotityGetFree(string getFreeLockKey,int rewarded)
    {
        // A view counts only for this panel's key, and only when WJUtils.IsGetFreeUnlocked
        // confirms it.
        if (_get_free_key == getFreeLockKey && WJUtils.IsGetFreeUnlocked(getFreeLockKey))
        {
            AddVideoTimes();
        }

        OnRefreshUI();
        CancelInvoke("OnRefreshUI");
        InvokeRepeating("OnRefreshUI", 1f, 1f);
    }

	private void OnRefreshUI()
    {
        var currentCount = GetVideoTimes();
        var maxCount = Template.GetFreeNeedCount;
        // The fill fraction is computed before clamping: 2 of 3 gives 0.667, while 5 of 3 gives
        // 1.667.
        float frac = (float)currentCount / maxCount;
        // Killing tweens that use this sprite as their id stops the previous 0.3 s fill tween
        // before the new one starts.
        DOTween.Kill (mScheduleSpr ,false);
	    DOTween.To(()=> { return mScheduleSpr.fillAmount; }, (f)=> { mScheduleSpr.fillAmount = f; }, frac, 0.3f).SetId (mScheduleSpr).SetEase (Ease.Linear);

        // Only the label is clamped, so 5 watched with 3 needed shows 3/3.
        currentCount = Mathf.Min(currentCount, maxCount);

        mScheduleLab.text = currentCount.ToString() + "/" + maxCount.ToString();

        // Exactly one of get, watch and connect is shown: get when enough videos are counted,
        // watch when a video is ready, and otherwise the connect sprite.
        if (currentCount >= maxCount)
        {
            SetActive(mConnectSpr.gameObject, false);
            SetActive(mWatch.gameObject, false);
            SetActive(mGetBtn.gameObject, true);
        }
        else if (WJUtils.IsGetFreeRewardVideoReady (false)) 
        {
            SetActive(mConnectSpr.gameObject, false);
            SetActive(mGetBtn.gameObject, false);
            SetActive(mWatch.gameObject, true);
        }
        else
        {
            SetActive(mWatch.gameObject,false);
            SetActive(mGetBtn.gameObject,false);
            SetActive(mConnectSpr.gameObject,true);
        }
    }

    void SetActive(GameObject go,bool enable)
    {
        // The object is toggled only when its state changes, so the per-second refresh does not
        // re-trigger activation.
        if (go.activeSelf != enable)
        {
            go.SetActive(enable);
        }
    }

    void OnClickClose(){
		Hide (null, true);
	}

    void OnClickWatch()
    {
        CancelInvoke("OnRefreshUI");
        WJUtils.PlayGetFreeRewardVideo(_get_free_key, true);
    }

    void OnClickGet()
    {
        // The videos are spent and the flag is saved before closing, so OnGetFreeCallback
        // listeners already see the item as unlocked.
        GetUnlock();
        CancelInvoke("OnRefreshUI");
        OnClickClose();

        if (OnGetFreeCallback != null)
        {
            OnGetFreeCallback();
        }
    }

    public static int GetVideoTimes()
    {
        return PlayerPrefs.GetInt("GETFREE_VIDEO_TIMES", 0);
    }

    public static void AddVideoTimes()
    {
        PlayerPrefs.SetInt("GETFREE_VIDEO_TIMES", GetVideoTimes() + 1);
        PlayerPrefs.Save();
    }

    public static int GetVideoTimes(string key)
    {
        return PlayerPrefs.GetInt("GETFREE_VIDEO_TIMES_" + key, 0);
    }

    public static void AddVideoTimes(string key)
    {
        PlayerPrefs.SetInt("GETFREE_VIDEO_TIMES_" + key, GetVideoTimes(key) + 1);
        PlayerPrefs.Save();
    }

    public static void GetUnlock(string iapKey)
    {
        var stemp = StoreTemplate.Tem(iapKey);
        
        // The needed count is spent from the shared pool and floored at zero, so 5 with 3 needed
        // leaves 2. Here the flag key is built from GetFreeKey.
        PlayerPrefs.SetInt("GETFREE_VIDEO_TIMES", Mathf.Max(0, GetVideoTimes() - stemp.GetFreeNeedCount));
        PlayerPrefs.SetInt("VIDEO_" + stemp.GetFreeKey + "_GetFree", 1);
        PlayerPrefs.Save();
    }

    void GetUnlock()
    {
        PlayerPrefs.SetInt("GETFREE_VIDEO_TIMES", Mathf.Max(0, GetVideoTimes() - Template.GetFreeNeedCount));
        PlayerPrefs.SetInt("VIDEO_" + Template.key + "_GetFree", 1);
        PlayerPrefs.Save();
    }

    public static bool IsUnlock(string getFreeKey)
    {
        // When video get-free is disabled, every key reads as locked whatever the stored flag
        // says.
        if (!Common.IsEnableVideoGetFree())
        {
            return false;
        }
        return PlayerPrefs.GetInt("VIDEO_" + getFreeKey + "_GetFree",0) == 1;
    }
}
