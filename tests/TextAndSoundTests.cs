// Texts by the language setting (StringsTemplate, CandyUtils) and sound rows played through Common
// on WJSound2D with their mutex rules.
using System;
using System.IO;
using System.Linq;
using TORVILOR;
using UnityEngine;
using Xunit;

public class TextAndSoundTests : EngineTest
{
    // StringsTemplate reads the language once per process; this reloads it.
    class Strings : StringsTemplate
    {
        public static void Reload(SettingAsset.LanguageType language)
        {
            SettingReader.ScriptableObject.Language = language;
            msIsInit = false;
            msData.Clear();
        }
    }

    [Fact]
    public void TextsAndSpritesFollowTheLanguageWithTheSameKeysInBoth()
    {
        GameObject panel = new GameObject("panel");
        UILabel title = new GameObject("@info:title", typeof(UILabel)).GetComponent<UILabel>();
        title.transform.SetParent(panel.transform, false);
        try
        {
            Strings.Reload(SettingAsset.LanguageType.Chinese);
            string[] chineseKeys = StringsTemplate.Lis().Select(t => t.key).OrderBy(k => k).ToArray();
            Assert.Equal("联系我们", StringsTemplate.Tem("@info", "contact_us").text);
            CandyUtils.AutoSetLabel(panel);
            Assert.Equal("信息", title.text);
            Assert.Equal("purchased_cn", CandyUtils.GetSpriteNameByLang("purchased"));

            Strings.Reload(SettingAsset.LanguageType.English);
            Assert.Equal("Contact Us", StringsTemplate.Tem("@info:contact_us").text);
            CandyUtils.AutoSetLabel(panel);
            Assert.Equal("Info", title.text);
            Assert.Equal("purchased", CandyUtils.GetSpriteNameByLang("purchased"));
            Assert.Equal(chineseKeys, StringsTemplate.Lis().Select(t => t.key).OrderBy(k => k).ToArray());
            Assert.Null(StringsTemplate.Tem("@info:nothing"));
        }
        finally
        {
            Strings.Reload(SettingAsset.LanguageType.English);
        }
    }

    // Runs action and counts the stand-in's "PlayEffect <clip>" log lines.
    static int Plays(string clipPrefix, Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString().Split('\n').Count(l => l.StartsWith("WJSound2D.PlayEffect " + clipPrefix));
    }

    [Fact]
    public void SoundKeysPlayStopTheirStopKeysAndWaitForTheirMutexKeys()
    {
        Common.PlaySoundEffect("Candy:candy_openning1");
        Assert.True(Common.IsPlaySoundEffect("Candy:candy_openning1"));
        Common.PlaySoundEffect("Candy:candy_openning2");
        Assert.True(Common.IsPlaySoundEffect("Candy:candy_openning2"));
        Assert.False(Common.IsPlaySoundEffect("Candy:candy_openning1"));
        Assert.False(WJSound2D.IsEffectPlaying("Candy_candy_openning1"));
        Common.StopSoundEffect("Candy:candy_openning2");
        Assert.False(WJSound2D.IsEffectPlaying("Candy_candy_openning2"));

        // Candy:tone waits while a laugh of its mutex list plays.
        Common.PlaySoundEffect("Boy:happy");
        Assert.Equal(0, Plays("voice_candy_tone", () => Common.PlaySoundEffect("Candy:tone")));
        EngineLoop.Run(1.1f);
        Assert.Equal(1, Plays("voice_candy_tone", () => Common.PlaySoundEffect("Candy:tone")));

        // A row with a Duration counts as playing for that long.
        Assert.Equal(1, Plays("", () => Common.PlaySoundEffect("P001:sfx_19")));
        EngineLoop.Run(0.5f);
        Assert.Equal(0, Plays("", () => Common.PlaySoundEffect("P001:sfx_19")));
        EngineLoop.Run(0.4f);
        Assert.Equal(1, Plays("", () => Common.PlaySoundEffect("P001:sfx_19")));

        // Mutex lists hold keys, not clips: Common:12 playing the same clip does not hold back Common:movein.
        Common.PlaySoundEffect("Common:movein");
        Assert.Equal(0, Plays("Common_movein", () => Common.PlaySoundEffect("Common:movein")));
        EngineLoop.Run(1.1f);
        Common.PlaySoundEffect("Common:12");
        Assert.Equal(1, Plays("Common_movein", () => Common.PlaySoundEffect("Common:movein")));
    }
}
