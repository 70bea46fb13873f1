/*
 * Shows a calendar popup for the four seasons of nine days each, built from CalendarTemplate
 * entries. It marks birthdays, bonus days and match days, and highlights past days and the current
 * day. The popup holds two copies of the calendar. Arrow clicks draw the newly chosen season into
 * calendar2 and play a slide animation, and SwitchCalendar then redraws calendar1 with that
 * season. The start button plays the out animation, and CalendarOutFinish hides the popup with the
 * callback from SetCloseEvent.
 */
using UnityEngine;

public class P101Calender : PopupBoxBase
{
    public static P101Calender ShowDialog()
    {
        GameObject instGo = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/CalendarLayer", GameObject.Find("UI Root/Screen_Bottom"), true);
        P101Calender script = instGo.GetComponent<P101Calender>();
        script.Show(null, PopupMode.PopupByAnimation);

        Common.PlaySoundEffect("P101:sfx_08");
        GameManager.DayInfo info = Singleton<GameManager>.Instance.GetDayInfo();
        // Plays an extra sound when GameManager reports today as a bonus day.
        if (info.isBounsDay)
        {
            Common.PlaySoundEffect("P101:sfx_11");
        }

        return script;
    }

    private int mCurrentDay;
    private int mCurrentSeason;
    private int mShowSeason;
    private GameObject mCalendar1Go;
    private GameObject mCalendar2Go;
    private Animator mCalendarAnimator;

