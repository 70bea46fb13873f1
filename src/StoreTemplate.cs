/// <summary>
/// Holds a fixed table of store entries, each pairing a lookup key with an in-app purchase id and,
/// for some entries, a free-unlock key and a required count. The table is built once, on the first
/// call to Dic, into the shared static dictionary, and Lis and Tem both call Dic first, so callers
/// never need to initialise it. Tem finds one entry by an exact composite key, while Lis returns
/// every entry whose key begins with the given key segments. Lookups return the shared instances
/// themselves, so changes to their fields are seen by every later lookup.
/// </summary>
public class StoreTemplate
{
    public string key;
    public string Icon;
    public string IapId;
    public string GetFreeKey;
    public int GetFreeNeedCount;
    public StoreTemplate()
    {
    }
    public static System.Collections.Generic.List<StoreTemplate> Lis(params object[] keys)
    {
        // Ensures the table is filled before it is read.
        Dic();
        string tWStrKey = string.Empty;
        // Each key is followed by ":", so Lis("CupCake") builds "CupCake:"; with no keys the
        // prefix is empty and every entry matches.
        foreach (object item in keys)
        {
            tWStrKey += item.ToString() + ":";
        }
        System.Collections.Generic.List<StoreTemplate> tWLis = new System.Collections.Generic.List<StoreTemplate>();
        foreach (System.Collections.Generic.KeyValuePair<string, StoreTemplate> item in msData)
        {
            // The ":" appended here means only whole segments match: "CupCake:" starts with
            // "CupCake:" but not with "Cup:".
            if ((item.Key.ToString() + ":").StartsWith(tWStrKey))
            {
                tWLis.Add(item.Value);
            }
        }
        return tWLis;
    }
    public static System.Collections.Generic.Dictionary<string, StoreTemplate> Dic()
    {
        // The flag is set before the entries are added, so the table is filled once; adding a
        // duplicate key would throw.
        if (!msIsInit)
        {
            msIsInit = true;
            StoreTemplate one = new StoreTemplate();
            one.key = "GetAll";
            one.Icon = string.Empty;
            one.IapId = "lb20171229ccsunlockeverything";
            one.GetFreeKey = string.Empty;
            one.GetFreeNeedCount = 0;
            msData.Add(one.key, one);
            one = new StoreTemplate();
            one.key = "CupCake";
            one.Icon = string.Empty;
            one.IapId = "lb20171229ccsunlockcupcake";
            one.GetFreeKey = "getFree_cupcake";
            one.GetFreeNeedCount = 15;
            msData.Add(one.key, one);
            one = new StoreTemplate();
            one.key = "DollCake";
            one.Icon = string.Empty;
            one.IapId = "lb20171229ccsunlockdollcake";
            one.GetFreeKey = "getFree_dollcake";
            one.GetFreeNeedCount = 15;
            msData.Add(one.key, one);
            one = new StoreTemplate();
            one.key = "Deco";
            one.Icon = string.Empty;
            one.IapId = "lb20171229ccsunlockallitems";
            one.GetFreeKey = string.Empty;
            one.GetFreeNeedCount = 0;
            msData.Add(one.key, one);
            one = new StoreTemplate();
            one.key = "Tart";
            one.Icon = string.Empty;
            one.IapId = "lb20171229ccsunlocktart";
            one.GetFreeKey = "getFree_tart";
            one.GetFreeNeedCount = 15;
            msData.Add(one.key, one);
            one = new StoreTemplate();
            one.key = "Tools";
            one.Icon = string.Empty;
            one.IapId = "lb20171229ccsunlocktools";
            one.GetFreeKey = string.Empty;
            one.GetFreeNeedCount = 0;
            msData.Add(one.key, one);
            one = new StoreTemplate();
            one.key = "NoAds";
            one.Icon = string.Empty;
            one.IapId = "lb20171229ccsremoveads";
            one.GetFreeKey = string.Empty;
            one.GetFreeNeedCount = 0;
            msData.Add(one.key, one);
        }
        // Returns the live dictionary, not a copy, so callers' changes reach Lis and Tem.
        return msData;
    }
    public static StoreTemplate Tem(params object[] keys)
    {
        Dic();
        // Throws if called with no arguments; segments are joined with ":" and no trailing colon,
        // so Tem("NoAds") looks up "NoAds".
        System.Text.StringBuilder tWSB = new System.Text.StringBuilder(keys[0].ToString());
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                tWSB.Append(":").Append(keys[i].ToString());
            }
        }
        StoreTemplate result = null;
        if (msData.TryGetValue(tWSB.ToString(), out result))
        {
            return result;
        }
        // An unknown key yields null rather than an exception.
        return null;
    }
    protected static System.Collections.Generic.Dictionary<string, StoreTemplate> msData = new System.Collections.Generic.Dictionary<string, StoreTemplate>();
    protected static bool msIsInit = false;
}
