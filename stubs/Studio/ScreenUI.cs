// Stand-in for the studio's screen furniture PopupMenu, LBSnapshot and
// TransparentBackgroundScreenshotRecorder (the studio's shared library, not shipped with the project).
using System.IO;
using UnityEngine;

/// <summary>The in-game menu: its buttons raise OnClickGoHome and OnClickTakePhoto.</summary>
public class PopupMenu : MonoBehaviour
{
    public delegate void EventClick();
    public event EventClick OnClickGoHome;
    public event EventClick OnClickTakePhoto;

    /// <summary>What the home button calls.</summary>
    public void ClickGoHome() { if (OnClickGoHome != null) OnClickGoHome(); }
    /// <summary>What the camera button calls.</summary>
    public void ClickTakePhoto() { if (OnClickTakePhoto != null) OnClickTakePhoto(); }
}

/// <summary>
/// Shows a taken picture in the page's snapshot view (the object "Snapshot" under "UI Root", made by PBase and kept
/// hidden until now) and hides it when the view's close button is clicked; Current is made on first use.
/// </summary>
public class LBSnapshot : MonoBehaviour
{
    static LBSnapshot sCurrent;
    public Texture2D texture;

    public static LBSnapshot Current
    {
        get
        {
            if (sCurrent == null) sCurrent = new GameObject("LBSnapshot").AddComponent<LBSnapshot>();
            return sCurrent;
        }
    }

    public void ShowSnapshot(Texture2D tex)
    {
        texture = tex;
        GameObject root = GameObject.Find("UI Root");
        Transform view = root != null ? root.transform.Find("Snapshot") : null;
        if (view != null)
        {
            view.gameObject.SetActive(true);
            UITexture ui = view.GetComponentInChildren<UITexture>();
            if (ui != null) ui.mainTexture = tex;
            // Its close button hides the view again (after the page's own handler).
            Snapshot snapshot = view.GetComponent<Snapshot>();
            if (snapshot != null) { snapshot.OnClickClose -= Hide; snapshot.OnClickClose += Hide; }
        }
        Debug.Log("LBSnapshot: showing a " + (tex != null ? tex.width + "x" + tex.height : "null") + " picture");
    }

    void Hide()
    {
        GameObject root = GameObject.Find("UI Root");
        Transform view = root != null ? root.transform.Find("Snapshot") : null;
        if (view != null) view.gameObject.SetActive(false);
    }
}

/// <summary>Captures what its camera sees into a picture saved as persistentDataPath/fileName.png.</summary>
public class TransparentBackgroundScreenshotRecorder : MonoBehaviour
{
    public string fileName = "screenshot";
    public Texture2D lastTexture;

    public void CaptureScreen()
    {
        Camera cam = GetComponent<Camera>();
        RenderTexture rt = cam != null ? cam.targetTexture : null;
        int w = rt != null ? rt.width : Screen.width, h = rt != null ? rt.height : Screen.height;
        lastTexture = new Texture2D(Mathf.Max(w, 1), Mathf.Max(h, 1));
        lastTexture.name = fileName;
        string path = Path.Combine(Application.persistentDataPath, fileName + ".png");
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(path, lastTexture.EncodeToPNG());
        Debug.Log("TransparentBackgroundScreenshotRecorder: captured " + lastTexture.width + "x" + lastTexture.height + " to " + path);
    }
}
