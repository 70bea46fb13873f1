/*
 * Places a picker item on the current step of the P009Paster found on PBase. A tap places the item
 * through OnClick. A drag goes through StartDragging, OnClone, OnDragDropStart, OnDragDropMove and
 * OnDragDropRelease. Both paths build a stripped copy and, per step, either pass its sprite to a
 * fixed target and fade it out (Bg, Cake, Frame) or keep it under pasterLayer as an editable
 * sticker (Paste). Scene touch is switched off while a placement animates and switched back on
 * when its last callback runs.
 */
using UnityEngine;
using DG.Tweening;

public class P009DragDrop : UIDragDropItem
{
    /// <summary>
    /// Optional; when set, a drag may begin only if the touch's world point lies inside this
    /// collider, so drags that start outside it are ignored.
    /// </summary>
    public BoxCollider2D scrollCollider;
    /// <summary>
    /// Drop zone tested on release. In the Bg step its UISprite is the one whose sprite name is
    /// replaced, and its transform gives the target position and scale for Bg and Paste.
    /// </summary>
    public BoxCollider2D destCollider;

    /// <summary>
    /// Looked up on the object named PBase in Start; every lock-free step check, SetCorrect call
    /// and touch toggle goes through it.
    /// </summary>
    private P009Paster p009Script;
    /// <summary>
    /// Set only on a drag clone, by OnClone: oldObject is the picker item it was copied from,
    /// cloneObject is the clone itself.
    /// </summary>
    private GameObject oldObject;
    private GameObject cloneObject;

    protected override void Start()
    {
        // StartDragging also calls Start on each fresh clone, so the clone finds PBase before its
        // own OnClone and release code use p009Script.
        base.Start();
        p009Script = GameObject.Find("PBase").GetComponent<P009Paster>();
    }

    void OnClick()
    {
        // Locked items and items p009Script reports as already chosen are ignored, so nothing is
        // copied and touch is left as it was.
        if (CandyUtils.CheckItemLock(gameObject))
        {
            return;
        }

        if (p009Script.IsChoose(gameObject))
        {
            return;
        }

        // The copy is parented under dragDropPanel in bgPanel and set to the item's world position
        // and scale, so it starts exactly over the original.
        GameObject dragDropPanel = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "dragDropPanel");

        GameObject cloneGo = NGUITools.AddChild(dragDropPanel, gameObject);
        cloneGo.transform.position = gameObject.transform.position;
        cloneGo.transform.localScale = gameObject.transform.localScale; 
        // Children are hidden and the event, lock and button-scale components are removed, so the
        // copy shows only its own sprite and does not react like a picker item.
        for (int i=0;i<cloneGo.transform.childCount;i++)
        {
            Transform trans = cloneGo.transform.GetChild(i);
            trans.gameObject.SetActive(false);
        }
        Destroy(cloneGo.GetComponent<NGUIEventDelegate>());
        Destroy(cloneGo.GetComponent<LockObject>());
        Destroy(cloneGo.GetComponent<UIButtonScale>());

        // Scene touch stays off until the tween's completion callback turns it back on; each
        // placing branch below does that, and Particle and default turn it back on at once.
        p009Script.SetSceneTouchEnable(false);

