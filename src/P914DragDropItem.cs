/*
 * Drags sugar items from the shelf onto the three macarons of the P914MacaronSugar step, which it
 * finds on the PBase object. With cloneOnDrag, a press makes a copy that takes over the touch
 * while the shelf item is hidden, and the copy records where it started so it can fly back. On
 * release, while any slot is empty, the copy jumps to the next empty slot wherever it was dropped.
 * Once all slots are filled, it must land on a macaron's sugar to replace it. Each path writes the
 * item number into the mini-game sugar list, re-enables scene touch and asks the step whether to
 * show the next button.
 */
using DG.Tweening;
using UnityEngine;

public class P914DragDropItem : UIDragDropItem
{
    /// <summary>
    /// Optional area the drag must start in; presses outside it are ignored and left to the scroll
    /// view.
    /// </summary>
    public BoxCollider2D scrollCollider;

    private P914MacaronSugar p914Script;
    private GameObject oldObject;
    private GameObject cloneObject;
    private CakeBase mCakeBase;
    private Collider2D cloneColliderBox;

    protected override void Start ()
    {
        base.Start();

        p914Script = GameObject.Find("PBase").GetComponent<P914MacaronSugar>();
    }

    public override void StartDragging ()
    {
        if (!interactable) return;

        if (scrollCollider != null)
        {
            // The touch position is turned into a world point so it can be tested against the 2D
            // collider.
            Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            if (!scrollCollider.OverlapPoint(pos))
            {
                return;
            }
        }

        if (!mDragging)
        {
            //鎖定狀態
            if (CandyUtils.CheckItemLock(gameObject))
            {
                // A locked item cancels the press: no click is reported and the touch ends.
                if (mTouch != null)
                {
                    mTouch.clickNotification = UICamera.ClickNotification.None;
                }

                CandyUtils.EndCurrentTouch();
            }
            else
            {
                // Scene touch is turned off for the drag and turned back on only when a release
                // tween completes.
                p914Script.SetSceneTouchEnable(false);

                //克隆物體開始
                if (cloneOnDrag)
                {
                    mPressed = false;

                    // Instantiate the cloned object and immediately pick it up
                    GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
                    // The copy starts on top of the original with the same local transform, so the
                    // swap is not visible.
                    clone.transform.localPosition = transform.localPosition;
                    clone.transform.localRotation = transform.localRotation;
                    clone.transform.localScale = transform.localScale;

                    // When a click delegate gets destroyed, clicking again will result in an undefined mouse ID.
                    // As a quick fix, setting the mouse ID won't do, since subsequent OnClick calls would get lost.
                    // Instead, copy over all delegates so they cannot get destroyed while something is selected.
                    if (mTouch != null && mTouch.pressed == gameObject)
                    {
                        // The active touch is pointed at the copy so that the following move and
                        // release events go to it.
                        mTouch.current = clone;
                        mTouch.pressed = clone;
                        mTouch.dragged = clone;
                        mTouch.last = clone;
                    }

                    // The copy is set up as already pressed and dragging. Start is called directly
                    // so its p914Script is found before the drag uses it, and OnClone hands it the
                    // original.
                    P914DragDropItem item = clone.GetComponent<P914DragDropItem>();
                    item.mTouch = mTouch;
                    item.mPressed = true;
                    item.mDragging = true;
                    item.Start();
                    item.OnClone(gameObject);
                    item.OnDragDropStart();
                    item.name = this.name + "(clone)";

                    if (UICamera.currentTouch == null) UICamera.currentTouch = mTouch;

                    // The original lets go of the touch and is told it is no longer pressed or
                    // hovered.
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
    }

    protected override void OnClone(GameObject original)
    {
        // This runs on the copy. The original is hidden, and position and scale are saved here,
        // before the copy is moved to the drag root, as the point to return to on a miss.
        cloneObject = this.gameObject;
        oldObject = original;
        oldObject.SetActive(false);

        cloneObject.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;

        DataManagerShortcuts.SaveCurrentPosition(cloneObject);
        DataManagerShortcuts.SaveCurrentLocalScale(cloneObject);

        cloneObject.GetComponent<UIWidget>().ResizeCollider();

        // The copy drops the click delegate and lock components it carried over from the shelf
        // item.
        Destroy(cloneObject.GetComponent<NGUIEventDelegate>());
        Destroy(cloneObject.GetComponent<LockObject>());
    }

    protected override void OnDragDropStart()
    {
        // Remove all tweeners
        transform.DOKill();

        // The item is added only once, so a repeated start does not list it twice.
        if (!draggedItems.Contains(this))
            draggedItems.Add(this);

        // Disable the drag scroll view script
        if (mDragScrollView != null) mDragScrollView.enabled = false;

        // Disable the collider so it doesn't catch drop events
        if (mButton != null)
        {
            mButton.isEnabled = false;
        }
        else if (mCollider != null)
        {
            mCollider.enabled = false;
        }
        else if (mCollider2D != null)
        {
            mCollider2D.enabled = false;
        }

        // Re-parent the item
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);

        if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;

        // Make some probably necessary adjustments
        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;

        // Disable spring movement
        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null) tp.enabled = false;

        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null) sp.enabled = false;

        // Notify the widgets that the parent has changed
        NGUITools.MarkParentAsChanged(gameObject);
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        // The item is placed directly under the touch point; the delta is not used.
        mTrans.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
       
    }

