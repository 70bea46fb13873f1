// NGUI's plain stand-in (plug-in not shipped here): buttons keep their settings; UIButton runs its onClick EventDelegates on OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color disabledColor = Color.grey;
    bool mHasDefault;
    Color mDefaultColor = Color.white;

    protected GameObject target { get { return tweenTarget != null ? tweenTarget : gameObject; } }

    /// <summary>The colour the target has in its normal state (read from its widget the first time).</summary>
    public Color defaultColor
    {
        get
        {
            if (!mHasDefault)
            {
                UIWidget w = target.GetComponent<UIWidget>();
                if (w != null) mDefaultColor = w.color;
                mHasDefault = true;
            }
            return mDefaultColor;
        }
        set { mDefaultColor = value; mHasDefault = true; }
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    string mNormalSprite;

    static UIButton() { EngineLoop.Resetting += () => current = null; }

    UISprite targetSprite { get { return target.GetComponent<UISprite>(); } }

    /// <summary>The sprite shown in the normal state; setting it shows it at once unless the button is disabled.</summary>
    public string normalSprite
    {
        get
        {
            if (mNormalSprite == null) { UISprite sp = targetSprite; if (sp != null) mNormalSprite = sp.spriteName; }
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            UISprite sp = targetSprite;
            if (sp != null && isEnabled) sp.spriteName = value;
        }
    }

    /// <summary>Enabled and its collider (if any) enabled; setting it switches the collider, or the component when there is none.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider2D c2 = GetComponent<Collider2D>();
            if (c2 != null) return c2.enabled;
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            Collider2D c2 = GetComponent<Collider2D>();
            Collider c = GetComponent<Collider>();
            if (c2 != null) c2.enabled = value;
            else if (c != null) c.enabled = value;
            else enabled = value;
        }
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
}
