// The photo (job 11): a page's camera button, the capture and watermark, the snapshot view with its
// share, e-mail, album and close buttons, through the studio's service stand-ins.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using static SceneKit;

public class PhotoTests : EngineTest
{
    /// The snapshot view as its prefab holds it: the picture, and four buttons whose click runs
    /// Snapshot.OnSnapshotButtonClick.
    static void SnapshotPrefab() => Prefab("UI/Base/Perfabs/Snapshot", p =>
    {
        Add(p, "picture", typeof(UITexture));
        var snapshot = p.AddComponent<Snapshot>();
        foreach (var b in new[] { "ButtonShare", "ButtonEmail", "ButtonPhotos", "ButtonClose" })
            Add(p, b, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(snapshot, "OnSnapshotButtonClick"));
    });

    /// The costume room (P031), the page that keeps the camera button: what the page finds by name.
    static string RegisterCostumeRoom()
    {
        string scene = Singleton<GameManager>.Instance.GetSceneName(PageNumber.P031);
        SceneManager.SceneTable[scene] = () =>
        {
            GameObject root = PageBase();
            SnapshotPrefab();
            Add(root.transform.Find("Screen_TopLeft").gameObject, "Random", typeof(UIButton));
            var bg = Add(null, "bgPanel");
            var frameLeft = Add(Add(bg, "frameLayer"), "frameLeft", typeof(Animator));
            Add(frameLeft, "close");
            for (int i = 1; i <= 9; i++) Add(frameLeft, "icon" + i, typeof(UISprite));
            foreach (var type in new[] { "cloth", "item", "hat", "head" }) Add(bg, type, typeof(UISprite), typeof(UIButton));
            Add(Add(bg, "candyLayer", typeof(UIWidget)), "candy", typeof(Animator));
            Add(null, "PBase", typeof(P031Costume));
        };
        return scene;
    }

    [Fact]
    public void CameraButtonShowsThePhotoWhichIsSharedMailedSavedToTheAlbumAndClosed()
    {
        LoadAndRun(RegisterCostumeRoom(), 1.2f);
        Transform frame = GameObject.Find("bgPanel/frameLayer").transform;
        Vector3 framePos = frame.position;

        string log = Logged(() =>
        {
            Click(GameObject.Find("UI Root/Screen_TopLeft/GameMenu/Camera"));
            // Before the shot the frame leaves the screen and the menu and random button hide.
            Assert.Equal(9999f, frame.position.x);
            Assert.Null(GameObject.Find("UI Root/Screen_TopLeft/GameMenu"));
            Assert.Null(GameObject.Find("UI Root/Screen_TopLeft/Random"));
            EngineLoop.Run(0.5f);
        });
        Assert.Contains("WJUtils.CaptureScreen", log);
        Assert.Contains("WJUtils.AppendWatermarkTemplate SnapshotWaterMark", log);
        Assert.Contains("WJUtils.UmengEvent useCamera", log);

        // The picture taken is shown in the snapshot view; the watermark is hidden again.
        Texture2D shot = WJUtils.GetLastScreenshotTexture2D();
        GameObject view = GameObject.Find("UI Root/Snapshot");
        Assert.Same(shot, view.GetComponentInChildren<UITexture>().mainTexture);
        Assert.Null(GameObject.Find("UI Root/SnapshotWaterMark"));

        string saved = Path.Combine(Application.persistentDataPath, "LastScreenshot.png");
        log = Logged(() =>
        {
            Click(GameObject.Find("UI Root/Snapshot/ButtonShare"));
            Click(GameObject.Find("UI Root/Snapshot/ButtonEmail"));
            Click(GameObject.Find("UI Root/Snapshot/ButtonPhotos"));
        });
        // Share and e-mail get the path of the picture saved at click time; the album gets its name.
        Assert.Contains("WJUtils.SharePhoto " + saved, log);
        Assert.Contains("WJUtils.SendEMail |Candy's Cake Shop!|", log);
        Assert.Contains("App Store: https://play.google.com/store/apps/details?id=com.torvilor.CandyCakeShop|" + saved + Environment.NewLine, log);
        Assert.Contains("WJUtils.SaveLastScreenshotToSystemAlbum CandyCakeShop", log);
        var file = new Texture2D(1, 1);
        Assert.True(file.LoadImage(File.ReadAllBytes(saved)));
        Assert.Equal((shot.width, shot.height), (file.width, file.height));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Album", "CandyCakeShop")));

        // Close: the view hides, the picture is released, the page's frame, menu and button return.
        Click(GameObject.Find("UI Root/Snapshot/ButtonClose"));
        Assert.Null(GameObject.Find("UI Root/Snapshot"));
        Assert.Null(WJUtils.GetLastScreenshotTexture2D());
        Assert.Equal(framePos, frame.position);
        Assert.NotNull(GameObject.Find("UI Root/Screen_TopLeft/GameMenu"));
        Assert.NotNull(GameObject.Find("UI Root/Screen_TopLeft/Random"));
    }
}