    protected override void OnDragDropRelease (GameObject surface)
    {
        UIDragScrollView[] items = GetComponentsInChildren<UIDragScrollView>();
        foreach (var item in items)
        {
            item.scrollView = null;
        }

        // Release handling runs only for copies, and each path below ends by destroying the copy
        // and showing the original again.
        if (cloneOnDrag)
        {
            // Re-enable the collider
            if (mButton != null)
            {
                mButton.isEnabled = true;
            }
            else if (mCollider != null)
            {
                mCollider.enabled = true;
            }
            else if (mCollider2D != null)
            {
                mCollider2D.enabled = true;
            }

            // Deferred re-enabling fixes issues when dragging these objects quickly.
            if (mDragScrollView != null) Invoke("EnableDragScrollView", 0.001f);

            // While any slot is empty, the drop point is ignored and the copy goes to the first
            // empty slot.
            if (!p914Script.IsSugarFull())
            {
                p914Script.mCurrentSugarNo = p914Script.GetNextSugarNo();
                var miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
                // The item number comes from the last two characters of the original's name, so
                // "item07" gives 7. It is stored at the 0-based index of the 1-based slot.
                miniGameInfo.p914_macaronSugarList[p914Script.mCurrentSugarNo - 1] = int.Parse(oldObject.name.Substring(oldObject.name.Length - 2));

                var cakeGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "Final_Macaron");
                var cakeLayerGo = WJUtils.FindGameObjectByNameInAllChildren(cakeGo, "macaronlayer" + p914Script.mCurrentSugarNo);
                var sugarGo = WJUtils.FindGameObjectByNameInAllChildren(cakeLayerGo, "sugar");

                // A 0.5 s jump with one hop of height 0.5; on landing, the slot's sugar sprite
                // takes the shelf item's sprite at its native size.
                transform.DOJump(sugarGo.transform.position, 0.5f, 1, 0.5f).OnComplete(() =>
                {
                    Common.PlaySoundEffect("P002:sfx_05");
                    sugarGo.GetComponent<UISprite>().spriteName = oldObject.GetComponent<UISprite>().spriteName;
                    sugarGo.GetComponent<UISprite>().MakePixelPerfect();
                    sugarGo.SetActive(true);

                    Destroy(this.gameObject);
                    
                    oldObject.SetActive(true);

                    p914Script.SetSceneTouchEnable(true);

                    p914Script.CheckShowNextBtn();
                });
            }
            else
            {
                var isMacaronMatched = false;
                int macaronNo = -1;

                var cakeGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "Final_Macaron");

                //判斷是否命中
                {
                    // Once all slots are full, the copy's collider is tested against each sugar
                    // position in order 1..3, and the first one it covers is chosen.
                    var collider2D = gameObject.GetComponent<BoxCollider2D>();

                    //for-i in 1..3，如果命中則記錄
                    for (int i = 1; i <= 3; i++)
                    {
                        var cakeLayerGo = WJUtils.FindGameObjectByNameInAllChildren(cakeGo, "macaronlayer" + i);
                        var sugarGo = WJUtils.FindGameObjectByNameInAllChildren(cakeLayerGo, "sugar");

                        if (collider2D.OverlapPoint(sugarGo.transform.position))
                        {
                            isMacaronMatched = true;
                            macaronNo = i;
                            break;
                        }
                    }
                }


                //是否能放到空間
                if (!isMacaronMatched)
                {
                    // On a miss, the drag component is removed from the copy before it flies back
                    // to its saved position and scale over 0.5 s.
                    Destroy(cloneObject.GetComponent<P914DragDropItem>());
                    var spClone = cloneObject.GetComponent<UISprite>();
                    cloneObject.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(cloneObject), 0.5f);
                    cloneObject.transform.DOMove(DataManagerShortcuts.GetSavedPositon(cloneObject), 0.5f).OnComplete(() =>
                    {
                        NGUITools.Destroy(cloneObject);

                        oldObject.SetActive(true);

                        p914Script.SetSceneTouchEnable(true);

                        p914Script.CheckShowNextBtn();
                    });
                }
                else
                {
                    //將此提示放入
                    p914Script.mCurrentSugarNo = macaronNo;

                    // Setting mCurrentSugarNo to the hit slot means GetNextSugarNo continues its
                    // rotation from there, and that slot's old sugar number is overwritten.
                    var miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
                    miniGameInfo.p914_macaronSugarList[p914Script.mCurrentSugarNo - 1] = int.Parse(oldObject.name.Substring(oldObject.name.Length - 2));

                    //cake
                    var cakeLayerGo = WJUtils.FindGameObjectByNameInAllChildren(cakeGo, "macaronlayer" + p914Script.mCurrentSugarNo);
                    var sugarGo = WJUtils.FindGameObjectByNameInAllChildren(cakeLayerGo, "sugar");

                    // A hit uses a short 0.2 s move instead of the jump used when filling empty
                    // slots.
                    transform.DOMove(sugarGo.transform.position, 0.2f).OnComplete(() =>
                    {
                        Common.PlaySoundEffect("P002:sfx_05");
                        sugarGo.GetComponent<UISprite>().spriteName = oldObject.GetComponent<UISprite>().spriteName;
                        sugarGo.GetComponent<UISprite>().MakePixelPerfect();
                        sugarGo.SetActive(true);

                        Destroy(this.gameObject);

                        oldObject.SetActive(true);

                        p914Script.SetSceneTouchEnable(true);

                        p914Script.CheckShowNextBtn();
                    });
                }


            }

        }

        // OnDragDropEnd runs straight away on every release, while the landing callbacks above
        // finish later.
        OnDragDropEnd();
    }
}
