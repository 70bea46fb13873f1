using UnityEngine;
using DG.Tweening;

/// <summary>
/// The home screen's toolbar: slides out of the screen (by outOffset) and back. Its info button
/// opens the info dialog.
/// </summary>
public class HomeToolbar : MonoBehaviour
{
    public Vector3 outOffset = new Vector3(0f, -300f, 0f);
    public float moveTime = 0.3f;
    public bool IsIn { get; private set; } = true;
    Vector3 mInPos;
    bool mSaved;

    void Awake()
    {
        Save();
        WJUtils.FindGameObjectByNameInAllChildren(gameObject, "ButtonInfo").AddComponent<NGUIEventDelegate>().OnSingleClick += OnInfoClick;
    }

    public void MoveIn() { Move(true); }
    public void MoveOut() { Move(false); }

    void OnInfoClick(NGUIEventDelegate sender)
    {
        // The dialog opens once: not again while a popup is on screen.
        if (PopupBoxBase.PopupCount == 0 && WJUtils.CanClick("info", 1f))
        {
            Common.PlaySoundEffect("Common:01");
            InfoDialog.ShowDialog();
        }
    }

    void Move(bool moveIn)
    {
        Save();
        IsIn = moveIn;
        transform.DOKill();
        transform.DOLocalMove(moveIn ? mInPos : mInPos + outOffset, moveTime);
    }

    void Save()
    {
        if (mSaved) return;
        mSaved = true;
        mInPos = transform.localPosition;
    }
}