    protected override void SuperAwake()
    {
        base.SuperAwake();

        mCurrentDay = Singleton<GameManager>.Instance.GetCurrentDay();
        // The viewed season starts at the current season; only the arrows change mShowSeason
        // afterwards.
        mCurrentSeason = mShowSeason = Singleton<GameManager>.Instance.GetCurrentSeason();

        mCalendar1Go = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "calendar1");
        mCalendar2Go = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, "calendar2");
        mCalendarAnimator = this.gameObject.GetComponent<Animator>();

        SetCalendar(mCalendar1Go, mCurrentSeason);
        SetCalendar(mCalendar2Go, mCurrentSeason);

        GameObject leftarrowGo = WJUtils.FindGameObjectByNameInAllChildren(mCalendar1Go, "leftarrow");
        NGUIEventDelegate btnScript1 = leftarrowGo.AddComponent<NGUIEventDelegate>();
        btnScript1.OnSingleClick += this.OnArrowClick;

        GameObject rightarrowGo = WJUtils.FindGameObjectByNameInAllChildren(mCalendar1Go, "rightarrow");
        NGUIEventDelegate btnScript2 = rightarrowGo.AddComponent<NGUIEventDelegate>();
        btnScript2.OnSingleClick += this.OnArrowClick;

        GameObject startGo = WJUtils.FindGameObjectByNameInAllChildren(mCalendar1Go, "start");
        NGUIEventDelegate btnScript3 = startGo.AddComponent<NGUIEventDelegate>();
        btnScript3.OnSingleClick += this.OnStartClick;

        // Each season label's GameObject name is also its StringsTemplate lookup key, so renaming
        // a label changes which text it gets.
        UILabel tempLbl = WJUtils.FindComponent<UILabel>(mCalendar1Go, "@calendar:spring");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;
        tempLbl = WJUtils.FindComponent<UILabel>(mCalendar1Go, "@calendar:summer");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;
        tempLbl = WJUtils.FindComponent<UILabel>(mCalendar1Go, "@calendar:autumn");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;
        tempLbl = WJUtils.FindComponent<UILabel>(mCalendar1Go, "@calendar:winter");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;

        tempLbl = WJUtils.FindComponent<UILabel>(mCalendar2Go, "@calendar:spring");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;
        tempLbl = WJUtils.FindComponent<UILabel>(mCalendar2Go, "@calendar:summer");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;
        tempLbl = WJUtils.FindComponent<UILabel>(mCalendar2Go, "@calendar:autumn");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;
        tempLbl = WJUtils.FindComponent<UILabel>(mCalendar2Go, "@calendar:winter");
        tempLbl.text = StringsTemplate.Tem(tempLbl.name).text;
    }

    private void OnArrowClick(NGUIEventDelegate sender)
    {
        if (sender.name == "leftarrow")
        {
            mShowSeason--;
        }
        else if (sender.name == "rightarrow")
        {
            mShowSeason++;
        }

        // Seasons wrap around: from spring (1), the left arrow gives 0, which becomes 4 (winter);
        // from winter, the right arrow gives 5, which becomes 1.
        if (mShowSeason < 1)
        {
            mShowSeason = 4;
        }
        else if (mShowSeason > 4)
        {
            mShowSeason = 1;
        }

        // Only calendar2 is redrawn here; calendar1 keeps the old season until SwitchCalendar
        // runs.
        SetCalendar(mCalendar2Go, mShowSeason);

        Common.PlaySoundEffect("Common:01");

        if (sender.name == "leftarrow")
        {
            mCalendarAnimator.Play("CalendarChangeRight");
        }
        else if (sender.name == "rightarrow")
        {
            mCalendarAnimator.Play("CalendarChangeLeft");
        }
    }

    private void SetCalendar(GameObject calendar, int season)
    {
        WJUtils.FindGameObjectByName(calendar, "calendar_spring").SetActive(false);
        WJUtils.FindGameObjectByName(calendar, "calendar_summer").SetActive(false);
        WJUtils.FindGameObjectByName(calendar, "calendar_autumn").SetActive(false);
        WJUtils.FindGameObjectByName(calendar, "calendar_winter").SetActive(false);

        GameObject seasonGo;
        if (season == 1)
        {
            seasonGo = WJUtils.FindGameObjectByName(calendar, "calendar_spring");
        }
        else if (season == 2)
        {
            seasonGo = WJUtils.FindGameObjectByName(calendar, "calendar_summer");
        }
        else if (season == 3)
        {
            seasonGo = WJUtils.FindGameObjectByName(calendar, "calendar_autumn");
        }
        else if (season == 4)
        {
            seasonGo = WJUtils.FindGameObjectByName(calendar, "calendar_winter");
        }
        else
        {
            // An out-of-range season returns with all four season roots hidden and the date cells
            // left as they were.
            return;
        }
        seasonGo.SetActive(true);

        bool isCurrentSeason = (season == mCurrentSeason ? true : false);

        // Each date's template key is "season:day", for example "2:5" for the fifth day of summer.
        for (int t = 1; t <= 9; t++)
        {
            GameObject dateGo = WJUtils.FindGameObjectByName(calendar, "date" + t);

            //birthday
            CalendarTemplate temp = CalendarTemplate.Tem(string.Format("{0}:{1}", season, t));
            GameObject birthdayGo = WJUtils.FindGameObjectByName(dateGo, "birthday");
            // An empty birthName hides the birthday marker; any other value picks the npc sprite
            // "calendar_" followed by that name.
            if (temp.birthName != string.Empty)
            {
                birthdayGo.SetActive(true);

                UISprite npcSp = WJUtils.FindGameObjectByName(birthdayGo, "npc").GetComponent<UISprite>();
                npcSp.spriteName = "calendar_" + temp.birthName;
            }
            else
            {
                birthdayGo.SetActive(false);
            }

            //bonusday
            GameObject bonusdayGo = WJUtils.FindGameObjectByName(dateGo, "bonusday");
            if (temp.bonusDay)
            {
                bonusdayGo.SetActive(true);
            }
            else
            {
                bonusdayGo.SetActive(false);
            }

            //matchday
            GameObject matchdayGo = WJUtils.FindGameObjectByName(dateGo, "matchday");
            if (temp.matchDay)
            {
                matchdayGo.SetActive(true);
            }
            else
            {
                matchdayGo.SetActive(false);
            }

            //dayarrow
            GameObject dayarrowGo = WJUtils.FindGameObjectByName(dateGo, "dayarrow");
            dayarrowGo.SetActive(false);

            // calendarDate3 is the default. In the current season, the current day gets
            // calendarDate2 and the arrow, earlier days get calendarDate1, and later days keep
            // calendarDate3. Other seasons show every day as calendarDate3.
            UISprite dateSp = dateGo.GetComponent<UISprite>();
            dateSp.spriteName = "calendarDate3";
            if (isCurrentSeason)
            {
                if (mCurrentDay == t)
                {
                    dayarrowGo.SetActive(true);
                    dateSp.spriteName = "calendarDate2";
                }
                else if (t < mCurrentDay)
                {
                    dateSp.spriteName = "calendarDate1";
                }
            }
        }
    }

    private void OnStartClick(NGUIEventDelegate sender)
    {
        Common.PlaySoundEffect("Common:01");

        // Closing goes through the animation; the popup is hidden only when CalendarOutFinish
        // runs.
        mCalendarAnimator.Play("CalendarOut");

        Common.PlaySoundEffect("Candy:p101_vo10");
    }

    private ED_Void mOnclosed;

    public void SetCloseEvent(ED_Void onclosed)
    {
        mOnclosed = onclosed;
    }

    public void CalendarOutFinish()
    {
        // mOnclosed is read at hide time, so SetCloseEvent must be called before this for the
        // callback to fire.
        this.gameObject.GetComponent<P101Calender>().Hide(mOnclosed, true);
    }

    /// <summary>
    /// Copies the viewed season onto calendar1 so that it matches calendar2 after a slide.
    /// </summary>
    public void SwitchCalendar()
    {
        SetCalendar(mCalendar1Go, mShowSeason);
    }
}
