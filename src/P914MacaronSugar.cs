/*
 * Runs the macaron sugar step, where twelve shelf items can be tapped or dragged onto three
 * macarons that each hold one sugar. The chosen sugar numbers live in the current mini-game info's
 * p914_macaronSugarList, where 0 marks an empty slot. Both this class and P914DragDropItem write
 * to that list, choosing the slot through GetNextSugarNo and mCurrentSugarNo. Lock states on the
 * shelf are refreshed every 0.02 s, and the next button appears once no slot is empty.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 馬卡龍糖霜
/// </summary>
public class P914MacaronSugar : MainStepBase
{
    private List<LockObject> mLockObjectList;

    [HideInInspector]
    public int mCurrentSugarNo = -1;

    //getpagenum
    #region
    protected override PageNumber GetPageNum()
    {
        return PageNumber.P914;
    }

    #endregion

    //init data
    #region
    protected override void SuperAwake ()
    {
        base.SuperAwake();

        InitMacaron();
        InitShelf();

        // Lock states are refreshed right away and then every 0.02 s.
        InvokeRepeating("RefreshLock", 0f, 0.02f);
    }

    #endregion

    //Override function
    //初始化結束，表示資源已經正式下載下來了，可以加載遊戲資源
    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();

        Common.PlaySoundEffect("Candy:p002_vo03");
        Common.PlaySoundEffect("Common:menuin_02");
    }

    //初始化馬卡龍
    void InitMacaron()
    {
        var panel = GameObject.Find("bgPanel");
        var go = WJUtils.FindGameObjectByNameInAllChildren(panel, "Final_Macaron");
        var miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
    }

    //初始化貨架
    void InitShelf()
    {
        var canvas = GameObject.Find("UI Root");
        var go = WJUtils.FindGameObjectByNameInAllChildren(canvas, "P914_MacaronSugarLayer");

        mLockObjectList = new List<LockObject>();

        // Shelf items are found as item01..item12, and each gets a click handler and its own lock
        // key; for example, i = 5 gives "914:macaronSugar:5".
        for (var i = 1; i <= 12; i++)
        {
            var _SugarGo = WJUtils.FindGameObjectByNameInAllChildren(go, string.Format("item{0:D2}", i));
            NGUIEventDelegate gd = _SugarGo.AddComponent<NGUIEventDelegate>();
            gd.OnSingleClick += new NGUIEventDelegate.EventParams(P914MacaronSugar_OnSingleClick);

            var lockObject = _SugarGo.GetComponent<LockObject>();
            lockObject.GetFreeKey = "914:macaronSugar:" + i;
            mLockObjectList.Add(lockObject);
        }

        //scrollview
        {
            var mScrollView = WJUtils.FindGameObjectByNameInAllChildren(go, "scroll").GetComponent<UIScrollView>();

            WJNGUITools.ScrollViewAutoScroll(mScrollView, 2f, 0.5f);
        }
    }

    public bool IsSugarFull()
    {
        GameManager.MiniGameInfo miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        var p914_macaronSugarList = miniGameInfo.p914_macaronSugarList;

        // A 0 entry marks a slot without sugar, so any 0 means the list is not full.
        if (p914_macaronSugarList.Contains(0))
        {
            return false;
        }

        return true;
    }

    public int GetNextSugarNo()
    {
        GameManager.MiniGameInfo miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();

        var p914_macaronSugarList = miniGameInfo.p914_macaronSugarList;
        if (!IsSugarFull())
        {
            // While slots are empty, the lowest empty one is filled first, so [4, 0, 0] gives 2.
            if (p914_macaronSugarList[0] == 0)
            {
                return 1;
            }
            if (p914_macaronSugarList[1] == 0)
            {
                return 2;
            }
            if (p914_macaronSugarList[2] == 0)
            {
                return 3;
            }
        }
        else
        {
            // When all slots are full, taps replace sugar in rotation after the last slot used: -1
            // gives 1, 1 gives 2, and 3 wraps to 1.
            if (mCurrentSugarNo == -1)
            {
                return 1;
            }

            int next = mCurrentSugarNo + 1;
            if (next > 3)
            {
                next = 1;
            }

            return next;
        }

        // Reached when the list has a 0 but none of its first three entries is 0.
        return 1;
    }

    private void P914MacaronSugar_OnSingleClick(NGUIEventDelegate sender)
    {
        // A locked item returns here, before the click sound plays.
        if (CandyUtils.CheckItemLock(sender.gameObject))
        {
            return;
        }

        {

            var clickNum = UnityEngine.Random.Range(1, 4);

            var panel = GameObject.Find("bgPanel");
            var cakeGo = WJUtils.FindGameObjectByNameInAllChildren(panel, "Final_Macaron");

            mCurrentSugarNo = GetNextSugarNo();
            GameManager.MiniGameInfo miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
            // This uses the same encoding as the drag path: the last two characters of the item's
            // name go into the chosen slot, so "item12" gives 12.
            miniGameInfo.p914_macaronSugarList[mCurrentSugarNo - 1] = int.Parse(sender.gameObject.name.Substring(sender.gameObject.name.Length - 2));

            //click go
            var cakeLayerGo = WJUtils.FindGameObjectByNameInAllChildren(cakeGo, "macaronlayer" + mCurrentSugarNo);
            var sugarGo = WJUtils.FindGameObjectByNameInAllChildren(cakeLayerGo, "sugar");

            var panel2 = GameObject.Find("UI Root");
            var dragOutPanel = WJUtils.FindGameObjectByNameInAllChildren(panel2, "dragOutPanel");

            // A copy under dragOutPanel flies to the macaron while the shelf item is hidden. When
            // the jump lands, the original is shown again and the copy is destroyed.
            var cloneGo = NGUITools.AddChild(dragOutPanel, sender.gameObject);
            cloneGo.transform.position = sender.gameObject.transform.position;
            cloneGo.transform.localScale = sender.gameObject.transform.localScale;
            cloneGo.GetComponent<UISprite>().pivot = UIWidget.Pivot.Center;

            sender.gameObject.SetActive(false);

            cloneGo.transform.DOJump(sugarGo.transform.position, 0.5f, 1, 0.5f).OnComplete(() =>
            {
                Common.PlaySoundEffect("P002:sfx_05");
                sugarGo.GetComponent<UISprite>().spriteName = sender.gameObject.GetComponent<UISprite>().spriteName;
                sugarGo.GetComponent<UISprite>().MakePixelPerfect();
                sugarGo.SetActive(true);

                Destroy(cloneGo);

                sender.gameObject.SetActive(true);


                // This is checked after every landing, so the button appears as soon as the last
                // sugar is placed.
                CheckShowNextBtn();

                PlayCorrectSmallParticle(sugarGo);
            });
        }
        Common.PlaySoundEffect("Common:01");
    }

    private void RefreshLock()
    {
        // SetState runs on each lock component collected by InitShelf.
        foreach (var lockObject in mLockObjectList)
        {
            lockObject.SetState();
        }
    }

    public void CheckShowNextBtn ()
    {
        if (IsSugarFull())
        {
            ShowNextBtn();
        }
    }

    //Override function
    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();

        // The next step starts only after the big particle effect's duration has passed.
        var duration = PlayCorrectBigParticle();

        GoToNextStepDelay(duration);
    }
}
