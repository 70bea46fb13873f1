/*
 * Builds a lazily filled table, shared by the whole process, that maps colon-separated keys such
 * as "@notice:max" to display strings, picking a Chinese or an English set on first use. Dic fills
 * the shared static dictionary once and reads the configured language at that moment. Both lookup
 * methods call Dic first, so callers need no separate setup step. Tem joins its arguments with
 * colons and fetches one exact entry, or null. Lis treats its arguments as leading key segments
 * and gathers every entry under them. Returned entries are the objects held in the static table,
 * so changes a caller makes to one are seen by all later lookups.
 */
using System.Collections.Generic;
using System.Text;

using TORVILOR;

/// <summary>
/// One entry of the localized string table, and also the static holder of that table. Instances are
/// created only inside Dic, and each one is stored under its own key, so key and text always travel
/// together. The static members hold all the state. The instance fields only carry the data that a
/// lookup hands back to the caller.
/// </summary>
public class StringsTemplate
{
    public string key;
    /// <summary>
    /// Display string for the active language, stored exactly as written in Dic. It can hold a
    /// newline escape, a "{0}" placeholder, trailing dashes or spaces, or several messages joined
    /// by "|||". This class never formats, trims or splits it, so any such handling happens
    /// wherever the text is used.
    /// </summary>
    public string text;

    /// <summary>
    /// Leaves key and text as null. Every entry Dic builds assigns both fields right after
    /// construction, before the entry goes into the table, so lookups never return an entry with
    /// unset fields.
    /// </summary>
    public StringsTemplate()
    {
    }

    /// <summary>
    /// Returns every entry whose key begins with the given segments, each treated as a whole
    /// segment. With no arguments the prefix is empty, so every entry in the table comes back. The
    /// list is new on each call, but its elements are the shared entries from the table. A null
    /// argument throws when ToString is called on it.
    /// </summary>
    public static List<StringsTemplate> Lis(params object[] keys)
    {
        // Fills the table on the first call. Without this call, a lookup made before anything else
        // touched the table would scan an empty dictionary and return an empty list.
        Dic();
        // Starts the prefix empty so that a call with no arguments matches every key, because
        // every string starts with the empty string.
        string temStr = string.Empty;
        foreach (object k in keys)
        {
            // Appends a colon after every segment, including the last one. For example,
            // Lis("@recipe", "cupcake") builds "@recipe:cupcake:". The trailing colon is what
            // restricts the match to whole segments in the comparison below.
            temStr = temStr + k.ToString() + ":";
        }
        // Collects the matches in a new list for each call, so callers can sort or change the list
        // without affecting the table or other callers.
        List<StringsTemplate> list = new List<StringsTemplate>();
        // Scans the whole table on each call instead of looking up one key, so the cost grows with
        // the number of entries. The result follows the dictionary's enumeration order, which the
        // Dictionary type does not promise to match the order in which Dic added the entries.
        foreach (var kv in msData)
        {
            // Adds a colon to the stored key before testing it, so the key and the prefix both end
            // in a separator. Worked example: the prefix "@recipe:cupcake:" matches
            // "@recipe:cupcake" because "@recipe:cupcake:" starts with it. It does not match
            // "@recipe:cupcake1", because "@recipe:cupcake1:" differs at the character after
            // "cupcake". Likewise Lis("survey") matches "survey:ageHint" but none of the
            // "@survey:" keys, and Lis("@") matches nothing, because no key has an empty segment
            // after the "@".
            if ((kv.Key.ToString() + ":").StartsWith(temStr))
            {
                // Adds the stored entry itself rather than a copy, so changing a field on a listed
                // entry changes what later calls to Tem and Lis return for that key.
                list.Add(kv.Value);
            }
        }
        // Returns an empty list, never null, when no key falls under the prefix, so callers can
        // iterate the result without a null check.
        return list;
    }

