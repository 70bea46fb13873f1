// Job 14: asset bundles through TORVILOR.AssetsBundleManager (StreamingAssets, the loopback web
// service, forced replace, loading, clearing the cache).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TORVILOR;
using UnityEngine;
using Xunit;

public class BundleTests : EngineTest
{
    /// <summary>
    /// Target folder of every update; the tests read bundle files from here to see what was copied
    /// or fetched.
    /// </summary>
    static readonly string Cache = Application.persistentDataPath + "/AssetsBundle";

    public BundleTests()
    {
        // Both folders are wiped before each test so that no shipped bundle, cached bundle or
        // local manifest is left over from an earlier one.
        foreach (string dir in new[] { Application.streamingAssetsPath, Cache })
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    // Writes the bundles (path -> content) and their manifest (hash given per path) under folder.
    static void WriteBundles(string folder, Dictionary<string, (string content, string hash)> bundles)
    {
        var manifest = new AssetsBundleManifest();
        foreach (var b in bundles)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, b.Key)));
            File.WriteAllText(Path.Combine(folder, b.Key), b.Value.content);
            // The recorded size is the content's string length, so for Shipped the sizes are 4, 4
            // and 13, totalling 21.
            manifest.ResHashValues[b.Key] = new AssetsBundleManifest.BundleInfo(b.Value.hash, b.Value.content.Length);
        }
        // The manifest is written at the folder's root, beside the bundle subfolders.
        File.WriteAllText(Path.Combine(folder, AssetsBundleUpdater.ManifestFileName), manifest.ToJson());
    }

    /// <summary>
    /// Collects what the update's callbacks report. pre starts at (-1, -1) so that "never called"
    /// differs from a (0, 0) report, and finished stays null until the finish callback runs.
    /// </summary>
    class Report
    {
        public List<string> done = new List<string>();
        public (int count, long size) pre = (-1, -1);
        public bool? finished;
        public (long done, long total) progress;
        public EventAssetsBundleDownload Done => (path, i, n) => done.Add(path + " " + i + "/" + n);
        public EventAssetsBundlePredownload Pre => (n, size) => pre = (n, size);
        public EventAssetsBundleUpdateFinish Finish => ok => finished = ok;
        public EventAssetsBundleDownloadProgress Progress => (d, t) => progress = (d, t);
    }

    static Report FromWeb(int port)
    {
        SettingReader.ScriptableObject.BundleServerPort = port;
        var r = new Report();
        AssetsBundleManager.UpdateBundleFromWebService(r.Done, r.Pre, r.Finish, r.Progress);
        // Polls for at most 500 rounds of one engine step plus 10 ms sleep; if the update never
        // finishes, finished is still null, which Assert.False treats as a failure too.
        for (int i = 0; i < 500 && r.finished == null; i++) { EngineLoop.Step(); Thread.Sleep(10); }
        return r;
    }

    static Report FromStreamingAssets()
    {
        var r = new Report();
        // No stepping happens here: the tests read the report right after the call, so they expect
        // this update to report everything before it returns.
        AssetsBundleManager.UpdateBundleFromStreamingAssets(r.Done, r.Pre, r.Finish);
        return r;
    }

    static readonly Dictionary<string, (string, string)> Shipped = new()
    {
        ["Model/cake.assetbundle"] = ("cake", "h1"),
        ["Scene/shop.assetbundle"] = ("shop", "h2"),
        ["UI/atlas.assetbundle"] = ("atlas UIAtlas", "h3"),
    };

    [Fact]
    public void BundlesUpdateFromStreamingAssetsThenOnlyTheChangedOneFromTheServiceLoadAndClear()
    {
        WriteBundles(Application.streamingAssetsPath, Shipped);
        Report r = FromStreamingAssets();
        Assert.Equal((3, 21L), r.pre);
        // Sorted before comparing, so the order in which the three copies complete does not
        // matter, only each path's index and the count 3.
        Assert.Equal(new[] { "Model/cake.assetbundle 1/3", "Scene/shop.assetbundle 2/3", "UI/atlas.assetbundle 3/3" }, r.done.OrderBy(s => s));
        Assert.True(r.finished);
        Assert.Equal("cake", File.ReadAllText(Cache + "/Model/cake.assetbundle"));

        // Nothing changed: nothing is copied.
        Assert.Equal((0, 0L), FromStreamingAssets().pre);

        // The service holds the same bundles but the cake's hash changed: only it is fetched.
        string served = Path.Combine(Path.GetTempPath(), "bundle-service-" + Guid.NewGuid().ToString("N"));
        // The changed cake content "cake\nplate" has length 10, which gives the expected pre of
        // (1, 10) and the final progress of (10, 10).
        WriteBundles(served, new Dictionary<string, (string, string)>(Shipped) { ["Model/cake.assetbundle"] = ("cake\nplate", "h9") });
        var service = new BundleService(served);
        service.Start();
        try
        {
            r = FromWeb(service.Port);
            Assert.True(r.finished);
            // Only the manifest and the one bundle whose hash differs are requested; shop and
            // atlas keep matching hashes and are not fetched.
            Assert.Equal(new[] { "/" + AssetsBundleUpdater.ManifestFileName, "/Model/cake.assetbundle" }, service.Requests);
            Assert.Equal((1, 10L), r.pre);
            Assert.Equal((10L, 10L), r.progress);
            Assert.Equal("cake\nplate", File.ReadAllText(Cache + "/Model/cake.assetbundle"));
        }
        finally { service.Stop(); Directory.Delete(served, true); }

        GameObject model = AssetsBundleManager.LoadModel("cake", "cake");
        Assert.NotNull(model);
        Assert.Equal("cake(Clone)", model.name);
        Assert.True(AssetsBundleManager.LoadScene("shop"));
        // No bundle holds a scene named garden, so loading it reports false.
        Assert.False(AssetsBundleManager.LoadScene("garden"));

        AssetsBundleManager.ClearCache();
        Assert.False(File.Exists(Cache + "/Model/cake.assetbundle"));
        Assert.Null(AssetsBundleManager.LoadModel("cake", "cake"));
    }

    [Fact]
    public void ForcedReplaceRestoresBundlesAndFailuresReportFalse()
    {
        // No manifest in StreamingAssets: the update reports failure.
        Assert.False(FromStreamingAssets().finished);

        WriteBundles(Application.streamingAssetsPath, Shipped);
        FromStreamingAssets();
        // The file is corrupted while the local manifest still matches, so a normal update cannot
        // notice the damage.
        File.WriteAllText(Cache + "/Model/cake.assetbundle", "broken");
        Assert.Equal((0, 0L), FromStreamingAssets().pre); // the manifests agree, so the file stays
        AssetsBundleManager.ForceReplaceBundleFromStreamingAssets();
        Assert.Equal("cake", File.ReadAllText(Cache + "/Model/cake.assetbundle"));

        // The service lists a changed bundle it does not hold (404): failure, and the local
        // manifest is kept, so the next update asks for it again.
        string served = Path.Combine(Path.GetTempPath(), "bundle-service-" + Guid.NewGuid().ToString("N"));
        // The served manifest lists the atlas with a new hash, but the file is then deleted, so
        // fetching it answers 404.
        WriteBundles(served, new Dictionary<string, (string, string)>(Shipped) { ["UI/atlas.assetbundle"] = ("atlas v2", "h8") });
        File.Delete(Path.Combine(served, "UI/atlas.assetbundle"));
        var service = new BundleService(served);
        service.Start();
        try
        {
            Assert.False(FromWeb(service.Port).finished);
            Report again = FromWeb(service.Port);
            Assert.False(again.finished);
            // A count of 1 on the second try shows that the failed update did not store the served
            // manifest locally.
            Assert.Equal(1, again.pre.count);
        }
        finally { service.Stop(); Directory.Delete(served, true); }

        // No service listening at all.
        Assert.False(FromWeb(service.Port).finished);
        // None of the failed web updates touched the cached atlas, which still holds the shipped
        // content.
        Assert.Equal("atlas UIAtlas", File.ReadAllText(Cache + "/UI/atlas.assetbundle"));
    }

    [Fact]
    public void AnAtlasBundleLoadsOnceOnlyListedAssetsLoadAndTheCacheClears()
    {
        WriteBundles(Application.streamingAssetsPath, Shipped);
        Assert.True(FromStreamingAssets().finished);
        UIAtlas atlas = AssetsBundleManager.LoadUIAtlas("atlas");
        Assert.NotNull(atlas);
        Assert.Equal("atlas(Clone)", atlas.name);
        // A second load returns the same instance rather than a new copy.
        Assert.Same(atlas, AssetsBundleManager.LoadUIAtlas("atlas"));
        // The cake bundle has no asset named anything, so the load gives null.
        Assert.Null(AssetsBundleManager.LoadModel("cake", "anything"));

        AssetsBundleManager.ClearCache();
        // One engine step runs before the checks so that clearing the cache has taken effect on
        // the loaded atlas, which then compares equal to null.
        EngineLoop.Step();
        Assert.False(File.Exists(Cache + "/UI/atlas.assetbundle"));
        Assert.True(atlas == null);
        Assert.Null(AssetsBundleManager.LoadUIAtlas("atlas"));
    }
}
