namespace TORVILOR
{
    /// <summary>
    /// Hands out the one settings object of type TAsset, made on first use; TReader names the reader.
    /// </summary>
    public class IScriptableObjectReader<TReader, TAsset> where TAsset : class, new()
    {
        private static TAsset sAsset;

        public static TAsset ScriptableObject
        {
            get
            {
                if (sAsset == null)
                {
                    sAsset = new TAsset();
                }
                return sAsset;
            }
        }
    }

    public class SettingReader : IScriptableObjectReader<SettingReader, SettingAsset>
    {
    }

    /// <summary>
    /// The game's settings. Texts and language sprites read Language; the bundle updater reads the
    /// port of the bundle web service.
    /// </summary>
    public class SettingAsset
    {
        public enum LanguageType { English, Chinese }

        public LanguageType Language = LanguageType.English;

        public int BundleServerPort = 8080;
    }
}