    /// <summary>
    /// Fills the shared table on the first call and returns it on every call. The language is read
    /// only during that first call. A change to the language setting afterwards does not rebuild
    /// the table, because msIsInit stays true for the rest of the process.
    /// </summary>
    public static Dictionary<string, StringsTemplate> Dic()
    {
        // Skips the whole fill once the flag is set, so repeated calls cost only this check and
        // never add entries twice. Adding a second time would throw, because Dictionary.Add
        // rejects keys that already exist.
        if (msIsInit == false)
        {
            // Sets the flag before any entry is added. As a result, a call that arrives while
            // filling is under way, or after filling has thrown partway through, returns whatever
            // entries are present at that point instead of starting the fill again.
            msIsInit = true;
            // Reused for every entry. Each assignment below replaces it with a new instance, so no
            // two keys ever share one object.
            StringsTemplate tem;

            // Turns the configured language value into lowercase text so that the comparison below
            // does not depend on how that value's ToString capitalizes its name.
            string lan = SettingReader.ScriptableObject.Language.ToString().ToLower();
            // Only the exact lowercase text "chinese" selects the first branch. Every other
            // language value, including any added later, falls through to the English strings in
            // the else branch, so the table is never left empty for an unrecognized language.
            if (lan == "chinese")
            {
                // Each entry follows the same three steps: create a new instance, set key and
                // text, then add the instance under its own key. Keeping the field and the
                // dictionary key identical is what allows Lis callers to read entry.key and get
                // back the exact key that matched.
                tem = new StringsTemplate();
                tem.key = "@info:contact_us";
                tem.text = "联系我们";
                // Dictionary.Add throws if the key is already present. A duplicated key anywhere
                // in a branch would therefore stop the fill at that entry, and because msIsInit is
                // already true, the table would stay partly filled for the rest of the process.
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:like_us";
                tem.text = "关注我们";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:rate_us";
                tem.text = "为我们点赞";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:gift_code";
                tem.text = "兑换码";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:title";
                tem.text = "信息";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:email";
                tem.text = "邮件";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:share";
                tem.text = "分享";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:photos";
                tem.text = "照片";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:album";
                tem.text = "相册";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:show";
                tem.text = "秀";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:recipe";
                tem.text = "菜谱";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // Keys are grouped by their first segment, such as "@info", "@snapshot" or
                // "@getfree". That grouping is what lets Lis return a whole group, for example
                // Lis("@getfree") for the four entries added here.
                tem.key = "@getfree:seemovie";
                tem.text = "需要累计观看完视频：";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@getfree:get";
                tem.text = "兑换";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@getfree:connect";
                tem.text = "连接中…";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@getfree:watch";
                tem.text = "继续观看";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@ui:forParent";
                tem.text = "家长指引";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // This key has no leading "@", unlike the "@survey:" keys further down. Lookups
                // must spell it exactly as "survey:ageHint": Tem("@survey", "ageHint") returns
                // null, and Lis("@survey") does not include it.
                tem.key = "survey:ageHint";
                tem.text = "请输入年龄";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:levelupdeco";
                tem.text = "提升蛋糕店等级可以获得更多的装饰哦！";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:birthday1";
                tem.text = "你的生日是哪一天呢？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:birthday2";
                tem.text = "我们会在生日当天为你庆祝哦！";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:fullcake";
                // The text contains a newline escape, so the stored string spans two lines. Other
                // language strings for the same key are free to use a single line, since each
                // branch sets its own text.
                tem.text = "菜谱快要装不下啦\n需要覆盖掉之前的蛋糕吗？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:savecake";
                tem.text = "蛋糕已经保存到菜谱啦！";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:houselevel";
                tem.text = "这个蛋糕店需要更高等级才能使用…";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:showcake";
                tem.text = "你想要把这个蛋糕展示到橱柜吗？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:cancelcake";
                tem.text = "你确定要取消展示这个蛋糕吗？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:deletecake";
                tem.text = "你确定要删除这个蛋糕吗？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:changeday";
                tem.text = "你想要直接进入到新的一天吗？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:nextlevel";
                tem.text = "下级解锁";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:needlevel";
                // The text contains a "{0}" placeholder that this class never fills. Callers that
                // show it as is will display the braces literally.
                tem.text = "这个道具需要{0}级才能解锁";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:max";
                tem.text = "最大";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:fulldeco";
                tem.text = "恭喜！你已经获得了所有道具！";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // The "@store" group repeats some names used under "@menu", such as cupcake and
                // dollcake. Because the first segment differs, each key stays unique, and
                // Lis("@store") and Lis("@menu") return separate sets.
                tem.key = "@store:restore";
                tem.text = "恢复";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:unlockall";
                tem.text = "解锁全部游戏内容，并移除广告";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:buy";
                tem.text = "购买";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:getfree";
                tem.text = "免费获得";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:getfree2";
                tem.text = "观看视频来解锁游戏";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:cupcake";
                tem.text = "纸杯蛋糕";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:dollcake";
                tem.text = "人偶蛋糕";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:tart";
                tem.text = "水果挞";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:tools";
                tem.text = "蛋糕工具";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:deco";
                tem.text = "食材和装饰";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:noads";
                tem.text = "移除广告";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:noads2";
                tem.text = "移除广告";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:buyone";
                tem.text = "购买这个小游戏";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:novideo";
                tem.text = "还没有获取到广告，请稍后再试…";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // The "P101" segment is used here exactly as written. Its entries are fetched, for
                // example, as Tem("@P101", "daily") or all together with Lis("@P101").
                tem.key = "@P101:needheart";
                tem.text = "对不起，你需要更多的爱心！";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@P101:needlevel";
                tem.text = "提升等级来获得这个蛋糕店外观吧。";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@P101:daily";
                tem.text = "每日奖励";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:creamcake";
                tem.text = "奶油蛋糕";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:macaron";
                tem.text = "马卡龙";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:dollcake";
                tem.text = "人偶蛋糕";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:cakeroll";
                tem.text = "蛋糕卷";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:cupcake";
                tem.text = "纸杯蛋糕";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:tart";
                tem.text = "水果挞";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@levelup:house";
                tem.text = "新的蛋糕店外观";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@levelup:deco";
                tem.text = "新的蛋糕装饰和贴纸";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:spring";
                tem.text = "春天";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:summer";
                tem.text = "夏天";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:autumn";
                tem.text = "秋天";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:winter";
                tem.text = "冬天";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:start";
                tem.text = "开始营业";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@changeday:close";
                tem.text = "休息";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@changeday:open";
                tem.text = "营业中";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // Numbered names such as creamcake1 to creamcake5 differ only in their final
                // digit. Tem must be given the full segment, for example Tem("@recipe",
                // "creamcake3"). Lis("@recipe", "creamcake") returns none of them, because the
                // trailing colon requires the whole segment to match.
                tem.key = "@recipe:creamcake1";
                tem.text = "经典奶油";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake2";
                tem.text = "海洋之星";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake3";
                tem.text = "粉红之恋";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake4";
                tem.text = "西瓜城堡";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake5";
                tem.text = "彩虹岛";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron1";
                tem.text = "橘子巧克力";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron2";
                tem.text = "神秘星";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron3";
                tem.text = "黑白独角兽";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron4";
                tem.text = "甜蜜之心";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron5";
                tem.text = "神秘莫莉";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake1";
                tem.text = "冰雪公主";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake2";
                tem.text = "太阳公主";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake3";
                tem.text = "命运女神";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake4";
                tem.text = "爱情女神";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake5";
                tem.text = "时间女神";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll1";
                tem.text = "彩色蛋糕卷";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll2";
                tem.text = "一口麦香";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll3";
                tem.text = "橙橙卷";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll4";
                tem.text = "华丽小卷";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll5";
                tem.text = "甜蜜樱桃";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake1";
                tem.text = "粉红闺蜜";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake2";
                tem.text = "彩虹童话";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake3";
                tem.text = "田园风味";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake4";
                tem.text = "花开浪漫";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake5";
                tem.text = "可爱雪人";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart1";
                tem.text = "水果蛋挞";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart2";
                tem.text = "麦香蛋挞";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart3";
                tem.text = "香飘十里";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart4";
                tem.text = "爱心蛋挞";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart5";
                tem.text = "青青草原";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // The texts in this run end in runs of dashes that are part of the stored string.
                // The number of dashes differs between the two language branches and is stored as
                // given, not computed.
                tem.key = "@recipe:creamup";
                tem.text = "上层 -------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creammiddle";
                tem.text = "中层 ------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamdown";
                tem.text = "下层 ----";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cloth";
                tem.text = "衣服 ---------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:mold";
                tem.text = "模具 -------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cream";
                tem.text = "奶油 ---------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:flour";
                tem.text = "调味粉 ------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:fruit";
                tem.text = "水果 ------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // "@recipe:cupcake" is its own entry, separate from "@recipe:cupcake1" to
                // "@recipe:cupcake5". Lis("@recipe", "cupcake") returns only this one, since the
                // numbered keys do not begin with "@recipe:cupcake:".
                tem.key = "@recipe:cupcake";
                tem.text = "纸杯 ------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // "@recipe:mold2" and "@recipe:mold" are separate keys. Lis("@recipe", "mold")
                // returns only "@recipe:mold", by the same whole-segment rule.
                tem.key = "@recipe:mold2";
                tem.text = "模具 --";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:sugar";
                tem.text = "糖饼 ---------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:jam";
                tem.text = "果酱 ------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:showing";
                tem.text = "展示中";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:ok";
                tem.text = "好的";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:age";
                tem.text = "年纪:";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:agetitle";
                tem.text = "你几岁了？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:agecontent";
                tem.text = "请告诉我们你的年纪以便我们提供适当的游戏内容。";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:gendertitle";
                tem.text = "男孩还是女孩？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:gendercontent";
                tem.text = "请告诉我们你是男孩还是女孩， 以便我们为你提供更好的游戏体验。";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:boy";
                tem.text = "男孩";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:girl";
                tem.text = "女孩";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // Notification keys start with "notifi" and no "@", so Lis("notifi") gathers all
                // three. The text holds more than one message joined by "|||". This class keeps
                // the joined string as one value.
                tem.key = "notifi:nextday";
                tem.text = "小伙伴都饿了，为他们做份美味的蛋糕吧！🍰|||😁嘿！生日派对快要开始了!制作一个专属生日蛋糕吧！🍰🍰🍰";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // This text joins three messages with "|||", while the next-day entry joins two.
                // The number of parts therefore varies per key, and any code that splits the text
                // cannot assume a fixed count.
                tem.key = "notifi:thirdday";
                tem.text = "世界蛋糕比赛正在募集参赛者！就差你了！💪💪💪|||卡米表姐又想吃你做的纸杯蛋糕了，为她做一个吧？😊|||客人们都在店外排成长龙了，大家都等着你呢！😱😱😱";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "notifi:fourthday";
                tem.text = "你不在时蛋糕店都冷清了。快回来吧，这里需要你！😟";
                msData.Add(tem.key, tem);
            }
            else
            {
                // Fallback for every language other than the one checked above. It adds the same
                // set of keys as the Chinese branch, so a key that Tem finds in one language is
                // also found in the other.
                tem = new StringsTemplate();
                tem.key = "@info:contact_us";
                tem.text = "Contact Us";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:like_us";
                tem.text = "Like Us";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:rate_us";
                tem.text = "Rate Us";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:gift_code";
                tem.text = "Gift Code";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@info:title";
                tem.text = "Info";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:email";
                tem.text = "E-mail";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:share";
                tem.text = "Share";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:photos";
                tem.text = "Photos";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:album";
                tem.text = "Photos";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:show";
                tem.text = "Show";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@snapshot:recipe";
                tem.text = "Recipe";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@getfree:seemovie";
                tem.text = "You need to watch the videos:";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@getfree:get";
                tem.text = "Get";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@getfree:connect";
                tem.text = "Connecting...";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@getfree:watch";
                tem.text = "Watch Now!";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@ui:forParent";
                tem.text = "For Parents";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // Same key spelling as in the other branch, also without a leading "@", so lookups
                // for it work the same way whichever language is active.
                tem.key = "survey:ageHint";
                tem.text = "Please enter your age";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:levelupdeco";
                tem.text = "Level up to get more decorations!";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:birthday1";
                tem.text = "When is your birthday?";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:birthday2";
                tem.text = "We'll celebrate it for you!";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:fullcake";
                tem.text = "There's no space for any new cakes. Wanna cover the previous one?";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:savecake";
                tem.text = "Successfully saved into the recipe!";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:houselevel";
                tem.text = "Open at higher level!";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:showcake";
                tem.text = "Wanna put this cake into the showcase?";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:cancelcake";
                tem.text = "Are you sure you want to remove it from the showcase?";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:deletecake";
                tem.text = "Are you sure you want to delete this?";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:changeday";
                tem.text = "Are you sure you want to start a new day?";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:nextlevel";
                tem.text = "Unlock at Next Level";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:max";
                tem.text = "MAX";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@notice:fulldeco";
                tem.text = "Congratulations! You've got all the items.";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // Added after "@notice:fulldeco" here but before "@notice:max" in the other
                // branch. Key lookup does not depend on this order, but any order observed from
                // Lis enumeration could differ between the two languages.
                tem.key = "@notice:needlevel";
                tem.text = "Unlock at Level {0}";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:restore";
                // The text is stored with a trailing space. This class trims no text, so the space
                // is part of what callers receive.
                tem.text = "Restore ";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:unlockall";
                tem.text = "Unlock All + No Ads";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:buy";
                tem.text = "Buy";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:getfree";
                tem.text = "Get Free";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:getfree2";
                tem.text = "Watch video to unlock it";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:cupcake";
                tem.text = "Cupcake";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:dollcake";
                tem.text = "Doll Cake";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:tart";
                tem.text = "Tart";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:tools";
                tem.text = "Baking Tools";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:deco";
                tem.text = "Ingredients & Decorations";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:noads";
                tem.text = "No Ads";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:noads2";
                tem.text = "No Ads";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:buyone";
                tem.text = "Purchase it";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@store:novideo";
                tem.text = "Unable to load video ads, please try again later…";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@P101:needheart";
                tem.text = "Sorry, you need more loving hearts!";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@P101:needlevel";
                tem.text = "Get upgraded to earn the look for the cake shop.";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@P101:daily";
                tem.text = "Daily Bonus";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:creamcake";
                tem.text = "Cream Cake";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:macaron";
                tem.text = "Macaron";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:dollcake";
                tem.text = "Doll Cake";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:cakeroll";
                tem.text = "Cake Roll";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:cupcake";
                tem.text = "Cupcake";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@menu:tart";
                tem.text = "Fruit Tart";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@levelup:house";
                tem.text = "New look of the cake shop";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@levelup:deco";
                tem.text = "New decorations and stickers";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:spring";
                tem.text = "Spring";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:summer";
                tem.text = "Summer";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:autumn";
                tem.text = "Fall";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:winter";
                tem.text = "Winter";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@calendar:start";
                tem.text = "start";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@changeday:close";
                tem.text = "Closed";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@changeday:open";
                tem.text = "Open";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake1";
                tem.text = "Classic Style";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake2";
                tem.text = "Ocean Star";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake3";
                tem.text = "Pink Love";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake4";
                tem.text = "Watermelon Castle";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamcake5";
                tem.text = "The Rainbow";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron1";
                tem.text = "Chocolate Orange";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron2";
                tem.text = "Secret Star";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron3";
                tem.text = "The Unicorn";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron4";
                tem.text = "Sweet Heart";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:macaron5";
                tem.text = "Mysterious Molly";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake1";
                tem.text = "Ice Princess";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake2";
                tem.text = "Miss Sunshine";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake3";
                tem.text = "Lucky Girl";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake4";
                tem.text = "Fall in Love";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:dollcake5";
                tem.text = "Seize the Time";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll1";
                tem.text = "Colorful Life";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll2";
                tem.text = "Soft and Sweet";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll3";
                tem.text = "Orange Roll";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll4";
                tem.text = "Fantastic Roll";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cakeroll5";
                tem.text = "Melt Your Heart";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake1";
                tem.text = "Triple the Happiness";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake2";
                tem.text = "Fairytale";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake3";
                tem.text = "Special Combo";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake4";
                tem.text = "Romantic Story";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake5";
                tem.text = "Cute Snowman";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart1";
                tem.text = "Fruit Tart";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart2";
                tem.text = "Sweet Wonder";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart3";
                tem.text = "Sweetness in the Air";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart4";
                tem.text = "Heart Shape";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:tart5";
                tem.text = "Wonderland";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamup";
                tem.text = "Top Layer ---";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creammiddle";
                tem.text = "Middle Layer ---";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:creamdown";
                tem.text = "Bottom Layer ---";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cloth";
                tem.text = "Outfit -------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:mold";
                tem.text = "Mold -------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cream";
                tem.text = "Cream -------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:flour";
                tem.text = "Flavor ------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:fruit";
                tem.text = "Fruit ----";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:cupcake";
                tem.text = "Cup ------";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:mold2";
                tem.text = "Mold --";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:sugar";
                tem.text = "Sugar Cookie --";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:jam";
                tem.text = "Jam ----";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@recipe:showing";
                tem.text = "showing";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:ok";
                tem.text = "OK";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:age";
                tem.text = "Age:";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:agetitle";
                tem.text = "How old are you？";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:agecontent";
                tem.text = "Please let us know your age so that we can tailor this game appropritely.";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:gendertitle";
                tem.text = "Are you a boy or girl?";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:gendercontent";
                tem.text = "Please tell us you're a Boy or a Girl so that you can have a better game experience";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:boy";
                tem.text = "Boy";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "@survey:girl";
                tem.text = "Girl";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                // The English notification texts use the same "|||" joining as the other branch,
                // so code that splits them works the same way for both languages.
                tem.key = "notifi:nextday";
                tem.text = "Make a tasty cake for your friends!🍰|||😁Hey! The birthday party is about to start! Let's make a birthday cake!🍰🍰🍰";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "notifi:thirdday";
                tem.text = "Come on! The competition of World's Best Cake Designer is open for you!💪💪💪|||Cami loves the cupcakes that you made. Make one for her now!😊|||The customers are waiting for you in Candy's Cake Shop!😱😱😱";
                msData.Add(tem.key, tem);

                tem = new StringsTemplate();
                tem.key = "notifi:fourthday";
                tem.text = "Come back and make the cake shop a better place! 😟";
                msData.Add(tem.key, tem);
            }
        }
        // Returns the live static dictionary, not a copy. Adding, removing or replacing entries
        // through this reference changes what Tem and Lis return for the rest of the process.
        return msData;
    }

