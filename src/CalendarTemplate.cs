/*
 * Holds a fixed table of 36 calendar days, four seasons of nine, built once on first use and read
 * in two ways. Dic fills the shared static dictionary the first time any of the three static
 * methods runs, and after that returns the same instance. Tem joins its arguments with ':' into
 * one exact key and returns that row or null. Lis turns its arguments into a prefix and returns
 * every row under it, so one season number gives that whole season. Both call Dic first, so a
 * lookup needs no separate setup call.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The shop calendar keyed "season:day", from "1:1" to "4:9": day 5 of each season is a bonus day,
/// day 9 a match day, and seven days are one customer's birthday (birthName is that model's name,
/// empty on other days).
/// </summary>
public class CalendarTemplate
{
    /// <summary>
    /// Key in "season:day" form; it is also the dictionary key the row is stored under in msData.
    /// </summary>
    public string key;
    public bool bonusDay;
    /// <summary>
    /// Empty string, never null, on days with no birthday; callers can test it with a length or
    /// empty check.
    /// </summary>
    public string birthName;
    public bool matchDay;

    /// <summary>
    /// Returns the rows whose key begins with the given parts, as a new list each call. Lis(3)
    /// builds the prefix "3:" and matches "3:1" through "3:9", nine rows. Lis(3, 5) builds "3:5:"
    /// and matches only "3:5". With no arguments the prefix is empty and all 36 rows come back. The
    /// list's order is whatever order the dictionary enumerates in.
    /// </summary>
    public static List<CalendarTemplate> Lis(params object[] keys)
    {
        // Ensures the table is filled before msData is scanned; without this call the first Lis
        // could return an empty list.
        Dic();
        string lo_key = string.Empty;
        foreach (var item in keys)
        {
            // Every part, the last one included, gets a trailing ':'. This stops "1" from also
            // matching a key such as "10:2".
            lo_key += item.ToString() + ":";
        }
        List<CalendarTemplate> lo_back = new List<CalendarTemplate>();
        foreach (var item in msData)
        {
            // The ':' appended to the stored key lets a full key like "3:5" match its own prefix
            // "3:5:".
            if ((item.Key + ":").StartsWith(lo_key))
            {
                lo_back.Add(item.Value);
            }
        }
        return lo_back;
    }

    /// <summary>
    /// Fills the table on the first call only and returns the shared dictionary itself, not a copy.
    /// Anything a caller adds or removes there is seen by every later Lis and Tem.
    /// </summary>
    public static Dictionary<string, CalendarTemplate> Dic()
    {
        if (!msIsInit)
        {
            // The flag is set before the rows are added, so the fill runs at most once per
            // process.
            msIsInit = true;
            CalendarTemplate ld_data = null;
            ld_data = new CalendarTemplate();
            ld_data.key = "1:1";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            // Dictionary.Add throws on a repeated key, so each key below has to stay unique or the
            // first lookup fails.
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "1:2";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "1:3";
            ld_data.bonusDay = false;
            // Birthdays fall on days 3 and 7 of a season. Season 4 is the exception: only 4:3
            // names a model and 4:7 is blank.
            ld_data.birthName = "alien";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "1:4";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            // Bonus days are 1:5, 2:5, 3:5 and 4:5 only. No row is both a bonus day and a match
            // day.
            ld_data.key = "1:5";
            ld_data.bonusDay = true;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "1:6";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "1:7";
            ld_data.bonusDay = false;
            ld_data.birthName = "boy";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "1:8";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "1:9";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            // Day 9 closes each season as the match day; 1:9, 2:9, 3:9 and 4:9 are the only rows
            // with matchDay set.
            ld_data.matchDay = true;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:1";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:2";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:3";
            ld_data.bonusDay = false;
            ld_data.birthName = "dragon";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:4";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:5";
            ld_data.bonusDay = true;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:6";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:7";
            ld_data.bonusDay = false;
            ld_data.birthName = "primitive";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:8";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "2:9";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = true;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:1";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:2";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:3";
            ld_data.bonusDay = false;
            ld_data.birthName = "vampire";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:4";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:5";
            ld_data.bonusDay = true;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:6";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:7";
            ld_data.bonusDay = false;
            ld_data.birthName = "wolf";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:8";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "3:9";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = true;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:1";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:2";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:3";
            ld_data.bonusDay = false;
            ld_data.birthName = "zombie";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:4";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:5";
            ld_data.bonusDay = true;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:6";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:7";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:8";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = false;
            msData.Add(ld_data.key, ld_data);
            ld_data = new CalendarTemplate();
            ld_data.key = "4:9";
            ld_data.bonusDay = false;
            ld_data.birthName = "";
            ld_data.matchDay = true;
            msData.Add(ld_data.key, ld_data);
        }
        // On later calls the fill is skipped and the same instance is returned.
        return msData;
    }

    /// <summary>
    /// Looks up one row by exact key. Tem(2, 9) builds "2:9" and returns the match-day row. Tem(2)
    /// builds just "2", which is not a key, so it returns null. A single string argument already in
    /// key form, such as Tem("1:5"), also works because its ToString is itself.
    /// </summary>
    public static CalendarTemplate Tem(params object[] keys)
    {
        Dic();
        // keys[0] is read without a length check, so calling Tem with no arguments throws instead
        // of returning null.
        StringBuilder lo_sb = new StringBuilder(keys[0].ToString());
        for (int i = 1; i < keys.Length; i++)
        {
            lo_sb.Append(":").Append(keys[i].ToString());
        }
        CalendarTemplate lo_back = null;
        // TryGetValue sets lo_back to null when the key is missing, so an unknown day gives null
        // rather than an exception.
        msData.TryGetValue(lo_sb.ToString(), out lo_back);
        return lo_back;
    }

    /// <summary>
    /// Static and protected, so this one table is shared by every caller and by any subclass.
    /// </summary>
    protected static Dictionary<string, CalendarTemplate> msData = new Dictionary<string, CalendarTemplate>();
    /// <summary>
    /// Guards the one-time fill in Dic; resetting it to false without clearing msData would make
    /// the next fill throw on its first duplicate key.
    /// </summary>
    protected static bool msIsInit = false;
}
