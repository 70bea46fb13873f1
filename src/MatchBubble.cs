/*
 * Fills this bubble with one icon for each wanted item of the current day and shows or hides each
 * item's check mark by whether that item has been obtained. It also plays the bubble's in and out
 * animations. Awake caches the Animator that ShowBubble and HideBubble use, so those two work only
 * after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;

public class MatchBubble : MonoBehaviour
{
    private Animator mAnimator;

    private void Awake()
    {
        GameManager.DayInfo dayInfo = Singleton<GameManager>.Instance.GetDayInfo();
        GameManager.MiniGameInfo miniInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
        mAnimator = gameObject.GetComponent<Animator>();

        // 初始化上面三個想要蛋糕的圖
        List<PageNumber> wantKeys = new List<PageNumber>(dayInfo.wantData.Keys); // 想要蛋糕的第幾個的索引值
        // Children are matched by position: the i-th key of wantData, in dictionary enumeration
        // order, fills the child named bubble(i+1). A day with three wants therefore fills
        // bubble1, bubble2 and bubble3.
        for (int i = 0; i < wantKeys.Count; i++)
        {
            GameObject bubbleIcon = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "bubble" + (i + 1));
            GameObject icon = WJUtils.FindGameObjectByName(bubbleIcon, "icon");
            int wantNo = 0;
            // The key comes from the same dictionary, so this lookup finds it. wantNo would stay 0
            // only if the key were missing.
            dayInfo.wantData.TryGetValue(wantKeys[i], out wantNo);
            icon.GetComponent<UISprite>().spriteName = Singleton<GameManager>.Instance.GetWantSpriteName(dayInfo.matchGameNumber, wantKeys[i], wantNo);
            icon.GetComponent<UISprite>().MakePixelPerfect();
            GameObject corret = WJUtils.FindGameObjectByName(bubbleIcon, "correct");
            if (Singleton<GameManager>.Instance.CheckIsGetWantData(wantKeys[i], wantNo) == true)
            {                
                corret.SetActive(true);
            }
            else
            {                
                corret.SetActive(false);
            }
        }
    }

    public void ShowBubble()
    {
        mAnimator.Play("MatchBubbleIn");
    }

    public void HideBubble()
    {
        mAnimator.Play("MatchBubbleOut");
    }
}
