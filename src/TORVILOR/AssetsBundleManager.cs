/*
 * Runs a hidden singleton component that survives scene loads and caches loaded AssetBundles per
 * category, plus the UI atlas objects made from them. The static methods all go through Instance,
 * which creates the GameObject on first use. Awake then names and hides it, adds an
 * AssetsBundleUpdater and creates one empty dictionary for each AssetBundleType below Quantity.
 * Clearing, updating or force-replacing the cache first unloads every bundle and destroys every
 * cached atlas. Later loads then read the files from disk again rather than reuse old bundles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TORVILOR;
using UnityEngine;

namespace TORVILOR
{
    public sealed class AssetsBundleManager : MonoBehaviour
    {
        //--------------
        // - 定义
        //--------------

        public enum AssetBundleType
        {
            /// <summary>
            /// Values are used as indices 0 up to Quantity - 1 when Awake builds the per-type
            /// dictionaries.
            /// </summary>
            Model = 0,      //游戏模型
            Scene,          //游戏场景
            UI,             //UI

            /// <summary>
            /// Quantity is a count, not a category; a new type must be added before it, or Awake
            /// creates no dictionary for it and LoadBundle throws on lookup.
            /// </summary>
            Quantity,
        }

        //---------------------------
        // - 外部访问
        //---------------------------


        /// <summary>
        /// 清空本地缓存
        /// </summary>
        public static void ClearCache()
        {
            // Goes through Instance, so the first call of any static method creates the manager.
            AssetsBundleManager.Instance._ClearCache();
        }
        
        /// <summary>
        /// 卸载所有的 assetBundle
        /// </summary>
        public static void UnloadAllBundles()
        {
            AssetsBundleManager.Instance.UnloadBundles();
        }

        /// <summary>
        /// 从 StreamingAssets 目录更新本地缓存
        /// </summary>
        public static void UpdateBundleFromStreamingAssets(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
            AssetsBundleManager.Instance._UpdateBundleFromStreamingAssets(processCallback, predownloadCallback, onFinishCallback);
        }

        ///<summary>
        ///从 web service 更新本地缓存
        ///</summary>
        public static void UpdateBundleFromWebService(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback, string ipAddress = "127.0.0.1")
        {
            // The private method takes ipAddress third, while the updater takes it first; the
            // order is rearranged on each hop.
            AssetsBundleManager.Instance._UpdateBundleFromWebService(processCallback, predownloadCallback, ipAddress, onFinishCallback, onDownloadProgressCallback);
        }

        /// <summary>
        /// 强制替换本地缓存
        /// </summary>
        public static void ForceReplaceBundleFromStreamingAssets()
        {
            AssetsBundleManager.Instance._ForceReplaceBundleFromStreamingAssets();
        }

        /// <summary>
        /// 传入 bundle 名称，加载 游戏场景
        /// </summary>
        /// <param name="sceneBundleName"></param>
        public static bool LoadScene(string sceneBundleName)
        {
            return AssetsBundleManager.Instance._LoadScene(sceneBundleName);
        }

        /// <summary>
        /// 传入 bundle 名称、object 名称。加载模型
        /// </summary>
        /// <param name="modelBundleName"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public static GameObject LoadModel(string modelBundleName, string objectName)
        {
            return AssetsBundleManager.Instance._LoadModel(modelBundleName, objectName);
        }
        
        /// <summary>
        /// 传入 atlas 名称，加载 UI 图集
        /// </summary>
        /// <param name="atlasName"></param>
        /// <returns></returns>
        public static UIAtlas LoadUIAtlas(string atlasName)
        {
            return AssetsBundleManager.Instance._LoadUIAtlas(atlasName);
        }

        //--------------
        // - 内部实现
        //--------------


        private void _ClearCache()
        {
            this.UnloadBundles();
            // Removes the whole cache root recursively; the path properties recreate empty folders
            // the next time they are read.
            Directory.Delete(AssetsBundlePathSetting.AssetsBundleRootPath, true);
        }

        private void _UpdateBundleFromStreamingAssets(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, EventAssetsBundleUpdateFinish onFinishCallback)
        {
            this.UnloadBundles();
            // Bundles are unloaded before the updater runs, so no cached bundle still points at
            // the files being replaced.
            mAssetsBundleUpdater.UpdateBundleFromStreamingAssets(processCallback, predownloadCallback, onFinishCallback);
        }
        
        private void _UpdateBundleFromWebService(EventAssetsBundleDownload processCallback, EventAssetsBundlePredownload predownloadCallback, string ipAddress, EventAssetsBundleUpdateFinish onFinishCallback, EventAssetsBundleDownloadProgress onDownloadProgressCallback)
        {
            this.UnloadBundles();
            mAssetsBundleUpdater.UpdateBundleFromWebService(ipAddress, processCallback, predownloadCallback, onFinishCallback, onDownloadProgressCallback);
        }

        private void _ForceReplaceBundleFromStreamingAssets()
        {
            this.UnloadBundles();
            mAssetsBundleUpdater.ForceReplaceBundleFromStreamingAssets();
        }

        private bool _LoadScene(string bundleName)
        {
            // Only loads the scene's bundle and reports whether that worked; switching to the
            // scene is left to the caller.
            return (this.LoadBundle(AssetBundleType.Scene, bundleName) != null);
        }

        private GameObject _LoadModel(string bundleName, string objectName)
        {
            AssetBundle bundle = this.LoadBundle(AssetBundleType.Model, bundleName);
            if (bundle)
            {
                // The asset is looked up by objectName as a GameObject; the bundle stays cached,
                // and each call returns a new instance.
                UnityEngine.Object go = bundle.LoadAsset(objectName, typeof(GameObject));
                if (go != null)
                {
                    return (GameObject)UnityEngine.Object.Instantiate(go);
                }
                return null;
            }
            return null;
        }

        private UIAtlas _LoadUIAtlas(string atlasName)
        {
            // Atlases are cached by name, so repeated calls return the same UIAtlas without
            // touching the bundle again.
            if (mAtlasDic.ContainsKey(atlasName))
            {
                return mAtlasDic[atlasName];
            }

            AssetBundle bundle = this.LoadBundle(AssetBundleType.UI, atlasName);

            if (bundle)
            {
                // The prefab inside an atlas bundle must carry the same name as the bundle.
                UnityEngine.Object go = bundle.LoadAsset(atlasName, typeof(GameObject));
                if (go != null)
                {
                    GameObject tempGO = (GameObject)UnityEngine.Object.Instantiate(go);
                    if (tempGO)
                    {
                        // The atlas object outlives scene changes and is destroyed only by
                        // UnloadBundles.
                        UnityEngine.Object.DontDestroyOnLoad(tempGO);
                        mAtlasDic.Add(atlasName, tempGO.GetComponent<UIAtlas>());
                        return mAtlasDic[atlasName];
                    }
                }
            }
            return null;
        }

        private void UnloadBundles()
        {
            foreach (var bundleGroup in mAssetBundles)
            {
                foreach (var bundle in bundleGroup.Value)
                {
                    // Unload(true) also drops assets already loaded from the bundle, so models
                    // made from it lose those assets.
                    bundle.Value.Unload(true);
                }
                // The inner dictionaries are emptied but kept, because LoadBundle indexes
                // mAssetBundles[type] without checking.
                bundleGroup.Value.Clear();
            }
            
            foreach (var item in mAtlasDic)
            {
                UnityEngine.Object.Destroy(item.Value.gameObject);
            }
            mAtlasDic.Clear();
        }


        private AssetBundle LoadBundle(AssetBundleType type, string bundleName)
        {
            // Relies on Awake having added a dictionary for every type; a cached bundle is
            // returned without checking the disk.
            Dictionary<string, AssetBundle> bundle = mAssetBundles[type];
            if (bundle.ContainsKey(bundleName))
            {
                return bundle[bundleName];
            }

            string filePath = string.Empty;
            switch (type)
            {
                case AssetBundleType.Scene:
                    // For example, Scene with "Level1" gives
                    // persistentDataPath/AssetsBundle/Scene/Level1.assetbundle.
                    filePath = AssetsBundlePathSetting.ScenePath + "/" + bundleName + ".assetbundle";
                    break;
                case AssetBundleType.UI:
                    filePath = AssetsBundlePathSetting.UIPath + "/" + bundleName + ".assetbundle";
                    break;
                case AssetBundleType.Model:
                    filePath = AssetsBundlePathSetting.ModelPath + "/" + bundleName + ".assetbundle";
                    break;
            }

            // A missing file or failed load returns null and caches nothing, so a later call tries
            // again.
            if (File.Exists(filePath))
            {
                AssetBundle tempBundle = AssetBundle.LoadFromFile(filePath);
                if (tempBundle)
                {
                    bundle.Add(bundleName, tempBundle);
                    return tempBundle;
                }
            }

            return null;
        }

        private AssetsBundleUpdater mAssetsBundleUpdater;

        /// <summary>
        /// One name-to-bundle dictionary per AssetBundleType, filled in Awake and emptied by
        /// UnloadBundles.
        /// </summary>
        private Dictionary<AssetBundleType, Dictionary<string, AssetBundle>> mAssetBundles = new Dictionary<AssetBundleType, Dictionary<string, AssetBundle>>();
        /// <summary>
        /// Atlas components by atlas name; their GameObjects are owned here and destroyed in
        /// UnloadBundles.
        /// </summary>
        private Dictionary<string, UIAtlas> mAtlasDic = new Dictionary<string, UIAtlas>();

        private AssetsBundleManager() { }


        private static AssetsBundleManager sInstance = null;

        private static AssetsBundleManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    // AddComponent runs Awake at once, so the updater and dictionaries exist
                    // before the first method call returns.
                    sInstance = new GameObject().AddComponent<AssetsBundleManager>();
                }
                return sInstance;
            }
        }

        private void Awake()
        {
            this.gameObject.name = "_Assets_Bundle_Manager";
            this.gameObject.hideFlags = HideFlags.HideInHierarchy;

            mAssetsBundleUpdater = this.gameObject.AddComponent<AssetsBundleUpdater>();
            // Keeps the manager and its updater alive across scene loads.
            GameObject.DontDestroyOnLoad(this.gameObject);
			
			for(int i=0; i<(int)AssetBundleType.Quantity; i++) {
				mAssetBundles.Add((AssetBundleType)i, new Dictionary<string, AssetBundle>());
			}
        }

        private void OnDestroy()
        {
            // Clears the static reference, so the next access builds a fresh manager instead of
            // returning a destroyed one.
            sInstance = null;
        }
    }
}
