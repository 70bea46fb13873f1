/*
 * Drives a cream tool that the player drags across the cake to paint cream onto a CandyCanvas.
 * When a drag starts, a copy of the tool is made and follows the touch while the original is
 * hidden. Each move paints at the copy's "collision" child and plays or stops a sound and a
 * particle depending on whether paint landed. On release, the canvas result is copied into a
 * Texture2D and stored, the copy tweens back and is destroyed, the original reappears, and the
 * shared P917SpreadDollCake step is told the stroke ended. Start must run before any drag, because
 * it looks up the canvas, texture and step script.
 */
using DG.Tweening;
using UnityEngine;

public class P917CreamDrag : UIDragDropItem
{
    private P917SpreadDollCake p917Script;
    private GameObject oldObject;
    private GameObject cloneObject;
    private GameObject collisionGo;
    private CandyCanvas mCanvas;
    private UITexture mUiTexture;
    private ParticleSystem particle;

    protected override void Start()
    {
        base.Start();
        // The "collision" child is the point where paint is applied, and it becomes the parent of
        // the cream particle.
        collisionGo = WJUtils.FindGameObjectByName(gameObject, "collision");
        // This is the same "cream" object under bgPanel that P917SpreadDollCake.InitCake sets up,
        // so the step and every drag tool paint on one canvas.
        mCanvas = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cream")
            .GetComponent<CandyCanvas>();
        mUiTexture = mCanvas.gameObject.GetComponent<UITexture>();
        p917Script = GameObject.Find("PBase").GetComponent<P917SpreadDollCake>();
    }

    void OnClick()
    {
        // The lock check is the whole effect of a click; nothing else follows whether it returns
        // true or false.
        if (CandyUtils.CheckItemLock(gameObject))
        {
            return;
        }
    }

