/*
 * Runs the cream-spreading step over three cake layers. SuperStart clears the stored cream
 * history, binds the eight cream icons to lock keys refreshed every 0.1 seconds, disables touch
 * and shows layer 1. ShowCake advances mCurrentCakeLayer and restyles the cake and canvas for that
 * layer's shape. P906CreamDrag paints the canvas and reports through OnDrawEnd. The next button
 * stores the layer's cream list and plays CakeOut, whose end in P906Event shows the next layer or
 * leaves after the third.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class P906SpreadCake : MainStepBase
{
  GameObject drawTexture;
  UITexture mUiTexture;
  CandyCanvas mCanvas;
  [HideInInspector]
  public int mCurrentCakeLayer;
  [HideInInspector]
  public int mCurrentCakeShapeNo;
  [HideInInspector]
  public int mCurrentCreamNo;
  GameObject mCakeGo;
  List<LockObject> mCreamLockObject;

  Animator bgAnimator;
  GameObject fingerMoveTipGo;

  /// <summary>
  /// One list per finished layer, in layer order, each holding up to the last three cream numbers
  /// that completed a drawing.
  /// </summary>
  List<List<int>> p906_creamInfo;
  List<int> currentCreamInfo;

  protected override PageNumber GetPageNum(){
    return PageNumber.P906;
  }

  protected override void SuperStart()
  {
    base.SuperStart();
    p906_creamInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p906_creamInfo;
    // The shared list is emptied so that appended entries line up with layers, with index 0 for
    // layer 1, as P907FoldCake reads it.
    p906_creamInfo.Clear();
    bgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();
    drawTexture = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"cream");
    mUiTexture = drawTexture.GetComponent<UITexture>();
    mCanvas = drawTexture.GetComponent<CandyCanvas>();
    mCanvas.SetDefaultCanvasMaterial();

    mCreamLockObject = new List<LockObject>();
    // Icons icon_cream1 to icon_cream8 each get the key "906:cream:" plus their number.
    for (int i=0;i<8;i++){
      GameObject creamIcon = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"icon_cream"+ (i+1));
      LockObject lockObj = creamIcon.GetComponent<LockObject>();
      lockObj.GetFreeKey =  "906:cream:" + (i+1);
      mCreamLockObject.Add(lockObj);
    }

    InvokeRepeating("RefreshLock", 0f, 0.1f);
    CanTouch(false);
    ShowCake();
  }

  protected override void OnFinishLoading()
  {
    base.OnFinishLoading();
    Common.PlaySoundEffect("Candy:p001_vo06");
  }


  void P906SpreadCake_OnSingleClick (NGUIEventDelegate sender)
  {
    Vector3 world = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
    mCanvas.DrawPoint(world,Color.red,Vector3.one);
  }


  void InitCake(int cakeTypeNo,int colorFlour){
    

    // The color list must hold at least four entries; cake1 to cake4 take indices 0 to 3.
    List<Color32> mFlourColorList = CakeBase.GetCakeColorByFlourColorNo(colorFlour);
    mCakeGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"CreamCakeLayer");
    GameObject cake1 = WJUtils.FindGameObjectByNameInAllChildren(mCakeGo,"cake1");
    cake1.GetComponent<UISprite>().spriteName = string.Format("cake{0}_1",cakeTypeNo);
    cake1.GetComponent<UISprite>().color = mFlourColorList[0];
    GameObject cake2 = WJUtils.FindGameObjectByNameInAllChildren(mCakeGo,"cake2");
    cake2.GetComponent<UISprite>().spriteName = string.Format("cake{0}_2",cakeTypeNo);
    cake2.GetComponent<UISprite>().color = mFlourColorList[1];
    GameObject cake3 = WJUtils.FindGameObjectByNameInAllChildren(mCakeGo,"cake3");
    cake3.GetComponent<UISprite>().spriteName = string.Format("cake{0}_3",cakeTypeNo);
    cake3.GetComponent<UISprite>().color = mFlourColorList[2];
    GameObject cake4 = WJUtils.FindGameObjectByNameInAllChildren(mCakeGo,"cake4");
    cake4.GetComponent<UISprite>().spriteName = string.Format("cake{0}_4",cakeTypeNo);
    cake4.GetComponent<UISprite>().color = mFlourColorList[3];
    mCakeGo.transform.localScale = Vector3.one * CakeBase.GetCakeLayerScaleRatio(mCurrentCakeLayer);
    // CanvasScale is copied from the cake's scale, so it must follow the line above.
    mCanvas.CanvasScale = mCakeGo.transform.localScale;
    mCurrentCakeShapeNo = cakeTypeNo;
    mCanvas.SetOriginTexture(string.Format("UI/Game/CakegameStep/P906_SpreadCake/cream/cream{0}_0",cakeTypeNo));
    mCanvas.ClearDrawRender();
    // A fresh cream list per layer; it is filled by OnDrawEnd and appended on the next button.
    currentCreamInfo = new List<int>();
  }

  public void ShowCake(){
    // Incremented before indexing, so layer 1 reads p903_shapeNoList[0].
    mCurrentCakeLayer++;
    int cakeTypeNo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[mCurrentCakeLayer-1];
    int colorFlour = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
    InitCake(cakeTypeNo,colorFlour);
    bgAnimator.Play("CakeIn");
    Common.PlaySoundEffect("P001:sfx_20");
    if (mCurrentCakeLayer == 1) {
      // The icon scroll view auto-scrolls only for the first layer.
      WJNGUITools.ScrollViewAutoScroll(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "Scroll View").GetComponent<UIScrollView>(), 3f, 0.5f);
    }
  }

  void HideCake(){
    SetSceneTouchEnable(false);
    bgAnimator.Play("CakeOut");
  }

  protected override void OnClickNextButton(){
    base.OnClickNextButton();
    HideNextBtn();
    SetSceneTouchEnable(false);
    // The sequence waits for the particle's play time, then hides the cake and appends this
    // layer's list. currentCreamInfo is null until InitCake for the next layer makes a new one.
    float playTime = PlayCorrectSmallParticle(mCakeGo);
    mCurrentCreamNo = -1;
    Sequence sequence = DOTween.Sequence();
    sequence.AppendInterval(playTime);
    sequence.OnComplete(()=>{
      HideCake();
      p906_creamInfo.Add(currentCreamInfo);
      currentCreamInfo = null;
    });
  }

  void RefreshLock(){
    foreach (LockObject script in mCreamLockObject) {
      script.SetState();
    }
  }

  public void CanTouch(bool canTouch){
    SetSceneTouchEnable(canTouch);
  }

  bool IsDrawCake(){
    return mCanvas.IsFinishDraw(0.1f);
  }

  public void OnDrawEnd(){
    // Coverage is judged by IsFinishDraw with 0.1. Each successful release appends the cream used
    // and trims to the last three, e.g. creams 2, 5, 5, 7 leave 5, 5, 7.
    if (IsDrawCake()) {
      ShowNextBtn();
      currentCreamInfo.Add(mCurrentCreamNo);
      if (currentCreamInfo.Count > 3) {
        currentCreamInfo.RemoveAt(0);
      }
    }else{
      PlayFingerMoveTip();
    }
  }

  /// <summary>
  /// Reuses one tip object, restarting it from beside the cream UI toward the canvas with 5-second
  /// start and restart delays, repeating until StopFingerMoveTip.
  /// </summary>
  public void PlayFingerMoveTip(){
    StopFingerMoveTip();
    if (fingerMoveTipGo == null) {
      fingerMoveTipGo = Common.InstantiateDump("UI/Tip/FingerMoveTip",GameObject.Find("UI Root"),true);
    }
    FingerMoveTip fingerMove = fingerMoveTipGo.GetComponent<FingerMoveTip>();
    fingerMove.startDelay = 5f;
    fingerMove.tipCount = 2;
    fingerMove.restartDelay = 5f;
    fingerMove.repeatForver = true;
    fingerMove.startPos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"creamUILayer").transform.position + new Vector3(-0.35f,0,0);
    fingerMove.endPos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"cream").transform.position;
    fingerMove.PlayFingerTip();
  }

  public void StopFingerMoveTip(){
    if (fingerMoveTipGo != null) {
      FingerMoveTip fingerMove = fingerMoveTipGo.GetComponent<FingerMoveTip>();
      fingerMove.StopFingerTip();
    }
  }
}