    /// <summary>
    /// Looks up one entry by an exact key built from the arguments. Returns null when no entry has
    /// that key, and throws when called with no arguments or with a null argument.
    /// </summary>
    public static StringsTemplate Tem(params object[] keys)
    {
        // Fills the table on the first use, so Tem works even if it is the very first call made to
        // this class.
        Dic();
        // Reads keys[0] directly, so an empty argument list throws IndexOutOfRangeException
        // instead of returning null. The first segment may already contain colons, so
        // Tem("@notice:max") and Tem("@notice", "max") reach the same key.
        StringBuilder sb = new StringBuilder(keys[0].ToString());
        // The loop below would skip itself for a single argument anyway. Either way, one argument
        // produces a key made of only that argument's text.
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                // Puts a colon between segments but not after the last one, unlike the prefix in
                // Lis. Worked example: ("@recipe", "tart", 1) produces "@recipe:tart:1", not
                // "@recipe:tart1". A number given as its own argument therefore adds a new segment
                // rather than extending the previous one.
                sb.Append(":").Append(keys[i].ToString());
            }
        }
        StringsTemplate tem;
        // Looks up the joined string with the dictionary's default string comparer, which is
        // case-sensitive. "@Notice:max" therefore misses even though "@notice:max" exists.
        if (msData.TryGetValue(sb.ToString(), out tem))
        {
            // Returns the stored entry itself, so a caller that writes to its fields changes the
            // entry for every later lookup.
            return tem;
        }
        // A missing key gives null rather than an exception, so callers must check the result
        // before reading its fields.
        return null;
    }

    /// <summary>
    /// The single table shared by every caller, filled by Dic and read by Tem and Lis. Because it
    /// is static, it lasts for the life of the process, and because it is protected, derived
    /// classes can reach it directly without going through Dic.
    /// </summary>
    protected static Dictionary<string, StringsTemplate> msData = new Dictionary<string, StringsTemplate>();
    /// <summary>
    /// Becomes true at the start of the first Dic call and is never reset in this class. It
    /// therefore decides whether the fill has begun, not whether it finished.
    /// </summary>
    protected static bool msIsInit = false;
}
