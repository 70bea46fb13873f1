/*
 * Shows the match result: the day's three judges, three plates, and the player's cake on the plate
 * whose number equals the score. InitWithData recomputes that score (matchTime) through
 * JudgeWantData, lays out plates and a medal, and saves the medal name to PlayerPrefs under
 * "LastMedal". OnFinishLoading then reveals the win light and candy layer on timed sequences
 * before offering the next button. Next ends the day and returns to P101.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class P106Match3 : PBase
{

    GameObject mWinLightGo;
    GameObject mCandyLayer;
    UISprite mMedalSp;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P106;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();

        InitWithData();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
        Common.PlaySoundEffect("Candy:p101_vo02");
        Common.PlaySoundEffect("P101:sfx_16");
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(3f);
        // After 3 s: with a winning plate, the light shows, then 1 s later the candy layer and
        // next button; without one, the candy layer shows at once playing a looping angry
        // animation.
        seq.OnComplete(delegate()
        {
            // mWinLightGo is set only when matchTime is 1 to 3, so a score of 0 or above 3 takes
            // the else branch.
            if (mWinLightGo != null)
            {
                mWinLightGo.SetActive(true);
                Common.PlaySoundEffect("P101:sfx_17");
                Sequence seq2 = DOTween.Sequence();
                seq2.AppendInterval(1f);
                seq2.OnComplete(delegate()
                {
                    if (mCandyLayer != null)
                    {
                        Common.PlaySoundEffect("P101:sfx_18");
                        mCandyLayer.SetActive(true);
                    }
                    ShowNextBtn();
                });
            }
            else
            {
                if (mCandyLayer != null)
                {
                    Common.PlaySoundEffect("P101:sfx_18");
                    mCandyLayer.SetActive(true);
                    Spine.Unity.SkeletonAnimation candySk = WJUtils.FindGameObjectByName(mCandyLayer, "candy").GetComponent<Spine.Unity.SkeletonAnimation>();
                    candySk.state.SetAnimation(0, "aniAngry", true);
                }
                ShowNextBtn();
            }
        });
    }

    void InitWithData()
    {
        GameManager.DayInfo dayInfo = GameManager.Instance.GetDayInfo();
        GameManager.MiniGameInfo miniGameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        List<NpcBase.ModelName> judgeNames = dayInfo.judgesName;
        GameObject npcLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "npcLayer");
        //load npcs
        for (int i = 0; i < 3; i++)
        {
            // Reads indices 0 to 2, so judgesName and judgesClothNo need at least three entries.
            string modelName = NpcBase.GetModelNameStr(judgeNames[i]);
            GameObject npcPosGo = WJUtils.FindGameObjectByName(npcLayer, "npcPos" + (i + 1));
            GameObject npcGo = WJUtils.FindGameObjectByName(npcPosGo, modelName);
            GameObject skGo = WJUtils.InstantiatePrefab(string.Format("Spine/npc/Perfabs/{0}Animation", modelName), npcGo);
            skGo.ResetTransform();
            skGo.GetComponent<MeshRenderer>().sortingOrder = 1;
            skGo.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "aniIdle", true);
            skGo.GetComponent<NpcModel>().ChangeCloth(dayInfo.judgesClothNo[i]);
            // Glasses are put on 0.2 s after the outfit change, through Unity's delayed call by
            // method name.
            skGo.GetComponent<NpcModel>().Invoke("WearSunGlass", 0.2f);
        }

        // Must come before matchTime is read below, since it resets and recounts it.
        JudgeWantData();


        int matchNo = miniGameInfo.matchTime;
        string cakeName = CakeBase.GetCakeName((CakeBase.CakeType)dayInfo.matchGameNumber).ToLower();
        List<int> numberList = new List<int> { 1, 2, 3, 4, 5 };
        // Drops the cake number removed in P105, leaving four. At most three are drawn for the
        // plates, so the list can't run out.
        numberList.Remove(miniGameInfo.matchRemovedCakeNo);
        numberList.Reshuffle();
        //load plates
        for (int i = 0; i < 3; i++)
        {
            GameObject bgGo = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "plate" + (i + 1));
            GameObject posGo = WJUtils.FindGameObjectByName(bgGo, "cakepos");
            // E.g. a score of 2 puts the player's cake and the win light on plate 2, and the other
            // plates get shuffled regular cakes.
            if (matchNo == (i + 1))
            {
                mWinLightGo = WJUtils.FindGameObjectByName(bgGo, "lightLayer");
                UI2DSprite cakeSp = NGUITools.AddWidget<UI2DSprite>(posGo, 10);
                cakeSp.sprite2D = CandyUtils.GetSprite("MatchCake");
                cakeSp.pivot = UIWidget.Pivot.Bottom;
                cakeSp.transform.localPosition = Vector3.zero;
                cakeSp.width = 494;
                cakeSp.height = 535;
                cakeSp.transform.localScale = Vector3.one * 0.8f;
            }
            else
            {
                // This is a cake number from the list, not a position.
                int removeIndex = numberList[0];
                numberList.RemoveAt(0);
                UISprite cakeSp = WJNGUITools.AddSprite(posGo, Resources.Load<UIAtlas>("UI/Game/P101_MainUI/P101_Main_Recipe_Icon"), cakeName + removeIndex, 2);
                cakeSp.pivot = UIWidget.Pivot.Bottom;
                cakeSp.transform.localPosition = Vector3.zero;
            }
        }

        mCandyLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "candyLayer");
        mMedalSp = WJUtils.FindGameObjectByNameInAllChildren(mCandyLayer, "medalSp").GetComponent<UISprite>();
        // A score of 1 gives medal3, 2 gives medal2 and 3 gives medal1; any other score hides the
        // medal.
        if (matchNo == 1)
        {
            mMedalSp.spriteName = "medal3";
        }
        else if (matchNo == 2)
        {
            mMedalSp.spriteName = "medal2";
        }
        else if (matchNo == 3)
        {
            mMedalSp.spriteName = "medal1";
        }
        else
        {
            mMedalSp.spriteName = string.Empty;
            mMedalSp.gameObject.SetActive(false);
        }
        mMedalSp.GetComponent<UISprite>().MakePixelPerfect();
        // For a score above 3 the sprite name is already empty, so that case also saves an empty
        // string.
        if (matchNo == 0)
        {
            PlayerPrefs.SetString("LastMedal", string.Empty);
        }
        else
        {
            PlayerPrefs.SetString("LastMedal", mMedalSp.spriteName);
        }

        GameObject result = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "matchtext1n");
        result.GetComponent<UISprite>().spriteName = CandyUtils.GetSpriteNameByLang("resulttext");
    }


    /// <summary>
    /// Resets matchTime to 0, then adds one for each wantData entry that CheckIsGetWantData accepts
    /// with its stored value. The keys are copied to a list before looping, and each lookup uses a
    /// key taken from the dictionary, so TryGetValue finds it.
    /// </summary>
    void JudgeWantData()
    {
        GameManager.MiniGameInfo miniGameInfo = GameManager.Instance.GetCurrentMiniGameInfo();
        GameManager.DayInfo dayInfo = GameManager.Instance.GetDayInfo();
        miniGameInfo.matchTime = 0;
        List<PageNumber> keyList = new List<PageNumber>(dayInfo.wantData.Keys);
        for (int i = 0; i < keyList.Count; ++i)
        {
            int value = 0;
            dayInfo.wantData.TryGetValue(keyList[i], out value);
            if (GameManager.Instance.CheckIsGetWantData(keyList[i], value))
            {
                miniGameInfo.matchTime++;
            }
        }
    }

    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();
        // Counts a finished day before the day is advanced and P101 reloads.
        WJUtils.UmengEvent("calendar_fullday");
        GameManager.Instance.AddOneDay(false);
        LoadingScene.GotoScene(GameManager.Instance.GetSceneName(PageNumber.P101), "P251_Loading", 1f);
    }
}
