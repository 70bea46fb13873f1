/*
 * Brings the local bundle folder up to date by comparing a source manifest with the local one.
 * Both update paths parse the source manifest, get the bundles to fetch from GetChangedBundles and
 * report their count and total size. They then write each bundle to the path GetLocalPath gives
 * and, only after all bundles are in place, save the source manifest as the local one. The
 * StreamingAssets path does this in one synchronous call. The web path is a coroutine that checks
 * its HttpClient tasks once per frame and reads the byte count that Download adds to a shared
 * Counter.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>One bundle is in place: its manifest path, its number (from 1) and the count.</summary>
    public delegate void EventAssetsBundleDownload(string bundlePath, int index, int count);
    /// <summary>Before copying or downloading: how many bundles changed and their total size.</summary>
    public delegate void EventAssetsBundlePredownload(int bundleCount, long totalSize);
    /// <summary>
    /// isSuccess is false when the source manifest cannot be found or fetched, or when a bundle
    /// download fails.
    /// </summary>
    public delegate void EventAssetsBundleUpdateFinish(bool isSuccess);
    /// <summary>
    /// downloadedSize is the bytes received so far across all changed bundles, including the one
    /// still downloading; totalSize is the sum of their manifest sizes.
    /// </summary>
    public delegate void EventAssetsBundleDownloadProgress(long downloadedSize, long totalSize);

    /// <summary>
    /// Brings the local bundles (AssetsBundlePathSetting.AssetsBundleRootPath) up to a source: the
    /// StreamingAssets folder or a web service at http://address:port/ (port from SettingAsset).
    /// Each side has an AssetsBundleManifest in ManifestFileName at its root, listing the bundles
    /// by path under that root (e.g. "Model/cake.assetbundle") with hash and size; only bundles
    /// whose hash or size differ, or that are missing locally, are copied or downloaded. The
    /// source's manifest then becomes the local one.
    /// </summary>
    public class AssetsBundleUpdater : MonoBehaviour
    {
        /// <summary>
        /// Used both as the file name at the root of each side and as the URL path of the manifest
        /// on the server.
        /// </summary>
        public const string ManifestFileName = "AssetsBundleManifest.json";

        /// <summary>
        /// One static client serves every updater instance and every request, so HttpClient can
        /// reuse its connections across bundles.
        /// </summary>
        private static readonly HttpClient sHttp = new HttpClient();

        /// <summary>
        /// Boxes a byte count so the async Download and the coroutine share one variable, since an
        /// async method cannot take a ref parameter.
        /// </summary>
        private class Counter
        {
            public long bytes;
        }

        public void UpdateBundleFromStreamingAssets(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
            CopyFromStreamingAssets(false, processCallback, predownloadCallback, onFinishCallback);
        }

        public void ForceReplaceBundleFromStreamingAssets()
        {
            // With all set, every listed bundle is copied whatever its hash, and the null
            // callbacks mean nothing is reported, not even the result.
            CopyFromStreamingAssets(true, null, null, null);
        }

        public void UpdateBundleFromWebService(string ipAddress, EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback)
        {
            // ipAddress is placed between the scheme and the port as given, so a host name works
            // too; the port comes from the shared settings (8080 unless changed).
            string baseUrl = "http://" + ipAddress + ":" + SettingReader.ScriptableObject.BundleServerPort + "/";
            // The coroutine runs on this component, so deactivating or destroying its GameObject
            // stops the update before the local manifest is saved.
            StartCoroutine(DownloadFromWebService(baseUrl, processCallback, predownloadCallback, onFinishCallback, onDownloadProgressCallback));
        }

        private void CopyFromStreamingAssets(bool all, EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
            string manifestPath = Path.Combine(Application.streamingAssetsPath, ManifestFileName);
            if (!File.Exists(manifestPath))
            {
                Debug.LogWarning("AssetsBundleUpdater: no manifest at " + manifestPath);
                onFinishCallback?.Invoke(false);
                return;
            }
            AssetsBundleManifest source = new AssetsBundleManifest();
            // Serialize fills the manifest from JSON text; ResHashValues then maps each bundle
            // path to its hash and size.
            source.Serialize(File.ReadAllText(manifestPath));

            List<string> changed = all ? new List<string>(source.ResHashValues.Keys) : GetChangedBundles(source);
            // Called even when nothing changed, with a count of 0 and a size of 0.
            predownloadCallback?.Invoke(changed.Count, TotalSize(source, changed));
            for (int i = 0; i < changed.Count; i++)
            {
                string localPath = GetLocalPath(changed[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                // The source file sits at the same relative path under StreamingAssets, and an
                // existing local file is overwritten.
                File.Copy(Path.Combine(Application.streamingAssetsPath, changed[i]), localPath, true);
                processCallback?.Invoke(changed[i], i + 1, changed.Count);
            }
            // Saved only after every copy has succeeded: if a copy throws, the old local manifest
            // stays, and the next run treats the same bundles as changed again.
            SaveLocalManifest(source);
            onFinishCallback?.Invoke(true);
        }

        private IEnumerator DownloadFromWebService(string baseUrl, EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback)
        {
            Task<string> manifestTask = sHttp.GetStringAsync(baseUrl + ManifestFileName);
            while (!manifestTask.IsCompleted)
            {
                yield return null;
            }
            // GetStringAsync faults on network errors and on non-success HTTP status codes, so
            // both end here with false and leave every local file untouched.
            if (!manifestTask.IsCompletedSuccessfully)
            {
                Debug.LogWarning("AssetsBundleUpdater: no manifest from " + baseUrl + ": " + manifestTask.Exception.GetBaseException().Message);
                onFinishCallback?.Invoke(false);
                yield break;
            }
            AssetsBundleManifest source = new AssetsBundleManifest();
            source.Serialize(manifestTask.Result);

            List<string> changed = GetChangedBundles(source);
            // done holds the bytes of finished bundles only; the bundle in flight is added from
            // its Counter.
            long total = TotalSize(source, changed), done = 0;
            predownloadCallback?.Invoke(changed.Count, total);
            for (int i = 0; i < changed.Count; i++)
            {
                // A new Counter for each bundle holds only that bundle's bytes. With bundles of
                // 100 and 300 bytes, after the first bundle and 50 bytes of the second, progress
                // reads 150 of 400.
                Counter counter = new Counter();
                Task<byte[]> download = Download(baseUrl + changed[i], counter);
                while (!download.IsCompleted)
                {
                    // Reported every frame while waiting, even if no new bytes arrived.
                    onDownloadProgressCallback?.Invoke(done + Interlocked.Read(ref counter.bytes), total);
                    yield return null;
                }
                if (!download.IsCompletedSuccessfully)
                {
                    // Bundles written before this failure stay on disk, but the old manifest still
                    // lists their old hashes, so they are downloaded again on the next run.
                    Debug.LogWarning("AssetsBundleUpdater: download of " + changed[i] + " failed: " + download.Exception.GetBaseException().Message);
                    onFinishCallback?.Invoke(false);
                    yield break;
                }
                string localPath = GetLocalPath(changed[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.WriteAllBytes(localPath, download.Result);
                // Adds the bytes actually received, not the manifest size, so the reported
                // progress follows the data.
                done += download.Result.Length;
                onDownloadProgressCallback?.Invoke(done, total);
                processCallback?.Invoke(changed[i], i + 1, changed.Count);
            }
            SaveLocalManifest(source);
            onFinishCallback?.Invoke(true);
        }

        private static async Task<byte[]> Download(string url, Counter counter)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body can be read in
            // chunks and counted rather than buffered in full first.
            using (HttpResponseMessage response = await sHttp.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                // Throws on a non-2xx status, which faults the task the coroutine is waiting on.
                response.EnsureSuccessStatusCode();
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    MemoryStream result = new MemoryStream();
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        result.Write(buffer, 0, read);
                        Interlocked.Add(ref counter.bytes, read);
                    }
                    // The whole bundle is held in memory until the coroutine writes it to disk.
                    return result.ToArray();
                }
            }
        }

        /// <summary>
        /// The source's bundles whose local copy is missing or differs in hash or size.
        /// </summary>
        private static List<string> GetChangedBundles(AssetsBundleManifest source)
        {
            AssetsBundleManifest local = new AssetsBundleManifest();
            string localManifestPath = Path.Combine(AssetsBundlePathSetting.AssetsBundleRootPath, ManifestFileName);
            // Without a local manifest, every bundle in the source counts as changed.
            if (File.Exists(localManifestPath))
            {
                local.Serialize(File.ReadAllText(localManifestPath));
            }
            List<string> changed = new List<string>();
            foreach (var item in source.ResHashValues)
            {
                AssetsBundleManifest.BundleInfo info;
                // A bundle whose manifest entry matches but whose file was deleted is still
                // fetched. Bundles listed only locally are never deleted; they just drop out of
                // the local manifest when the source's is saved.
                if (!local.ResHashValues.TryGetValue(item.Key, out info) || info.hash != item.Value.hash || info.size != item.Value.size || !File.Exists(GetLocalPath(item.Key)))
                {
                    changed.Add(item.Key);
                }
            }
            return changed;
        }

        private static long TotalSize(AssetsBundleManifest source, List<string> bundles)
        {
            long total = 0;
            foreach (string path in bundles)
            {
                // The paths all come from the source's own keys, so the lookup cannot miss.
                total += source.ResHashValues[path].size;
            }
            return total;
        }

        /// <summary>
        /// Where a manifest path lives under the local root; a path leading out of it is refused.
        /// </summary>
        private static string GetLocalPath(string bundlePath)
        {
            // The trailing separator stops a sibling folder that shares the prefix (root "Bundles"
            // against "Bundles2/x") from passing the check below.
            string root = Path.GetFullPath(AssetsBundlePathSetting.AssetsBundleRootPath) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, bundlePath));
            if (!full.StartsWith(root))
            {
                // For example, with root "/data/Bundles/", the path "../Other/x" resolves to
                // "/data/Other/x" and throws here.
                throw new IOException("Bundle path outside the bundle folder: " + bundlePath);
            }
            return full;
        }

        private static void SaveLocalManifest(AssetsBundleManifest source)
        {
            File.WriteAllText(Path.Combine(AssetsBundlePathSetting.AssetsBundleRootPath, ManifestFileName), source.ToJson());
        }
    }
}
