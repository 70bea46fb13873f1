// Stand-in for the studio's WJApplication base (not shipped with the project): the app object that
// survives scene loads and turns pause/resume into background/foreground callbacks.
using UnityEngine;

public enum MoreGameEvent { Show, Selected, Close }

public class WJApplication : MonoBehaviour
{
    protected void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SuperOnAwake();
    }

    protected virtual void SuperOnAwake() { }

    protected void OnApplicationPause(bool paused)
    {
        if (paused) ApplicationDidEnterBackground();
        else ApplicationWillEnterForeground();
    }

    public virtual void ApplicationDidEnterBackground() { }
    public virtual void ApplicationWillEnterForeground() { }
    public virtual void OnMoreGameEvent(MoreGameEvent e) { }
}
