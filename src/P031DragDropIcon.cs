/*
 * Lets an outfit icon be dragged onto the candy. The icon follows the touch, and on release a
 * touch point inside the candy's 2D collider applies that piece through
 * P031Costume.ChangeClothByIcon; otherwise the item returns to its parent. Drags are blocked when
 * CandyUtils.CheckItemLock returns true. With cloneOnDrag the dragged copy has its children hidden
 * and fades out before being destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class P031DragDropIcon : UIDragDropItem
{
    GameObject mCandy;
    Collider2D candyCollide;
    P031Costume p031Script;
    protected override void Start()
    {
        base.Start();
        // Page script and candy collider are found by scene name once here and reused on every
        // drop.
        p031Script = GameObject.Find("PBase").GetComponent<P031Costume>();
        mRoot = WJNGUITools.GetActiveUIRoot();

        mCandy = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "candy");
        candyCollide = mCandy.GetComponent<Collider2D>();
    }

    protected override void OnDragStart()
    {
        if(CandyUtils.CheckItemLock(gameObject))
        {
            return;
        }
        base.OnDragStart();
    }

    /// <summary>
    /// Prepare for dragging your object.
    /// </summary>

    protected override void OnDragDropStart()
    {
        transform.GetComponent<UIButton>().enabled = false;
        transform.DOKill();
        // Disabling the button stops its hover and press sprite swaps during the drag; the small
        // scale-up marks the icon as picked up.
        transform.DOScale(1.05f, 0.1f);
        base.OnDragDropStart();

        Common.PlaySoundEffect("Common:01");
    }

    /// <summary>
    /// Adjust the dragged object's position.
    /// </summary>

    protected override void OnDragDropMove(Vector2 delta)
    {
        // The world position is set straight from the touch, ignoring delta, so the item stays
        // under the finger.
        mTrans.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
    }

    protected override void OnClone(GameObject original)
    {
        var transformChildrenCount = gameObject.transform.childCount;
        for (int index = 0; index < transformChildrenCount; index++)
        {
            // The clone's children are switched off so only the icon sprite itself is dragged.
            gameObject.transform.GetChild(index).gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Drop the dragged object into the specified surface.
    /// </summary>

    protected override void OnDragDropRelease(GameObject surface)
    {
        UIDragScrollView[] drags = GetComponentsInChildren<UIDragScrollView>();
        foreach (UIDragScrollView drag in drags) drag.scrollView = null;


        if (mButton != null) mButton.isEnabled = true;
        else if (mCollider != null) mCollider.enabled = true;
        else if (mCollider2D != null) mCollider2D.enabled = true;

        // The drop is judged by the touch point, not the item's bounds, against the candy's
        // collider.
        if (candyCollide.OverlapPoint(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos)))
        {
            // change candy
            p031Script.ChangeClothByIcon(gameObject.name);  
        }
        else
        {
            // back to original position
            mTrans.parent = mParent;
            
        }
        // Parent, grid and table are re-read after any reparent so the repositioning below applies
        // where the item now sits.
        mParent = mTrans.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);


        // Re-enable the drag scroll view
        if (mDragScrollView != null) Invoke("EnableDragScrollView", 0.001f);

        // Notify the widgets that the parent has been changed
        NGUITools.MarkParentAsChanged(gameObject);

        // Table needs to be repositioned
        if (mTable != null) mTable.repositionNow = true;
        if (mGrid != null) mGrid.repositionNow = true;


        if (cloneOnDrag)
        {
            UISprite mContentWidget = gameObject.GetComponent<UISprite>();
            // Fades the dragged copy to alpha 0 over 0.3 s, then destroys it.
            DOTween.To(() => mContentWidget.alpha, a => mContentWidget.alpha = a, 0.0f, 0.3f).SetEase(DG.Tweening.Ease.Linear).OnComplete(() =>
            {

                NGUITools.Destroy(this.gameObject);
            });

        }


        OnDragDropEnd();
    }
}
