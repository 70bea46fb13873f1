/*
 * Lets a shelf item be dragged onto the doll. A drag that starts inside scrollCollider clones the
 * item, hides the original and hands the touch over to the copy, which then follows the finger in
 * world space. On release, a drop over scrollBackTouchCollider destroys the copy and shows the
 * original again; a drop anywhere else passes both to ChooseItem on the PBase P915MakeDoll. Scene
 * touch is switched off when the drag begins and back on either by the return path or at the end
 * of ChooseItem's animation.
 */
using UnityEngine;
using DG.Tweening;

public class P915DragDropItem : UIDragDropItem
{
    /// <summary>
    /// When set, a drag may only begin at a touch point that lies inside this collider.
    /// </summary>
    public BoxCollider2D      scrollCollider;
    private P915MakeDoll      p915Script;
    /// <summary>
    /// Set only on the clone, by OnClone: oldObject is the hidden shelf item and cloneObject is
    /// this copy. Both are read on release.
    /// </summary>
    private GameObject        oldObject;
    private GameObject        cloneObject;
    /// <summary>
    /// On release, a touch point inside this collider sends the copy back instead of choosing the
    /// item.
    /// </summary>
    public BoxCollider2D scrollBackTouchCollider;

    /// <summary>
    /// Also called directly on a freshly made clone in StartDragging, so the clone finds PBase and
    /// runs the base setup before its drag begins.
    /// </summary>
    protected override void Start ()
    {
        base.Start ();
        p915Script = GameObject.Find ("PBase").GetComponent <P915MakeDoll> ();
    }

    public override void StartDragging ()
    {
        if (!interactable) {			
            return;
        }
        // The touch position is converted to a world point and tested against scrollCollider. A
        // touch outside it never starts a drag.
        if (scrollCollider) {
            Vector3 worldPoint = UICamera.mainCamera.ScreenToWorldPoint (UICamera.currentTouch.pos);
            if (!scrollCollider.OverlapPoint (worldPoint)) {
                return;
            }
        }
        if (!mDragging) {			
            // A locked item cancels the pending click and ends the current touch instead of
            // dragging.
            if (CandyUtils.CheckItemLock (gameObject)) {				
                if (mTouch!=null) {
                    mTouch.clickNotification = UICamera.ClickNotification.None;
                }
                CandyUtils.EndCurrentTouch ();
                return;
            }
            p915Script.SetSceneTouchEnable (false);
            // The original stays in place. The copy gets the same local position, rotation and
            // scale, and every touch reference that pointed at the original is moved to it, so
            // later move and release events reach the copy.
            if (cloneOnDrag) {
                mPressed = false;				
                GameObject clone = NGUITools.AddChild (transform.parent.gameObject, gameObject);
                clone.transform.localPosition = transform.localPosition;
                clone.transform.localRotation = transform.localRotation;
                clone.transform.localScale = transform.localScale;								
                if (mTouch != null && mTouch.pressed == gameObject) {
                    mTouch.current = clone;
                    mTouch.pressed = clone;
                    mTouch.dragged = clone;
                    mTouch.last = clone;
                }				
                P915DragDropItem item = clone.GetComponent<P915DragDropItem> ();
                item.mTouch = mTouch;
                item.mPressed = true;
                item.mDragging = true;
                // Unity would only run the clone's Start before its next frame, so it is run here,
                // before OnClone and OnDragDropStart rely on its fields.
                item.Start ();
                item.OnClone (gameObject);
                item.OnDragDropStart ();			
                item.name = name + "(clone)";
                if (UICamera.currentTouch == null) {
                    UICamera.currentTouch = mTouch;
                }				
                // The original gives up the touch and is told it is no longer pressed or hovered.
                mTouch = null;
                UICamera.Notify (gameObject, "OnPress", false);
                UICamera.Notify (gameObject, "OnHover", false);
                Common.PlaySoundEffect ("Common:01");
            } else {
                mDragging = true;
                OnDragDropStart ();
            }
        }
    }

    protected override void OnClone (GameObject original)
    {
        // Runs on the clone. It hides the original, saves the copy's position and scale, and
        // removes the copy's correct marker, click delegate and lock component, so a click on the
        // copy no longer reaches OnItemClick.
        cloneObject = gameObject;
        oldObject = original;
        oldObject.SetActive (false);
        DataManagerShortcuts.SaveCurrentPosition (cloneObject);
        DataManagerShortcuts.SaveCurrentLocalScale (cloneObject);
        cloneObject.GetComponent<UIWidget> ().ResizeCollider ();
        Destroy (WJUtils.FindGameObjectByName (cloneObject, "correct"));
        Destroy (cloneObject.GetComponent<NGUIEventDelegate> ());
        Destroy (cloneObject.GetComponent<LockObject> ());
    }

    protected override void OnDragDropStart ()
    {		
        // Stops any DOTween tweens first, then disables interaction, reparents under
        // UIDragDropRoot when one exists, sets local z to 0 and stops position tweens and springs.
        this.transform.DOKill ();
        if (!draggedItems.Contains (this)) {			
            draggedItems.Add (this);
        }
        if (mDragScrollView != null) {			
            mDragScrollView.enabled = false;
        }
        if (mButton != null) {			
            mButton.isEnabled = false;
        } else if (mCollider != null) {			
            mCollider.enabled = false;
        } else if (mCollider2D != null) {			
            mCollider2D.enabled = false;
        }
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot> (mParent);
        if (UIDragDropRoot.root != null) {			
            mTrans.parent = UIDragDropRoot.root;
        }
        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;
        TweenPosition tweenPos = GetComponent <TweenPosition> ();
        if (tweenPos != null) {			
            tweenPos.enabled = false;
        }		
        SpringPosition sp = GetComponent <SpringPosition> ();
        if (sp != null) {			
            sp.enabled = false;
        }		
        NGUITools.MarkParentAsChanged (gameObject);
    }
	
    protected override void OnDragDropMove (Vector2 delta)
    {
        // The delta is ignored: each move places the item directly at the touch's world point.
        mTrans.position = UICamera.mainCamera.ScreenToWorldPoint (UICamera.currentTouch.pos);
    }

    protected override void OnDragDropRelease (GameObject surface)
    {
        // Every child UIDragScrollView is detached from its scroll view.
        UIDragScrollView[] selfs = GetComponentsInChildren<UIDragScrollView>();
        foreach (UIDragScrollView self in selfs) {            
            self.scrollView = null;
        }
        if (cloneOnDrag) {			
            if (mButton != null) {			
                mButton.isEnabled = true;
            } else if (mCollider != null) {			
                mCollider.enabled = true;
            } else if (mCollider2D != null) {			
                mCollider2D.enabled = true;
            }
            if (mDragScrollView != null) {
                Invoke ("EnableDragScrollView", 0.001f);
            }            
        }
        if (scrollBackTouchCollider.OverlapPoint(UICamera.mainCamera.ScreenToWorldPoint (UICamera.currentTouch.pos))) {
            Destroy (cloneObject);
            oldObject.SetActive (true);
            p915Script.SetSceneTouchEnable (true);
        } else {
            // The item number is the last character of the original's name, so "item5" gives 5.
            string no = oldObject.name;
            int itemNo = int.Parse (no.Substring (no.Length - 1));
            p915Script.ChooseItem (itemNo, cloneObject, oldObject);
        }
        OnDragDropEnd ();
    }
}
