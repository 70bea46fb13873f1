/*
 * Plays the day-change transition. ShowBoard instantiates the layer under Screen_Center and
 * localizes its labels and bonus-day sprite. Open and Close pick the bonus or regular animation
 * from GameManager's day info. FinishClose advances the game by one day, resets game info and
 * raises OnCloseFinish, while FinishOpen raises OnOpenFinish; both destroy the board.
 */
using UnityEngine;
using DG.Tweening;

public class ChangeDayBoard : MonoBehaviour
{
    public delegate void EventParams();
    public event EventParams OnOpenFinish;
    public event EventParams OnCloseFinish;

    public static ChangeDayBoard ShowBoard()
    {
        GameObject go = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/ChangedayLayer", GameObject.Find("UI Root/Screen_Center"), true);
        CandyUtils.AutoSetLabel(go);
        GameObject bonusday = WJUtils.FindGameObjectByNameInAllChildren(go, "bonusday");
        CandyUtils.SetSpriteNameByLang(bonusday);
        return go.GetComponent<ChangeDayBoard>();
    }

    public void Open()
    {
        bool isBounsDay = Singleton<GameManager>.Instance.GetDayInfo().isBounsDay;
        if (isBounsDay)
        {
            gameObject.GetComponent<Animator>().Play("Changeday_BonusOpen");
        }
        else
        {
            gameObject.GetComponent<Animator>().Play("Changeday_Open");
        }
    }


    public void Close()
    {
        bool isBounsDay = Singleton<GameManager>.Instance.GetDayInfo().isBounsDay;
        if (isBounsDay)
        {
            gameObject.GetComponent<Animator>().Play("Changeday_BonusClose");
        }
        else
        {
            gameObject.GetComponent<Animator>().Play("Changeday_Close");
        }

        // Background music switches as soon as closing starts, not when the close animation ends.
        Common.PlayBackground("BGM:bgm12");
    }

    public void FinishClose()
    {
        Singleton<GameManager>.Instance.AddOneDay(false);
        Singleton<GameManager>.Instance.ResetGameInfo();
        if (OnCloseFinish != null) OnCloseFinish();
        Destroy(gameObject);
    }

    public void FinishOpen()
    {
        // Unity defers Destroy to the end of the frame, so OnOpenFinish handlers still run while
        // the board exists.
        Destroy(gameObject);

        if (OnOpenFinish != null) OnOpenFinish();
    }

    public void FlipSound()
    {
        Common.PlaySoundEffect("P101:sfx_05");
    }
}
