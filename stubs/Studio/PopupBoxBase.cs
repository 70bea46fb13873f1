// Stand-in for the studio's PopupBoxBase (the studio's shared library, not shipped with the project): a popup that
// shows with a scale (and alpha) tween or with its own Animator, counts the popups on screen, and hides with the
// reverse before it is deactivated or destroyed. Hooks: SuperAwake/SuperStart (from Awake/Start), OnBeginShow,
// OnShowedOver, OnBeginHide, OnHidedOver.
using DG.Tweening;
using UnityEngine;

public class PopupBoxBase : MonoBehaviour
{
    public enum PopupMode
    {
        None,                   // shown and hidden at once (next frame)
        ScaleOutback,           // scales in from zero with an out-back ease, out to zero
        ScaleOutbackWithAlpha,  // the same, fading the widget/panel alpha too
        PopupByAnimation,       // the prefab's Animator plays the animations; the box waits for them
    }

    public const float ShowTime = 0.3f;
    public const float HideTime = 0.2f;

    /// <summary>Popups shown and not hidden yet.</summary>
    public static int PopupCount;

    protected bool mIsShowed;
    protected bool mIsHiding;
    protected PopupMode mPopupMode = PopupMode.None;
    Vector3 mOriginScale = Vector3.one;
    bool mScaleSaved;

    static PopupBoxBase() { EngineLoop.Resetting += () => PopupCount = 0; }

    public bool IsShowed { get { return mIsShowed; } }

    void Awake()
    {
        SaveScale();
        SuperAwake();
    }

    void Start() { SuperStart(); }

    void OnDestroy()
    {
        DOTween.Kill(this);
        if (mIsShowed) { mIsShowed = false; --PopupCount; }
    }

    protected virtual void SuperAwake() { }
    protected virtual void SuperStart() { }
    protected virtual void OnBeginShow() { }
    protected virtual void OnShowedOver() { }
    protected virtual void OnBeginHide() { }
    protected virtual void OnHidedOver() { }

    public void Show() { Show(0f, null, PopupMode.PopupByAnimation); }
    public void Show(ED_Void onShowed, PopupMode mode = PopupMode.PopupByAnimation) { Show(0f, onShowed, mode); }

    /// <summary>Activates the box; after delay its show animation runs, then OnShowedOver and onShowed.</summary>
    public void Show(float delay, ED_Void onShowed, PopupMode mode = PopupMode.PopupByAnimation)
    {
        DOTween.Kill(this);
        mIsHiding = false;
        mPopupMode = mode;
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        SaveScale();
        if (!mIsShowed) { mIsShowed = true; ++PopupCount; }
        OnBeginShow();

        Sequence seq = DOTween.Sequence().SetId(this);
        if (IsScaleMode(mode)) transform.localScale = Vector3.zero;
        UIRect rect = mode == PopupMode.ScaleOutbackWithAlpha ? GetComponent<UIRect>() : null;
        if (rect != null) rect.alpha = 0f;
        if (delay > 0f) seq.AppendInterval(delay);
        if (IsScaleMode(mode))
        {
            seq.Append(transform.DOScale(mOriginScale, ShowTime).SetEase(Ease.OutBack));
            if (rect != null) seq.Join(DOTween.To(() => rect.alpha, a => rect.alpha = a, 1f, ShowTime));
        }
        else if (mode == PopupMode.PopupByAnimation) seq.AppendInterval(ShowTime);
        seq.AppendCallback(() =>
        {
            if (this == null) return;
            OnShowedOver();
            if (onShowed != null) onShowed();
        });
    }

    /// <summary>
    /// Runs OnBeginHide, the reverse of the show animation, then OnHidedOver and onHided; the box is then destroyed
    /// (destroy) or deactivated.
    /// </summary>
    public void Hide(ED_Void onHided = null, bool destroy = false)
    {
        if (mIsHiding) return;
        mIsHiding = true;
        DOTween.Kill(this);
        OnBeginHide();

        Sequence seq = DOTween.Sequence().SetId(this);
        if (IsScaleMode(mPopupMode))
        {
            seq.Append(transform.DOScale(Vector3.zero, HideTime).SetEase(Ease.InSine));
            UIRect rect = mPopupMode == PopupMode.ScaleOutbackWithAlpha ? GetComponent<UIRect>() : null;
            if (rect != null) seq.Join(DOTween.To(() => rect.alpha, a => rect.alpha = a, 0f, HideTime));
        }
        else if (mPopupMode == PopupMode.PopupByAnimation) seq.AppendInterval(HideTime);
        seq.AppendCallback(() =>
        {
            if (this == null) return;
            mIsHiding = false;
            if (mIsShowed) { mIsShowed = false; --PopupCount; }
            OnHidedOver();
            if (onHided != null) onHided();
            if (this == null) return;
            if (destroy) Destroy(gameObject);
            else
            {
                if (IsScaleMode(mPopupMode)) transform.localScale = mOriginScale;
                gameObject.SetActive(false);
            }
        });
    }

    static bool IsScaleMode(PopupMode mode) { return mode == PopupMode.ScaleOutback || mode == PopupMode.ScaleOutbackWithAlpha; }

    void SaveScale()
    {
        if (mScaleSaved) return;
        mScaleSaved = true;
        mOriginScale = transform.localScale;
    }
}