        // Each step decides where the copy goes and what it leaves behind; the animation runs
        // while SetCorrect, where used, is called straight away.
        switch (p009Script.mCurrentStep)
        {
            case P009Paster.P009Step.Bg:
                // The copy shrinks to 0.7 of the target's scale while jumping there over 0.5 s; a
                // target scale of (2,2,1) ends as (1.4,1.4,0.7).
                cloneGo.transform.DOScale(destCollider.transform.localScale * 0.7f, 0.5f);
                cloneGo.transform.DOJump(destCollider.transform.position, 0.5f, 1, 0.5f).OnComplete(() =>
                {
                    Common.PlaySoundEffect("P009:sfx_02");
                    // On landing, the background widget takes the item's sprite name and full
                    // alpha, so the choice stays visible after the copy fades out over 0.2 s and
                    // is destroyed.
                    destCollider.gameObject.GetComponent<UISprite>().spriteName = gameObject.GetComponent<UISprite>().spriteName;
                    destCollider.gameObject.GetComponent<UISprite>().alpha = 1;
                    UISprite sprite = cloneGo.GetComponent<UISprite>();
                    CandyUtils.ShowParticles("Particles/P009_change", destCollider.gameObject, -1, true);
                    DOTween.ToAlpha(() => sprite.GetComponent<UISprite>().color, x => sprite.GetComponent<UISprite>().color = x, 0, 0.2f).OnComplete(
                       () =>
                       {
                           NGUITools.Destroy(cloneGo);
                           p009Script.ShowNextBtn();
                           p009Script.SetSceneTouchEnable(true);
                       });
                });

                p009Script.SetCorrect(gameObject.transform.parent.gameObject, gameObject);
                break;
            case P009Paster.P009Step.Cake:
                p009Script.SetCorrect(gameObject.transform.parent.gameObject, gameObject);
                // cakePos is hidden and reset to zero position and rotation and unit scale before
                // the tween reads it, so any earlier move, turn or resize of the cake is discarded
                // and the copy animates to a scale of one.
                GameObject cakePos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cakePos");
                cakePos.SetActive(false);
                cakePos.transform.localPosition = Vector3.zero;
                cakePos.transform.localEulerAngles = Vector3.zero;
                cakePos.transform.localScale = Vector3.one;
                cloneGo.transform.DOScale(cakePos.transform.localScale, 0.5f);
                cloneGo.transform.DOMove(cakePos.transform.position, 0.5f).OnComplete(() =>
                {
                    Common.PlaySoundEffect("P009:sfx_02");
                    // The cake uses UI2DSprite, so the Sprite asset itself is copied across rather
                    // than a sprite name.
                    cakePos.gameObject.GetComponent<UI2DSprite>().sprite2D = cloneGo.GetComponent<UI2DSprite>().sprite2D;
                    cakePos.SetActive(true);
                    UI2DSprite sprite = cloneGo.GetComponent<UI2DSprite>();
                    CandyUtils.ShowParticles("Particles/P009_change", cakePos, -1, true);
                    DOTween.ToAlpha(() => sprite.GetComponent<UI2DSprite>().color, x => sprite.GetComponent<UI2DSprite>().color = x, 0, 0.2f).OnComplete(
                       () =>
                       {
                           NGUITools.Destroy(cloneGo);
                           p009Script.ShowNextBtn();
                           p009Script.SetSceneTouchEnable(true);
                           // Once touch is back on, CreateP009RotateScaleBox is called on cakePos
                           // with false.
                           P009RotateAndScaleBox.CreateP009RotateScaleBox(cakePos, false);
                       });
                    // Plays as soon as the copy lands, not after the fade.
                    Common.PlaySoundEffect("Common:putdown");
                });
                break;
            case P009Paster.P009Step.Frame:
                // The frame object is found by name, the copy jumps to it at its unchanged scale,
                // and on landing the frame takes the item's sprite name and is made active.
                GameObject frameObj = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "frame");
                cloneGo.transform.DOScale(frameObj.transform.localScale * 1f, 0.5f);
                cloneGo.transform.DOJump(frameObj.transform.position, 0.5f, 1, 0.5f).OnComplete(() =>
                {
                    frameObj.GetComponent<UISprite>().spriteName = gameObject.GetComponent<UISprite>().spriteName;
                    frameObj.SetActive(true);
                    UISprite sprite = cloneGo.GetComponent<UISprite>();
                    Common.PlaySoundEffect("P009:sfx_02");
                    CandyUtils.ShowParticles("Particles/P009_change", frameObj, -1, true);
                    DOTween.ToAlpha(() => sprite.GetComponent<UISprite>().color, x => sprite.GetComponent<UISprite>().color = x, 0, 0.2f).OnComplete(
                       () =>
                       {
                           NGUITools.Destroy(cloneGo);
                           p009Script.ShowNextBtn();
                           p009Script.SetSceneTouchEnable(true);
                       });
                    Common.PlaySoundEffect("Common:putdown");
                });
                p009Script.SetCorrect(gameObject.transform.parent.gameObject, gameObject);
                break;
            case P009Paster.P009Step.Paste:
                // Tapping clears the item's new marker: PlayerPrefs key "is" + name + "New" is set
                // to 0, so an object named star1 writes isstar1New = 0.
                Transform newNode = gameObject.transform.Find("new");
                if (newNode != null)
                {
                    string resName = this.name;
                    PlayerPrefs.SetInt("is" + resName + "New", 0);
                    newNode.gameObject.SetActive(false);
                }
                cloneGo.transform.DOScale(destCollider.transform.localScale * 1f, 0.5f);
                cloneGo.transform.DOJump(destCollider.transform.position, 0.5f, 1, 0.5f).OnComplete(() =>
                {
                    Common.PlaySoundEffect("P009:sfx_02");
                    // Unlike the other steps the copy is kept: it moves under pasterLayer and
                    // loses its drag and scroll components so it no longer acts as a picker item.
                    cloneGo.transform.parent = GameObject.Find("bgPanel/makeLayer/pasterLayer").transform;
                    NGUITools.MarkParentAsChanged(cloneGo);
                    Destroy(cloneGo.GetComponent<P009DragDrop>());
                    Destroy(cloneGo.GetComponent<UIDragScrollView>());
                    // Any existing rotate/scale box is removed before one is created on the copy,
                    // and later touches on the copy are routed to OnCloneItemTouchBegin.
                    p009Script.RemoveRotateScaleBox(false);
                    P009RotateAndScaleBox.CreateP009RotateScaleBox(cloneGo, true);
                    cloneGo.AddComponent<NGUIEventDelegate>().OnTouchBegin += p009Script.OnCloneItemTouchBegin;
                    p009Script.ShowNextBtn();
                    p009Script.SetSceneTouchEnable(true);
                    Common.PlaySoundEffect("Common:putdown");
                });
                break;
            case P009Paster.P009Step.Particle:
            // Particle and any step not listed place nothing; the copy is destroyed at once and
            // touch is restored.
            default:
                NGUITools.Destroy(cloneGo);
                p009Script.SetSceneTouchEnable(true);
                break;
        }
        // Plays for every step, right after the branch has started its animation.
        Common.PlaySoundEffect("Common:01");
    }

    public override void StartDragging()
    {
        // A drag is refused when the item is not interactable, when the touch starts outside
        // scrollCollider, when it is locked, or when it is already chosen.
        if (!interactable) return;

        if (scrollCollider)
        {
            Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            if (!scrollCollider.OverlapPoint(pos))
                return;
        }

        if (!mDragging)
        {
            if (CandyUtils.CheckItemLock(gameObject))
            {
                // Clearing clickNotification keeps the refused touch from also arriving as a
                // click, and EndCurrentTouch ends it.
                if (mTouch != null)
                {
                    mTouch.clickNotification = UICamera.ClickNotification.None;
                }
                CandyUtils.EndCurrentTouch();
                return;
            }

            if (p009Script.IsChoose(gameObject))
            {
                if (mTouch != null)
                {
                    mTouch.clickNotification = UICamera.ClickNotification.None;
                }
                CandyUtils.EndCurrentTouch();
                return;
            }

            if (cloneOnDrag)
            {
                // With cloneOnDrag the original stays in the picker and a copy under the same
                // parent takes over the drag; mPressed is cleared so the original stops handling
                // the touch.
                mPressed = false;
                GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
                clone.transform.localPosition = transform.localPosition;
                clone.transform.localRotation = transform.localRotation;
                clone.transform.localScale = transform.localScale;

                // Re-assign the touch event listener
                if (mTouch != null && mTouch.pressed == gameObject)
                {
                    // All four touch slots must point at the clone, otherwise the remaining drag
                    // and release events would still reach the original.
                    mTouch.current = clone;
                    mTouch.pressed = clone;
                    mTouch.dragged = clone;
                    mTouch.last = clone;
                }

                P009DragDrop item = clone.GetComponent<P009DragDrop>();
                // The clone inherits the touch and is marked pressed and dragging; then Start
                // finds PBase, OnClone records and strips it, and OnDragDropStart lifts it.
                // OnDragDropStart must come after OnClone because it reads cloneObject and the
                // scale OnClone saves.
                item.mTouch = mTouch;
                item.mPressed = true;
                item.mDragging = true;
                item.Start();

                item.OnClone(gameObject);

                item.OnDragDropStart();

                item.name = gameObject.name + "(clone)";
                if (UICamera.currentTouch == null) UICamera.currentTouch = mTouch;
                // The original gives up the touch and is told its press and hover have ended.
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

    protected override void OnClone(GameObject original)
    {
        // Runs on the clone, with the picker item passed as original.
        cloneObject = gameObject;
        oldObject = original;
        // Position and local scale are saved through DataManagerShortcuts; OnDragDropStart grows
        // the clone from the saved scale.
        DataManagerShortcuts.SaveCurrentPosition(cloneObject);
        DataManagerShortcuts.SaveCurrentLocalScale(cloneObject);
        // A centre pivot with a resized collider keeps the clone centred on the touch point where
        // OnDragDropMove puts it.
        cloneObject.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
        cloneObject.GetComponent<UIWidget>().ResizeCollider();
        for (int i = 0; i < cloneObject.transform.childCount; i++)
        {
            Transform trans = cloneObject.transform.GetChild(i);
            trans.gameObject.SetActive(false);
        }
        Destroy(cloneObject.GetComponent<NGUIEventDelegate>());
        Destroy(cloneObject.GetComponent<LockObject>());
        Destroy(cloneObject.GetComponent<UIButtonScale>());

        // Same new-marker clearing as a Paste tap, but keyed by the original's name.
        Transform newNode = original.transform.Find("new");
        if (newNode != null)
        {
            string resName = original.name;
            PlayerPrefs.SetInt("is" + resName + "New", 0);
            newNode.gameObject.SetActive(false);
        }
    }

    protected override void OnDragDropStart()
    {
        // Any running tween is killed, then the clone grows to 1.3 times its saved scale over 0.1
        // s; a saved scale of (1,1,1) becomes (1.3,1.3,1.3).
        transform.DOKill();

        transform.DOScale(1.3f * DataManagerShortcuts.GetSavedLocalScale(cloneObject), 0.1f);
       
        if (!draggedItems.Contains(this))
            draggedItems.Add(this);

        // Disable the drag scroll view script
        if (mDragScrollView != null)
            mDragScrollView.enabled = false;

        // Remove the collider -- it just gets in the way
        if (mButton != null) mButton.isEnabled = false;
        else if (mCollider != null) mCollider.enabled = false;
        else if (mCollider2D != null) mCollider2D.enabled = false;

        // The parent and UIRoot are recorded for the base class; when a UIDragDropRoot exists the
        // clone is moved under it.
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);

        if (UIDragDropRoot.root != null)
            mTrans.parent = UIDragDropRoot.root;

        // z is zeroed in the new parent's space.
        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;

        // Disable spring movements and constraints
        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null) tp.enabled = false;
        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null) sp.enabled = false;

        NGUITools.MarkParentAsChanged(gameObject);
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        // The clone snaps to the touch point's world position on each move rather than adding
        // delta, so it stays under the finger.
        mTrans.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        // Every UIDragScrollView under the dragged object loses its scroll view, so the dropped
        // piece no longer scrolls the picker.
        UIDragScrollView[] dragScrollViews = GetComponentsInChildren<UIDragScrollView>();
        foreach (UIDragScrollView uiDSV in dragScrollViews)
        {
            uiDSV.scrollView = null;
        }

        // Only the cloneOnDrag path is handled here; OnDragDropEnd runs last in every case.
        if (cloneOnDrag)
        {
            // Re-enable the collider
            if (mButton != null) mButton.isEnabled = true;
            else if (mCollider != null) mCollider.enabled = true;
            else if (mCollider2D != null) mCollider2D.enabled = true;

            // Let the scroll view know that it can use the dragged object again
            if (mDragScrollView != null)
                Invoke("EnableDragScrollView", 0.001f);

            oldObject.SetActive(true);
            bool overlap = false;
            // Only the release point is tested, using the clone's world position, which follows
            // the touch; with no destCollider every drop counts as a miss.
            if(destCollider && destCollider.OverlapPoint(mTrans.position))
            {
                overlap = true;
            }

            if(!overlap)
            {
                // Miss: the script is removed from the clone, then it fades out over 0.2 s through
                // whichever of UISprite or UI2DSprite it has, or is destroyed at once if it has
                // neither.
                Destroy(cloneObject.GetComponent<P009DragDrop>());

                UISprite sprite = cloneObject.GetComponent<UISprite>();
                if (sprite)
                {
                    DOTween.ToAlpha(() => sprite.GetComponent<UISprite>().color, x => sprite.GetComponent<UISprite>().color = x, 0, 0.2f).OnComplete(
                      () =>
                      {
                          NGUITools.Destroy(cloneObject);
                      });
                }
                else
                {
                    UI2DSprite sprite2D = cloneObject.GetComponent<UI2DSprite>();
                    if (sprite2D)
                    {
                        DOTween.ToAlpha(() => sprite2D.GetComponent<UI2DSprite>().color, x => sprite2D.GetComponent<UI2DSprite>().color = x, 0, 0.2f).OnComplete(() =>
                        {
                            NGUITools.Destroy(cloneObject);
                        });
                    }
                    else
                    {
                        NGUITools.Destroy(cloneObject);
                    }
                }
                
            }
            else
            {
                Destroy(cloneObject.GetComponent<P009DragDrop>());
                // Hit: the same step placements as OnClick, with DOMove instead of a jump, and
                // with SetCorrect given the original item rather than the clone.
                p009Script.SetSceneTouchEnable(false);
                switch (p009Script.mCurrentStep)
                {
                    case P009Paster.P009Step.Bg:
                        p009Script.SetCorrect(oldObject.transform.parent.gameObject, oldObject);
                        cloneObject.transform.DOScale(destCollider.transform.localScale * 0.7f, 0.5f);
                        cloneObject.transform.DOMove(destCollider.transform.position, 0.5f).OnComplete(() =>
                        {
                            destCollider.gameObject.GetComponent<UISprite>().spriteName = cloneObject.GetComponent<UISprite>().spriteName;
                            destCollider.gameObject.GetComponent<UISprite>().alpha = 1;
                            Common.PlaySoundEffect("P009:sfx_02");
                            UISprite sprite = cloneObject.GetComponent<UISprite>();
                            CandyUtils.ShowParticles("Particles/P009_change", destCollider.gameObject, -1, true);
                            DOTween.ToAlpha(() => sprite.GetComponent<UISprite>().color, x => sprite.GetComponent<UISprite>().color = x, 0, 0.2f).OnComplete(
                               () =>
                               {
                                   NGUITools.Destroy(cloneObject);
                                   p009Script.ShowNextBtn();
                                   p009Script.SetSceneTouchEnable(true);
                               });

                        });
                        break;
                    case P009Paster.P009Step.Cake:
                        p009Script.SetCorrect(oldObject.transform.parent.gameObject, oldObject);
                        GameObject cakePos = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cakePos");
                        // Same cakePos reset as the tap path, so the clone animates to unit scale
                        // at the reset position.
                        cakePos.SetActive(false);
                        cakePos.transform.localPosition = Vector3.zero;
                        cakePos.transform.localEulerAngles = Vector3.zero;
                        cakePos.transform.localScale = Vector3.one;
                        cloneObject.transform.DOScale(cakePos.transform.localScale, 0.5f);
                        cloneObject.transform.DOMove(cakePos.transform.position, 0.5f).OnComplete(() =>
                        {
                            cakePos.gameObject.GetComponent<UI2DSprite>().sprite2D = cloneObject.GetComponent<UI2DSprite>().sprite2D;
                            cakePos.SetActive(true);
                            UI2DSprite sprite = cloneObject.GetComponent<UI2DSprite>();
                            Common.PlaySoundEffect("P009:sfx_02");
                            CandyUtils.ShowParticles("Particles/P009_change", destCollider.gameObject, -1, true);
                            DOTween.ToAlpha(() => sprite.GetComponent<UI2DSprite>().color, x => sprite.GetComponent<UI2DSprite>().color = x, 0, 0.2f).OnComplete(
                               () =>
                               {
                                   NGUITools.Destroy(cloneObject);
                                   p009Script.ShowNextBtn();
                                   P009RotateAndScaleBox.CreateP009RotateScaleBox(cakePos, false);
                                   p009Script.SetSceneTouchEnable(true);
                               });
                        });
                        Common.PlaySoundEffect("Common:putdown");
                        break;
                    case P009Paster.P009Step.Frame:
                        GameObject frame = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "frame");
                        p009Script.SetCorrect(oldObject.transform.parent.gameObject, oldObject);
                        cloneObject.transform.DOScale(frame.transform.localScale * 1f, 0.5f);
                        cloneObject.transform.DOMove(frame.transform.position, 0.5f).OnComplete(() =>
                        {
                            Common.PlaySoundEffect("P009:sfx_02");
                            frame.GetComponent<UISprite>().spriteName = cloneObject.GetComponent<UISprite>().spriteName;
                            frame.SetActive(true);
                            UISprite sprite = cloneObject.GetComponent<UISprite>();
                            CandyUtils.ShowParticles("Particles/P009_change", destCollider.gameObject, -1, true);
                            DOTween.ToAlpha(() => sprite.GetComponent<UISprite>().color, x => sprite.GetComponent<UISprite>().color = x, 0, 0.2f).OnComplete(
                               () =>
                               {
                                   NGUITools.Destroy(cloneObject);
                                   p009Script.ShowNextBtn();
                                   p009Script.SetSceneTouchEnable(true);
                               });
                        });
                        Common.PlaySoundEffect("Common:putdown");
                        break;
                    case P009Paster.P009Step.Paste:
                        // Paste keeps the clone where it was dropped, with no move tween, and
                        // turns it into a sticker immediately.
                        Common.PlaySoundEffect("P009:sfx_02");
                        cloneObject.transform.parent = GameObject.Find("bgPanel/makeLayer/pasterLayer").transform;
                        NGUITools.MarkParentAsChanged(cloneObject);
                        Destroy(cloneObject.GetComponent<P009DragDrop>());
                        Destroy(cloneObject.GetComponent<UIDragScrollView>());
                        p009Script.RemoveRotateScaleBox(false);
                        P009RotateAndScaleBox.CreateP009RotateScaleBox(cloneObject, true);
                        cloneObject.AddComponent<NGUIEventDelegate>().OnTouchBegin += p009Script.OnCloneItemTouchBegin;
                        p009Script.ShowNextBtn();
                        p009Script.SetSceneTouchEnable(true);
                        Common.PlaySoundEffect("Common:putdown");
                        break;
                    case P009Paster.P009Step.Particle:
                    default:
                        // Nothing is placed; the clone is destroyed and touch restored straight
                        // away.
                        NGUITools.Destroy(cloneObject);
                        p009Script.SetSceneTouchEnable(true);
                        break;
                }
            }
        }
        OnDragDropEnd();
    }


}
