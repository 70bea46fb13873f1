/*
 * Runs the cake-stacking step. Each of three layers loads a DropCreamCake hanging on the moving
 * line, and a tap releases it as a dynamic 2D body. Update watches released cakes until
 * CakeCollisionEvent flags one destroyed or it comes to rest, and a resting cake's CreamCakeLayer
 * moves under CakeHoldLayer. Once the third cake is released and no cake is still being watched,
 * the final positions and rotations, keyed by layer number, are stored in the game info and the
 * step advances.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class P907FoldCake : MainStepBase
{
  Animator bgAnimator;
  GameObject mCakeGo;
  GameObject mCreamCakeLayer;
  GameObject mTouchGo;
  GameObject mCakeHoldLayer;
  [HideInInspector]
  public int currentCakeLayerNo;
  /// <summary>
  /// Released cakes that are still falling; Update drains it.
  /// </summary>
  List<GameObject> mNeedChangeParentCakeList;
  /// <summary>
  /// Resting cakes' CreamCakeLayer objects, each named with its layer digit.
  /// </summary>
  List<GameObject> mResultCakeList;

  bool mIsStartCheckFinish;
  bool mIsFinishGame;

  protected override PageNumber GetPageNum(){
    return PageNumber.P907;
  }

  protected override void SuperStart()
  {
    base.SuperStart();
    InitTouchHolder();
    currentCakeLayerNo = 1;
    LoadCake(currentCakeLayerNo);
  }
  protected override void SuperAwake(){
    base.SuperAwake();
    bgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();
    mCakeHoldLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"CakeHoldLayer");
    mNeedChangeParentCakeList = new List<GameObject>();
    mResultCakeList = new List<GameObject>();
    mIsFinishGame = false;
    mIsStartCheckFinish = false;
    

  }

  protected override void OnFinishLoading()
  {
    base.OnFinishLoading();
    Common.PlaySoundEffect("Candy:p001_vo07");
  }

  

  public void LoadCake(int cakeLayerNo){
    GameObject line = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"line");
    mCakeGo = WJUtils.InstantiatePrefab("UI/Game/Cake/CreamCake/Prefabs/DropCreamCake");
    // The prefab's own local position is saved before reparenting and reapplied after, so it keeps
    // that offset under the line.
    DataManagerShortcuts.SaveCurrentLocalPosition(mCakeGo);
    mCakeGo.transform.parent = line.transform;
    mCakeGo.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon(mCakeGo);
    // The layer number appended here is the last character that CakeCollisionEvent and Update read
    // to identify the layer.
    mCakeGo.name = mCakeGo.name + cakeLayerNo; 
    mCreamCakeLayer = WJUtils.FindGameObjectByNameInAllChildren(mCakeGo,"CreamCakeLayer");

    List<Color32> mFlourColorList = CakeBase.GetCakeColorByFlourColorNo(Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo);

    int cakeTypeNo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[cakeLayerNo-1];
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

    mCakeGo.transform.localScale = Vector3.one*CakeBase.GetCakeLayerScaleRatio(cakeLayerNo);

    UITexture cream = WJUtils.FindGameObjectByNameInAllChildren(mCakeGo,"cream").GetComponent<UITexture>();
    GameManager.MiniGameInfo info = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
    // Cream is shown only when P906 stored a non-empty list for this layer; the indexing needs a
    // stored list for every layer up to this one.
    if (info.p906_creamInfo[cakeLayerNo-1].Count > 0) {
      cream.mainTexture = CakeBase.GetP906CreamTextureFile(cakeLayerNo);
    }else{
      cream.gameObject.SetActive(false);
    }

    // Z-order offsets grow by 50 per layer: 0, 50 and 100.
    WJNGUITools.SetChildrenZOrder(mCakeGo,50*(cakeLayerNo-1));
  }

  void InitTouchHolder(){
    mTouchGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"TouchHolder");
    NGUIEventDelegate events = mTouchGo.GetComponent<NGUIEventDelegate>();
    events.OnTouchBegin += OnScreenSingleClick;
  }

  void OnScreenSingleClick(NGUIEventDelegate sender){

    // Leaving the line's hierarchy stops the cake following the line's animation, and Dynamic
    // hands it to physics.
    mCakeGo.transform.parent = GameObject.Find("bgPanel").transform;
    mCakeGo.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
    NGUITools.MarkParentAsChanged(mCakeGo);
    bgAnimator.Play("LineOut");
    Common.PlaySoundEffect("P001:sfx_22");
    // Touch stays off until LineInFinish for the next layer, so each layer releases one cake.
    CanScreenTouch(false);
    mNeedChangeParentCakeList.Add(mCakeGo);
    if (currentCakeLayerNo == 3) {
      mIsStartCheckFinish = true;
    }

  }

  public void CanScreenTouch(bool canScreenTouch){
    mTouchGo.GetComponent<BoxCollider2D>().enabled = canScreenTouch;
  }

  void Update(){
    // At most one cake changes per frame; Remove alters the list being enumerated, so each branch
    // breaks out right after it.
    foreach (GameObject go in mNeedChangeParentCakeList) {
      bool isDestory = go.GetComponent<CakeCollisionEvent>().mIsDestory;
      if (isDestory) {
        mNeedChangeParentCakeList.Remove(go);
        break;
      }
      if (!isDestory && go.GetComponent<Rigidbody2D>().IsSleeping()) {
        GameObject endCreamCakeLayer = WJUtils.FindGameObjectByNameInAllChildren(go,"CreamCakeLayer");
        endCreamCakeLayer.transform.parent = mCakeHoldLayer.transform;
        // Appends the layer digit, e.g. CreamCakeLayer becomes CreamCakeLayer2 for layer 2.
        endCreamCakeLayer.name = endCreamCakeLayer.name + go.name.Substring(go.name.Length-1);
        mNeedChangeParentCakeList.Remove(go);
        mResultCakeList.Add(endCreamCakeLayer);
        break;
      }
    }
    // mIsFinishGame makes this block run once.
    if (mIsStartCheckFinish && !mIsFinishGame && currentCakeLayerNo == 3 && mNeedChangeParentCakeList.Count == 0) {
      mIsFinishGame = true;
      Dictionary<int,Vector3> brickList = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p907_cakeLocalPositionList; 
      brickList.Clear();
      Dictionary<int,Quaternion> rotationList = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p907_cakeLocalRotationList; 
      rotationList.Clear();
      // Destroyed cakes never reach mResultCakeList, so the dictionaries can hold fewer than three
      // layers.
      foreach (GameObject go in mResultCakeList) {
        brickList.Add(int.Parse(go.name.Substring(go.name.Length-1)),go.transform.localPosition);
        rotationList.Add(int.Parse(go.name.Substring(go.name.Length-1)),go.transform.localRotation);
      }

      float playTime = PlayCorrectBigParticle(null);

      // The next step waits for the particle's play time.
      GoToNextStepDelay(playTime);
    }
  }
}
