/*
 * Holds a fixed, in-code table of key/value records that is filled lazily into a shared static
 * dictionary on the first call to Dic. Lis and Tem both call Dic first, so either can be the first
 * call. They then query the same msData: Tem looks up one entry by exact key, and Lis gathers
 * every entry whose key starts with the given key parts. Keys are strings of the form
 * "category:number".
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class HouseDecoTemplate
{
    /// <summary>
    /// The composite lookup string, such as "floor:4", which is also this record's key in msData.
    /// </summary>
    public string	key;
	public int	value;
    public HouseDecoTemplate()
    {
    }
    #region===========获取数据
    //获取链表数据 多重key
    public static List<HouseDecoTemplate> Lis(params object[] keys)
    {
        // Lis joins every key part with a trailing colon and returns the entries whose key, plus a
        // colon, starts with that prefix. With no key parts the prefix is empty, so every entry is
        // returned.
        Dic();
        string lo_key = string.Empty;
        foreach (var item in keys)
        {
            // The trailing colon stops a partial number from matching. Lis("table", 1) builds
            // "table:1:", which matches "table:1:" but would not match a key such as "table:12:".
            lo_key += item.ToString() + ":";
        }
        List<HouseDecoTemplate> lo_back = new List<HouseDecoTemplate>();
        foreach (var item in msData)
        {
            // Lis("sign") builds "sign:" and matches all seven "sign:N" entries. The result order
            // follows the dictionary's enumeration.
            if ((item.Key.ToString() + ":").StartsWith(lo_key))
            {
                lo_back.Add(item.Value);
            }
        }
        return lo_back;
    }

    /// <summary>
    /// Dic returns the shared dictionary itself. Any caller that edits it changes what Lis and Tem
    /// see afterwards.
    /// </summary>
    public static Dictionary<string, HouseDecoTemplate> Dic()
    {
        if (!msIsInit)
        {
            // The flag is set before filling. Later calls skip the Add calls, which would
            // otherwise throw on the duplicate keys.
            msIsInit = true;
            HouseDecoTemplate ld_data = null;
            ld_data = new HouseDecoTemplate();
            ld_data.key = "table:1";
            ld_data.value = 0;
            // The table, floor and sign categories each hold numbers 1 to 7 with the same values:
            // 0, 3, 5, 7, 11, 15 and 23.
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "table:2";
            ld_data.value = 3;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "table:3";
            ld_data.value = 5;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "table:4";
            ld_data.value = 7;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "table:5";
            ld_data.value = 11;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "table:6";
            ld_data.value = 15;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "table:7";
            ld_data.value = 23;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "floor:1";
            ld_data.value = 0;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "floor:2";
            ld_data.value = 3;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "floor:3";
            ld_data.value = 5;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "floor:4";
            ld_data.value = 7;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "floor:5";
            ld_data.value = 11;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "floor:6";
            ld_data.value = 15;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "floor:7";
            ld_data.value = 23;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "sign:1";
            ld_data.value = 0;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "sign:2";
            ld_data.value = 3;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "sign:3";
            ld_data.value = 5;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "sign:4";
            ld_data.value = 7;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "sign:5";
            ld_data.value = 11;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "sign:6";
            ld_data.value = 15;
            msData.Add(ld_data.key, ld_data);
            ld_data = new HouseDecoTemplate();
            ld_data.key = "sign:7";
            ld_data.value = 23;
            msData.Add(ld_data.key, ld_data);
        }
        return msData;
    }
    //获取数据 多重key
    public static HouseDecoTemplate Tem(params object[] keys)
    {
        Dic();
        // Tem reads keys[0] without a check, so calling Tem with no arguments throws. For example,
        // Tem("table", 3) builds "table:3".
        StringBuilder lo_sb = new StringBuilder(keys[0].ToString());
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                lo_sb.Append(":").Append(keys[i].ToString());
            }
        }
        HouseDecoTemplate lo_back = null;
        // A missing key returns null rather than throwing. For example, "table:3" yields the entry
        // whose value is 5.
        if (msData.TryGetValue(lo_sb.ToString(), out lo_back))
        {
            return lo_back;
        }
        return null;
    }
    #endregion

    #region===========
    /// <summary>
    /// This dictionary is shared by every caller and stays empty until Dic runs for the first time.
    /// </summary>
    protected static Dictionary<string, HouseDecoTemplate> msData = new Dictionary<string, HouseDecoTemplate>();
    protected static bool msIsInit = false;
    #endregion
}
