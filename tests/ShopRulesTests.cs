// The shop day's rules in GameManager: days and seasons, customers and their wants, the time of day,
// hearts and the house level cost.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using GM = GameManager;

public class ShopRulesTests : EngineTest
{
    /// <summary>
    /// Resolved on every use, so each test reads whatever instance the singleton holds at that
    /// moment.
    /// </summary>
    static GM Gm { get { return Singleton<GM>.Instance; } }

    // The day before the next AddOneDay (the manager's own first day is made first).
    static void SetDay(int season, int day)
    {
        // Calling GetDayInfo before the writes makes the manager set up its own first day. The
        // writes then replace what the next AddOneDay starts from.
        Assert.NotNull(Gm.GetDayInfo());
        // Season 1 is Spring. For example, SetDay(1, 8) followed by AddOneDay gives Spring day 9.
        PlayerPrefs.SetInt("Season", season);
        PlayerPrefs.SetInt("Day", day);
    }

    [Fact]
    public void NewGameStartsOnSpringDayOneAndKeepsItsDefaultsOnTheNextLaunch()
    {
        GM.DayInfo day = Gm.GetDayInfo();
        // Comparing tuples checks season, day and time of day in one assertion, and a failure
        // shows all three values.
        Assert.Equal((GM.Season.Spring, 1, GM.DayTime.Day), (day.season, day.day, day.dayTime));
        Assert.True(day.isFirstInMain);
        Assert.False(day.isMatchDay);
        Assert.Equal(8, Gm.GetHeartNum());
        Assert.True(P101DecoBoard.IsUnlockDeco("floor", 1) && P101DecoBoard.IsUnlockDeco("sign", 1));
        Assert.Equal(PageNumber.P003, Gm.GetCurrentMiniGameInfo().gameNumber);

        // The next launch is the next day; the first-launch hearts are not given again.
        Gm.SetHeartNum(20);
        // Reset acts as the next launch. The saved prefs survive it, so the day advances from 1 to
        // 2 and the 20 hearts set above remain.
        EngineLoop.Reset();
        Assert.Equal(2, Gm.GetDayInfo().day);
        Assert.Equal(20, Gm.GetHeartNum());
    }

    [Fact]
    public void AddOneDayRollsDayNineIntoTheNextSeasonAndDayNineIsAMatchDay()
    {
        SetDay(1, 8);
        Gm.AddOneDay();
        GM.DayInfo day = Gm.GetDayInfo();
        Assert.Equal((GM.Season.Spring, 9), (day.season, day.day));
        Assert.True(day.isMatchDay);
        // Three judges with distinct names. Each judge's cloth number lies in 1 to 3.
        Assert.Equal(3, day.judgesName.Distinct().Count());
        Assert.All(day.judgesClothNo, c => Assert.InRange(c, 1, 3));
        // Nothing is bought: the match cake is one of the free ones, with one want per step.
        Assert.Contains(day.matchGameNumber, new[] { PageNumber.P001, PageNumber.P002, PageNumber.P004 });
        Assert.Equal(3, day.wantData.Count);

        // Day 9 is the last day of a season: the next day is Summer day 1.
        Gm.AddOneDay();
        day = Gm.GetDayInfo();
        Assert.Equal((GM.Season.Summer, 1), (day.season, day.day));
        Assert.False(day.isMatchDay);

        // After day 9 of season 4, the calendar wraps to Spring day 1.
        SetDay(4, 9);
        Gm.AddOneDay();
        Assert.Equal((GM.Season.Spring, 1), (Gm.GetDayInfo().season, Gm.GetDayInfo().day));
        // Passing true makes the next day, Spring 2, a match day even though it is not day 9.
        Gm.AddOneDay(true);
        Assert.True(Gm.GetDayInfo().isMatchDay);
    }

    // Puts value where the step of module keeps what the player made.
    static void Make(GM.MiniGameInfo info, PageNumber module, int value)
    {
        // P901 and P916 write the same field, as do P903, P904 and P912. An unknown module throws,
        // so a want this helper cannot fill fails the test instead of passing silently.
        switch (module)
        {
            case PageNumber.P901: case PageNumber.P916: info.p901_colorFlourNo = value; break;
            case PageNumber.P903: case PageNumber.P904: case PageNumber.P912: info.p903_shapeNoList.Add(value); break;
            // Each cream entry is a pair whose second element holds the value. The first element
            // is 0.
            case PageNumber.P906: info.p906_creamInfo.Add(new List<int> { 0, value }); break;
            // Writes index 2, so the macaron sugar list must already hold at least three entries.
            case PageNumber.P914: info.p914_macaronSugarList[2] = value; break;
            case PageNumber.P918: info.p918_drawCreamNoList.Add(value); break;
            case PageNumber.P919: info.p919_fruitNoList.Add(value); break;
            default: throw new System.ArgumentException(module.ToString());
        }
    }

