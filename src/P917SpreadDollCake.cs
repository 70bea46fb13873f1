/*
 * Runs the cream-spreading step for the doll cake chosen earlier. On awake it assigns lock keys to
 * eight cream icons, builds the cake prefab for the stored shape, prepares the shared "cream"
 * CandyCanvas, and auto-scrolls the tool list. P917CreamDrag writes mCurrentCreamNo, reads
 * mCurrentCakeShapeNo, and calls OnDrawEnd after each stroke. OnDrawEnd shows the next button and
 * records the cream used once enough is painted; otherwise it restarts the finger hint.
 */
using UnityEngine;

public class P917SpreadDollCake : MainStepBase
{
    private GameObject drawTexture;
    private UITexture mUiTexture;
    private CandyCanvas mCanvas;
    private GameObject fingerMoveTipGo = null;

    /// <summary>
    /// This holds the cream the last drag selected and stays 0 until the first drag.
    /// </summary>
    [HideInInspector]
    public int mCurrentCreamNo = 0;
    [HideInInspector]
    public int mCurrentCakeShapeNo = 0;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P917;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();
        InitCreamBrush();

        InitCake();
        WJNGUITools.ScrollViewAutoScroll(
            WJUtils.FindGameObjectByNameInAllChildren(
                GameObject.Find("bgPanel"), "Scroll View"
            ).GetComponent<UIScrollView>(),
            3f,
            0.5f
        );
        Common.PlaySoundEffect("P003:sfx_01");

        Common.PlaySoundEffect("P002:sfx_05");
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        Common.PlaySoundEffect("Candy:p003_vo02");
    }

    private void InitCreamBrush()
    {
        // Icons icon_cream1 to icon_cream8 get the keys "917:cream:1" to "917:cream:8". Each icon
        // must exist and carry a LockObject, or this loop throws.
        for (int i = 1; i <= 8; i++)
        {
            GameObject icon_dropGo = WJUtils.FindGameObjectByNameInAllChildren(
                GameObject.Find("bgPanel"), "icon_cream" + i
            );
            LockObject lockObject = icon_dropGo.GetComponent<LockObject>();
            lockObject.GetFreeKey = "917:cream:" + i;
        }
    }

    private void InitCake()
    {
        GameObject posGo = WJUtils.FindGameObjectByNameInAllChildren(
            GameObject.Find("bgPanel"),
            "cakePos"
        );
        // Only the first entry of p903_shapeNoList is used. It picks both the cake prefab and the
        // cream texture names.
        int cakeShape = Singleton<GameManager>.Instance
            .GetCurrentMiniGameInfo().p903_shapeNoList[0];
        mCurrentCakeShapeNo = cakeShape;
        GameObject cake = WJUtils.InstantiatePrefab(
            "UI/Game/Cake/Dollcake/Prefabs/Final_Dollcake" + cakeShape,
            posGo
        );
        CandyUtils.ResetTransform(cake);

        drawTexture = WJUtils.FindGameObjectByNameInAllChildren(
            GameObject.Find("bgPanel"),
            "cream"
        );

        mUiTexture = drawTexture.GetComponent<UITexture>();
        mUiTexture.material = Resources.Load<Material>(
            "UI/Game/CakegameStep/P917_SpreadDollCake/cream/creamMat"
        );
        mCanvas = drawTexture.GetComponent<CandyCanvas>();
        mCanvas.SetDefaultCanvasMaterial();
        // The canvas starts from the shape's blank texture, for example cream2_0 for shape 2, with
        // its draw render cleared.
        mCanvas.SetOriginTexture(string.Format(
            "UI/Game/CakegameStep/P917_SpreadDollCake/cream/cream{0}_0",
            mCurrentCakeShapeNo
        ));
        mCanvas.ClearDrawRender();
    }

    private void P917Cream_OnSingleClick(NGUIEventDelegate sender)
    {
        // A single click paints one point at the touch position, without the begin and end calls a
        // drag makes.
        Vector3 tempPos = UICamera.mainCamera.ScreenToWorldPoint(
            UICamera.currentTouch.pos
        );
        mCanvas.DrawPoint(
            tempPos,
            Color.red,
            Vector3.one
        );
    }

    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();
        // The next step waits for as long as the particle call returns.
        float timer = PlayCorrectBigParticle(null);
        GoToNextStepDelay(timer);
    }

    private bool IsDrawCake()
    {
        return (mCanvas.IsFinishDraw(0.1f));
    }

    public void OnDrawEnd()
    {

        if (IsDrawCake())
        {
            ShowNextBtn();
            GameManager.MiniGameInfo miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
            // Only the last three creams are kept. For example, [1, 2, 3] plus 5 becomes [2, 3,
            // 5]. Every finished stroke adds an entry, so one cream can appear more than once.
            miniGameInfo.p917_creamInfo.Add(mCurrentCreamNo);

            if (miniGameInfo.p917_creamInfo.Count > 3)
            {
                miniGameInfo.p917_creamInfo.RemoveAt(0);
            }
        }
        else
        {
            PlayFingerMoveTip();
        }
    }

    public void PlayFingerMoveTip()
    {
        // Any running hint is stopped first. The hint object is created once and reused, then set
        // to start after 5 s, show twice, restart after 5 s and repeat, moving from 0.35 left of
        // creamUILayer to the cream canvas.
        StopFingerMoveTip();
        if (fingerMoveTipGo == null)
        {
            fingerMoveTipGo = Common.InstantiateDump(
                "UI/Tip/FingerMoveTip",
                GameObject.Find("UI Root"),
                true
            );
        }
        FingerMoveTip fingerMoveTip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
        fingerMoveTip.startDelay = 5f;
        fingerMoveTip.tipCount = 2;
        fingerMoveTip.restartDelay = 5f;
        fingerMoveTip.repeatForver = true;
        fingerMoveTip.startPos =
            WJUtils.FindGameObjectByNameInAllChildren(
               GameObject.Find("bgPanel"),
               "creamUILayer"
            ).transform.position
             + new Vector3(-0.35f, 0f, 0f);
        fingerMoveTip.endPos = WJUtils.FindGameObjectByNameInAllChildren(
                GameObject.Find("bgPanel"),
                "cream"
            ).transform.position;
        fingerMoveTip.PlayFingerTip();
    }

    public void StopFingerMoveTip()
    {
        // Nothing happens if the hint object was never created.
        if (fingerMoveTipGo != null)
        {
            FingerMoveTip fingerMoveTip = fingerMoveTipGo.GetComponent<FingerMoveTip>();
            fingerMoveTip.StopFingerTip();
        }
    }
}