    public override void StartDragging()
    {
        if (!interactable)
            return;

        if (!mDragging)
        {
            // A locked tool cancels the touch and clears its click notification, so neither a drag
            // nor a click comes out of this press.
            if (CandyUtils.CheckItemLock(gameObject))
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
                // The press is handed from the original to the clone, so the original is marked as
                // no longer pressed.
                mPressed = false;

                // The clone goes under the same parent with the original's local position,
                // rotation and scale, so it appears exactly on top of it.
                GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
                clone.transform.localPosition = transform.localPosition;
                clone.transform.localRotation = transform.localRotation;
                clone.transform.localScale = transform.localScale;

                UIButtonColor uIButtonColor = clone.GetComponent<UIButtonColor>();
                if (uIButtonColor != null)
                {
                    uIButtonColor.defaultColor = GetComponent<UIButtonColor>().defaultColor;
                }

                // The touch is re-pointed to the clone so that later drag and release events reach
                // the clone instead of the original.
                if (mTouch != null && mTouch.pressed == gameObject)
                {
                    mTouch.current = clone;
                    mTouch.pressed = clone;
                    mTouch.dragged = clone;
                    mTouch.last = clone;
                }

                // The clone's Start is called directly so its canvas and script lookups exist in
                // this frame. OnClone must come before OnDragDropStart, because it sets
                // cloneObject, whose saved scale OnDragDropStart reads.
                P917CreamDrag p917CreamDrag = clone.GetComponent<P917CreamDrag>();
                p917CreamDrag.mTouch = mTouch;
                p917CreamDrag.mPressed = true;
                p917CreamDrag.mDragging = true;
                p917CreamDrag.Start();
                p917CreamDrag.OnClone(gameObject);
                p917CreamDrag.OnDragDropStart();
                p917CreamDrag.name = gameObject.name + "(clone)";

                if (UICamera.currentTouch == null)
                {
                    UICamera.currentTouch = mTouch;
                }

                // The original gives up the touch and gets OnPress and OnHover false, so it
                // returns to its unpressed look.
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
        // The clone's position and scale are saved before any tween runs. Release moves back to
        // this position, and drag start scales from this size.
        cloneObject = gameObject;
        oldObject = original;
        DataManagerShortcuts.SaveCurrentPosition(cloneObject);
        DataManagerShortcuts.SaveCurrentLocalScale(cloneObject);
        original.SetActive(false);
        // Every child of the clone except "collision" is hidden, and its event delegate,
        // BoxCollider2D and LockObject are removed, so only the paint point stays active.
        for (int i = 0; i < cloneObject.transform.childCount; i++)
        {
            Transform child = cloneObject.transform.GetChild(i);
            if (child.name != "collision")
            {
                child.gameObject.SetActive(false);
            }
        }

        Destroy(cloneObject.GetComponent<NGUIEventDelegate>());
        Destroy(cloneObject.GetComponent<BoxCollider2D>());
        Destroy(cloneObject.GetComponent<LockObject>());
    }

    protected override void OnDragDropStart()
    {
        transform.GetComponent<UIButton>().enabled = false;
        // Any running tween is killed before the pop-up scale starts. For example, a saved scale
        // of 1 grows to 1.05 over 0.1 s.
        transform.DOKill();
        transform.DOScale(
            1.05f * DataManagerShortcuts.GetSavedLocalScale(cloneObject),
            0.1f
        );

        // The item is added to draggedItems only once, even if drag start runs again.
        if (!draggedItems.Contains(this))
        {
            draggedItems.Add(this);
        }

        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = false;
        }
        // Only the first of button, collider or 2D collider that exists is disabled. Release
        // re-enables in the same order.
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

        // The old parent and root are kept, and the item moves under the drag-drop root when one
        // exists. Its z is set to 0.
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        if (UIDragDropRoot.root != null)
        {
            mTrans.parent = UIDragDropRoot.root;
        }

        Vector3 localPosition = mTrans.localPosition;
        localPosition.z = 0f;
        mTrans.localPosition = localPosition;

        // Position tweens and springs are disabled so they cannot pull the item away from the
        // touch.
        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null)
        {
            tp.enabled = false;
        }

        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null)
        {
            sp.enabled = false;
        }

        NGUITools.MarkParentAsChanged(gameObject);

        // The last character of the name is parsed as the cream number, so a name ending in 3
        // selects cream 3, and a name not ending in a digit makes int.Parse throw.
        int currentCreamNo = int.Parse(
            gameObject.name.Substring(gameObject.name.Length - 1));
        // The canvas target changes only when the cream differs from the last one used. For shape
        // 2 and cream 3 it loads ".../cream2_3" and clears the canvas; reusing the same cream
        // keeps the earlier paint.
        if (currentCreamNo != p917Script.mCurrentCreamNo)
        {
            p917Script.mCurrentCreamNo = int.Parse(
                gameObject.name.Substring(gameObject.name.Length - 1));
            mCanvas.SetTargetTexture(
                string.Format(
                    "UI/Game/CakegameStep/P917_SpreadDollCake/cream/cream{0}_{1}",
                    p917Script.mCurrentCakeShapeNo,
                    gameObject.name.Substring(gameObject.name.Length - 1)
                    )
            );
            mCanvas.Clear();
        }

        // The stroke begins at the paint point and the finger hint stops. A particle for the
        // current cream is created under the paint point, then stopped until paint actually lands.
        mCanvas.BeginDraw(collisionGo.transform.position, Color.red, Vector3.one);
        p917Script.StopFingerMoveTip();
        particle = WJUtils.InstantiatePrefab(
            "Particles/P917_creamtools" + p917Script.mCurrentCreamNo,
            collisionGo
        ).GetComponent<ParticleSystem>();
        CandyUtils.ResetTransform(particle.gameObject);
        particle.Stop();
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        // The item follows the touch's screen position converted to world space; the delta
        // argument is not used.
        mTrans.position = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);

        // DrawPoint reports whether paint landed. The sound starts only then, and only if it is
        // not already playing, so it is not restarted every move.
        bool paint = mCanvas.DrawPoint(
            collisionGo.transform.position,
            Color.red,
            Vector3.one
        );
        if (paint && !Common.IsPlaySoundEffect("P001:sfx_19"))
        {
            Common.PlaySoundEffect("P001:sfx_19");
        }
        // The particle plays while paint lands and stops as soon as a move paints nothing.
        if (particle)
        {
            if (paint && !particle.isPlaying)
            {
                particle.Play();
            }
            else if (!paint)
            {
                particle.Stop();
            }
        }
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        UIDragScrollView[] componentsInChildren = GetComponentsInChildren<UIDragScrollView>();
        foreach (UIDragScrollView uIDragScrollView in componentsInChildren)
        {
            uIDragScrollView.scrollView = null;
        }

        // The stroke is closed, then a Texture2D sized like the material's _MainTex receives the
        // canvas result and is stored by CakeBase under index 0.
        mCanvas.EndDraw();
        Texture drawRender = mUiTexture.material.GetTexture("_MainTex");
        Texture2D result = new Texture2D(
            drawRender.width,
            drawRender.height
        );
        mCanvas.SaveResultToTexture(ref result);
        CakeBase.SaveP917CreamTexture(ref result, 0);
        if (particle)
        {
            particle.Stop();
        }

        if (cloneOnDrag)
        {
            // The clone returns to its saved position over 0.5 s. When the tween completes, the
            // same input component is re-enabled, the scroll view is re-enabled by a short Invoke,
            // the original is shown again and the clone is destroyed.
            cloneObject.transform
                .DOMove(DataManagerShortcuts.GetSavedPositon(cloneObject), 0.5f)
                .OnComplete(delegate
                {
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

                    if (mDragScrollView != null)
                    {
                        Invoke("EnableDragScrollView", 0.001f);
                    }
                    oldObject.SetActive(true);
                    NGUITools.Destroy(cloneObject);
                });
        }
        // OnDragDropEnd and the step's completion check run at once, without waiting for the
        // return tween to finish.
        OnDragDropEnd();

        p917Script.OnDrawEnd();
    }
}
