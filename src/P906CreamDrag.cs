/*
 * Lets the player drag a cream tool over the cake to paint cream onto the shared CandyCanvas. With
 * cloneOnDrag, the original is hidden and a stripped copy is dragged, flown back and destroyed on
 * release; otherwise the item itself is dragged. Starting a drag swaps the canvas target texture
 * when the cream number, taken from the name's last character, differs from
 * P906SpreadCake.mCurrentCreamNo. Each move paints at the collision child and drives a particle.
 * Release saves the painted texture and calls P906SpreadCake.OnDrawEnd.
 */
using UnityEngine;
using DG.Tweening;


public class P906CreamDrag : UIDragDropItem
{
  P906SpreadCake p906Script;
  GameObject oldObject;
  GameObject cloneObject;
  /// <summary>
  /// Child named collision; its world position is the brush point for BeginDraw and DrawPoint, and
  /// the particle is parented to it.
  /// </summary>
  GameObject collisionGo;
  CandyCanvas mCanvas;
  UITexture mUiTexture;

  ParticleSystem particle;

  protected override void Start()
  {
    base.Start();
    collisionGo = WJUtils.FindGameObjectByName(gameObject, "collision");
    GameObject creamGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"cream");
    mCanvas = creamGo.GetComponent<CandyCanvas>();
    mUiTexture = mCanvas.gameObject.GetComponent<UITexture>();
    p906Script = GameObject.Find("PBase").GetComponent<P906SpreadCake>();
    // A non-cloning item is dragged itself, so its resting scale is saved here for the pick-up
    // scale and the restore on release; clones save theirs in OnClone.
    if (!cloneOnDrag) DataManagerShortcuts.SaveCurrentLocalScale(gameObject);
  }

  void OnClick()
  {
    if (CandyUtils.CheckItemLock(gameObject)){
      return;
    }
   }

   public override void StartDragging()
    {
      if (!interactable) {
        return;
      }

      if (!mDragging)
      {
        // A locked item ends the touch before anything is cloned or drawn.
        if (CandyUtils.CheckItemLock(gameObject)) {
          // 伏せておかないとウィンドウが開く
          if (mTouch != null)
          {
            mTouch.clickNotification = UICamera.ClickNotification.None;
          }

          CandyUtils.EndCurrentTouch();
          return;
        }

        // Immediately clone the object and drag the clone
        if (cloneOnDrag)
        {
          // From here the clone owns the touch, so the original stops counting as pressed.
          mPressed = false;

          UICamera.Touch mOldTouch = mTouch;
          GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
          clone.transform.localPosition = transform.localPosition;
          clone.transform.localRotation = transform.localRotation;
          clone.transform.localScale = transform.localScale;


          {
            UIButtonColor bc = clone.GetComponent<UIButtonColor>();
                  

            if (bc != null) bc.defaultColor = GetComponent<UIButtonColor>().defaultColor;
          }

          // Every touch reference is moved to the clone so the rest of the drag's events reach the
          // clone rather than the original.
          if (mTouch != null && mTouch.pressed == gameObject)
          {
            mTouch.current = clone;
            mTouch.pressed = clone;
            mTouch.dragged = clone;
            mTouch.last = clone;
          }

          // The clone is driven by hand in this order: Start finds its scene references, OnClone
          // sets cloneObject and hides the original, then OnDragDropStart reads cloneObject's
          // saved scale, so OnClone must come before it.
          P906CreamDrag dr = clone.GetComponent<P906CreamDrag>();
          dr.mTouch = mTouch;
          dr.mPressed = true;
          dr.mDragging = true;
          dr.Start();
          dr.OnClone(gameObject);
          dr.OnDragDropStart();
          dr.name = name + "(clone)";
          
          if (UICamera.currentTouch == null)
          {
            UICamera.currentTouch = mTouch;
          }
          // The original drops its touch and is sent press and hover releases so it does not keep
          // a pressed or hovered look.
          mTouch = null;

          UICamera.Notify(gameObject, "OnPress", false);
          UICamera.Notify(gameObject, "OnHover", false);
          Common.PlaySoundEffect("Common:01");
        }
        else
        {
          mDragging = true;
          OnDragDropStart();
        }
      }
    }

    /// <summary>
    /// Runs on the clone. It saves the clone's start position and scale for the return tween and
    /// hides the original until release. It deactivates every child except collision, and removes
    /// the copied event delegate, BoxCollider2D and LockObject from the clone.
    /// </summary>
    protected override void OnClone(GameObject original){
      cloneObject = this.gameObject;
      oldObject = original;

      DataManagerShortcuts.SaveCurrentPosition(cloneObject);
      DataManagerShortcuts.SaveCurrentLocalScale(cloneObject);
      original.SetActive(false);
      for (int i=0;i<cloneObject.transform.childCount;i++) {
        Transform trans = cloneObject.transform.GetChild(i);
        if (trans.name != "collision"){
          trans.gameObject.SetActive(false);
        }
      }
      Destroy(cloneObject.GetComponent<NGUIEventDelegate>());
      Destroy(cloneObject.GetComponent<BoxCollider2D>());
      Destroy(cloneObject.GetComponent<LockObject>());
    }

    protected override void OnDragDropStart()
    {
      GetComponent<UIButton>().enabled = false;
      transform.DOKill(false);
      // DOKill stops any running tween first; the item then grows to 1.05 times its saved scale,
      // e.g. (1,1,1) becomes (1.05,1.05,1.05) over 0.1 seconds.
      transform.DOScale(1.05f*DataManagerShortcuts.GetSavedLocalScale(cloneOnDrag ? cloneObject : gameObject), 0.1f);

      if (!draggedItems.Contains(this)) draggedItems.Add(this);

      // Disable the drag scroll view
      if (mDragScrollView != null) mDragScrollView.enabled = false;

      // Disable the collider so that it doesn't catch events
      if (mButton != null) mButton.isEnabled = false;
      else if (mCollider != null) mCollider.enabled = false;
      else if (mCollider2D != null) mCollider2D.enabled = false;

      // Remember the parent before making it the DragDropRoot
      mParent = mTrans.parent;

      // Find the root, so the widget's depth is not actually changed
      mRoot = NGUITools.FindInParents<UIRoot>(mParent);

      if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;

      // Ensure that this object doesn't receive drop events
      Vector3 pos = mTrans.localPosition;
      pos.z = 0f;
      mTrans.localPosition = pos;

      // Spring position is no longer applicable
      TweenPosition tp = GetComponent<TweenPosition>();
      if (tp != null) tp.enabled = false;

      SpringPosition sp = GetComponent<SpringPosition>();
      if (sp != null) sp.enabled = false;

      // Notify the widgets that the parent has changed
      NGUITools.MarkParentAsChanged(gameObject);

      // The cream number is the name's final character, and int.Parse throws if it is not a digit.
      // A name ending in 3 loads cream{shape}_3 and clears the canvas, but only when the cream
      // changes, so another stroke with the same cream keeps earlier paint.
      int currentCreamNo = int.Parse(gameObject.name.Substring(gameObject.name.Length - 1));
      if (currentCreamNo != p906Script.mCurrentCreamNo) {
        p906Script.mCurrentCreamNo = int.Parse(gameObject.name.Substring(gameObject.name.Length - 1));
        mCanvas.SetTargetTexture(string.Format("UI/Game/CakegameStep/P906_SpreadCake/cream/cream{0}_{1}",
        p906Script.mCurrentCakeShapeNo,gameObject.name.Substring(gameObject.name.Length - 1)));
        mCanvas.Clear();

      }
      mCanvas.BeginDraw(collisionGo.transform.position,Color.red,Vector3.one);

      p906Script.StopFingerMoveTip();


      string color = p906Script.mCurrentCreamNo.ToString();
      // One particle per drag is spawned under collisionGo for the current cream number, and it
      // stays stopped until a stroke actually paints.
      particle = WJUtils.InstantiatePrefab("Particles/P906_creamtools" + color,collisionGo).GetComponent<ParticleSystem>();
      CandyUtils.ResetTransform(particle.gameObject);
      particle.Stop();
    }


     protected override void OnDragDropMove(Vector2 delta)
     {
      // The item follows the touch's absolute position; the delta is not used.
      mTrans.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
      // DrawPoint reports whether this point painted. The stroke sound is restarted only when it
      // is not already playing, and the particle runs only while painting.
      bool isDarwing = mCanvas.DrawPoint(collisionGo.transform.position,Color.red,Vector3.one);
      if (isDarwing) {
        if (!Common.IsPlaySoundEffect("P001:sfx_19")) {
          Common.PlaySoundEffect("P001:sfx_19");
        }
      }
      if (particle) {
        if (isDarwing && !particle.isPlaying) {
          particle.Play();
        }else if (!isDarwing) {
          particle.Stop();
        }
      }
     }
     
    protected override  void OnDragDropRelease(GameObject surface)
    {
      UIDragScrollView[] dragScrollViews = GetComponentsInChildren<UIDragScrollView>();
      foreach (UIDragScrollView dragScrollView in dragScrollViews)
      {
        dragScrollView.scrollView = null;
      }
      mCanvas.EndDraw();
      // The result texture takes its size from the material's main texture and is saved under the
      // current cake layer number.
      Texture mainTexture = mUiTexture.material.GetTexture("_MainTex");
      Texture2D resultTexture = new Texture2D(mainTexture.width, mainTexture.height);
      mCanvas.SaveResultToTexture(ref resultTexture);
      CakeBase.SaveP906CreamTexture(ref resultTexture,p906Script.mCurrentCakeLayer);

      if (cloneOnDrag) {
        // The clone flies back to its saved start over 0.5 seconds, and only then is the original
        // shown again and the clone destroyed.
        cloneObject.transform.DOMove(DataManagerShortcuts.GetSavedPositon(cloneObject),0.5f).OnComplete(()=>{

          if (mButton != null) mButton.isEnabled = true;
          else if (mCollider != null) mCollider.enabled = true;
          else if (mCollider2D != null) mCollider2D.enabled = true;

          // Re-enable the drag scroll
          if (mDragScrollView != null) Invoke("EnableDragScrollView", 0.001f);

          oldObject.SetActive(true);
          NGUITools.Destroy(cloneObject);
        });
      }
      else {
        // A non-cloning item shrinks back to the scale saved in Start and gets its button back.
        transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(gameObject), 0.1f);
        GetComponent<UIButton>().enabled = true;
        if (mButton != null) mButton.isEnabled = true;
        else if (mCollider != null) mCollider.enabled = true;
        else if (mCollider2D != null) mCollider2D.enabled = true;

        // Re-enable the drag scroll
        if (mDragScrollView != null) Invoke("EnableDragScrollView", 0.001f);
      }
      if (particle) {
        particle.Stop();
      }
      OnDragDropEnd();
      // OnDrawEnd judges the canvas coverage and either shows the next button or restarts the
      // finger tip.
      p906Script.OnDrawEnd();
    }
}