    [Fact]
    public void CustomersComeWithOneWantTwoAtATimeAndEveryThirdAsksForALockedCake()
    {
        GM.ModelInfo first = Gm.CreateNewModel();
        Assert.Contains(first.pageNumber, new[] { PageNumber.P001, PageNumber.P002, PageNumber.P004 });
        Assert.Equal(GM.ModelState.New, first.modelState);
        KeyValuePair<PageNumber, int> want = Assert.Single(first.wantDataDic);

        // CheckIsGetWantData compares the wants with the current mini game info, so the customer's
        // cake must be selected first.
        Gm.SetMiniGameNumber(first.pageNumber);
        Assert.False(Gm.CheckIsGetWantData(first.wantDataDic));
        Make(Gm.GetCurrentMiniGameInfo(), want.Key, want.Value);
        Assert.True(Gm.CheckIsGetWantData(first.wantDataDic));
        // An empty want dictionary returns false, not a vacuous true.
        Assert.False(Gm.CheckIsGetWantData(new Dictionary<PageNumber, int>()));

        GM.ModelInfo second = Gm.CreateNewModel();
        Assert.NotEqual(first.sitNo, second.sitNo);
        Assert.NotEqual(first.modelName, second.modelName);
        // A third customer while two are seated gets ModelName.None, and the list stays at two.
        Assert.Equal(NpcBase.ModelName.None, Gm.CreateNewModel().modelName);
        Assert.Equal(2, Gm.mCurrentModelInfoList.Count);

        // Removing the first customer frees its seat. The next customer takes that seat and asks
        // for one of the other three cakes.
        Gm.RemoveModelByName(first.modelName);
        GM.ModelInfo third = Gm.CreateNewModel();
        Assert.Contains(third.pageNumber, new[] { PageNumber.P003, PageNumber.P005, PageNumber.P006 });
        Assert.Equal(first.sitNo, third.sitNo);
    }

    [Fact]
    public void OnABirthdayTheBirthdayModelOrdersTheCreamCakeOnce()
    {
        // Day 6 becomes day 7, which is a birthday.
        SetDay(1, 6);
        Gm.AddOneDay();
        Assert.True(Gm.GetDayInfo().isBirthDay);
        GM.ModelInfo boy = Gm.CreateNewModel();
        Assert.Equal((NpcBase.ModelName.Boy, true, PageNumber.P001), (boy.modelName, boy.isBirthDay, boy.pageNumber));
        // Creating the birthday model clears the day's flag, so only one customer per birthday
        // gets it.
        Assert.False(Gm.GetDayInfo().isBirthDay);
        Assert.False(Gm.CreateNewModel().isBirthDay);
    }

    [Fact]
    public void FinishedCakesMoveTheDayToNightThenCloseHeartsCapAndLevelCostsComeFromTheTemplate()
    {
        // One finished cake keeps Day, the second gives Night and the third gives Close.
        // makeCakeCount counts all three.
        Gm.FinishGame();
        Assert.Equal(GM.DayTime.Day, Gm.GetDayInfo().dayTime);
        Gm.FinishGame();
        Assert.Equal(GM.DayTime.Night, Gm.GetDayInfo().dayTime);
        Gm.FinishGame();
        Assert.Equal(GM.DayTime.Close, Gm.GetDayInfo().dayTime);
        Assert.Equal(3, Gm.GetDayInfo().makeCakeCount);

        // Hearts are capped, so 1500 is stored as 999.
        Gm.SetHeartNum(1500);
        Assert.Equal(999, Gm.GetHeartNum());

        Assert.Equal(1, Gm.GetHouseLevel());
        // The cost is read per level from the level template: 10 at level 1, 83 at level 4 and 1
        // at level 5.
        Assert.Equal(10, Gm.GetNeedLevelUpNum());
        Gm.SetHouseLevel(4);
        Assert.Equal(83, Gm.GetNeedLevelUpNum());
        Gm.SetHouseLevel(5);
        Assert.Equal(1, Gm.GetNeedLevelUpNum());
    }
}
