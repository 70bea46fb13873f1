/*
 * Builds cache paths under Application.persistentDataPath. Each folder property creates its
 * directory through EnsurePath when read, so even a plain read touches the disk.
 * ConfigDataFilePath makes sure only the root folder exists, not the file itself.
 */
using System.IO;
using UnityEngine;

namespace TORVILOR
{
    public class AssetsBundlePathSetting
    {
        public static string AssetsBundleRootPath
        {
            get
            {
                return EnsurePath(Application.persistentDataPath + "/AssetsBundle");
            }
        }

        public static string ConfigDataFilePath
        {
            get
            {
                // Reading this creates the root folder but never the file.
                return AssetsBundleRootPath + "/ConfigData.assetbundle";
            }
        }

        public static string ModelPath
        {
            get
            {
                return EnsurePath(AssetsBundleRootPath + "/Model");
            }
        }

        public static string ScenePath
        {
            get
            {
                return EnsurePath(AssetsBundleRootPath + "/Scene");
            }
        }

        public static string UIPath
        {
            get
            {
                return EnsurePath(AssetsBundleRootPath + "/UI");
            }
        }

        public static string EnsurePath(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static void EnsureAllPath()
        {
            // The values are thrown away; each read exists only so the getter creates its folder.
            string mowPay = ModelPath;
            mowPay = UIPath;
            mowPay = ScenePath;
        }

    }
}
