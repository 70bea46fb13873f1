// Stand-in for the studio's DirtyObject base (not shipped with the project): Dirty() asks for one
// OnDoRefresh at the end of the next frame; a new object refreshes once after its first Update.
using UnityEngine;

public class DirtyObject : MonoBehaviour
{
    bool mDirty = true;

    public bool IsDirty { get { return mDirty; } }

    public void Dirty() { mDirty = true; }

    protected void LateUpdate()
    {
        if (!mDirty) return;
        mDirty = false;
        OnDoRefresh();
    }

    protected virtual void OnDoRefresh() { }
}
