/*
 * Holds five fixed key/value records, keyed "1" to "5", in a shared static dictionary that Dic
 * fills on its first call. Tem finds one entry by exact key, and Lis gathers entries by
 * colon-terminated prefix, using the same rules as the other template tables.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class LevelTemplate
{
    public string	key;
	public int	value;
    public LevelTemplate()
    {
    }
    #region===========获取数据
    //获取链表数据 多重key
    public static List<LevelTemplate> Lis(params object[] keys)
    {
        // Lis(2) builds the prefix "2:" and matches only key "2". Calling Lis with no arguments
        // returns all five entries.
        Dic();
        string lo_key = string.Empty;
        foreach (var item in keys)
        {
            lo_key += item.ToString() + ":";
        }
        List<LevelTemplate> lo_back = new List<LevelTemplate>();
        foreach (var item in msData)
        {
            if ((item.Key.ToString() + ":").StartsWith(lo_key))
            {
                lo_back.Add(item.Value);
            }
        }
        return lo_back;
    }

    public static Dictionary<string, LevelTemplate> Dic()
    {
        if (!msIsInit)
        {
            // The flag is set before the entries are added, so repeated calls never add the same
            // keys twice.
            msIsInit = true;
            LevelTemplate ld_data = null;
            ld_data = new LevelTemplate();
            ld_data.key = "1";
            ld_data.value = 0;
            // The values rise with the key: 0, 10, 38, 58 and 83 for keys 1 to 5.
            msData.Add(ld_data.key, ld_data);
            ld_data = new LevelTemplate();
            ld_data.key = "2";
            ld_data.value = 10;
            msData.Add(ld_data.key, ld_data);
            ld_data = new LevelTemplate();
            ld_data.key = "3";
            ld_data.value = 38;
            msData.Add(ld_data.key, ld_data);
            ld_data = new LevelTemplate();
            ld_data.key = "4";
            ld_data.value = 58;
            msData.Add(ld_data.key, ld_data);
            ld_data = new LevelTemplate();
            ld_data.key = "5";
            ld_data.value = 83;
            msData.Add(ld_data.key, ld_data);
        }
        return msData;
    }
    //获取数据 多重key
    public static LevelTemplate Tem(params object[] keys)
    {
        Dic();
        // A single key needs no joining. Tem(4) looks up "4" and returns value 58. Tem(6) returns
        // null, and Tem() throws on keys[0].
        StringBuilder lo_sb = new StringBuilder(keys[0].ToString());
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                lo_sb.Append(":").Append(keys[i].ToString());
            }
        }
        LevelTemplate lo_back = null;
        if (msData.TryGetValue(lo_sb.ToString(), out lo_back))
        {
            return lo_back;
        }
        return null;
    }
    #endregion

    #region===========
    /// <summary>
    /// Stays empty until the first call to Dic, and is returned as-is to callers of Dic.
    /// </summary>
    protected static Dictionary<string, LevelTemplate> msData = new Dictionary<string, LevelTemplate>();
    protected static bool msIsInit = false;
    #endregion
}
