/*
 * Opens a match day: it places three judges from the day's data, each with a hidden bubble showing
 * one wanted item. After loading, it brings the bubbles in one after another and then lets the
 * next button start the day's match mini game. InitWithData fills mBubbleList during SuperAwake,
 * and OnFinishLoading reads it afterwards, so the list must exist before loading finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class P103Match1 : PBase
{
    private List<GameBubble> mBubbleList;

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P103;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();
        InitWithData();
    }

    private void InitWithData()
    {
        GameManager.DayInfo info = Singleton<GameManager>.Instance.GetDayInfo();
        // Exactly three judges are placed. judgesName, judgesClothNo and wantData must each have
        // at least three entries. Judge i is paired with the i-th key of wantData.
        List<NpcBase.ModelName> judgeNames = info.judgesName;

        // 初始化npc
        GameObject npcLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "npcLayer");
        Dictionary<PageNumber, int> wantData = info.wantData;
        List<PageNumber> wantKeys = new List<PageNumber>(wantData.Keys); // 想要蛋糕的第幾個的索引值
        mBubbleList = new List<GameBubble>();
        //有三個npc
        for (int i = 0; i < 3; i++)
        {
            string modelName = NpcBase.GetModelNameStr(judgeNames[i]);
            GameObject npcPosObj = WJUtils.FindGameObjectByName(npcLayer, "npcPos" + (i + 1));
            // The prefab is placed in a container, named after the model, under its position
            // object.
            GameObject npcContainer = WJUtils.FindGameObjectByName(npcPosObj, modelName);
            GameObject npc = WJUtils.InstantiatePrefab("Spine/npc/Perfabs/" + modelName + "Animation", npcContainer);
            CandyUtils.ResetTransform(npc);
            npc.GetComponent<MeshRenderer>().sortingOrder = 1;
            npc.GetComponent<NpcModel>().ChangeCloth(info.judgesClothNo[i]);            
            // The sunglasses are put on 0.2 s later through Invoke, which finds the method by its
            // name string.
            npc.GetComponent<NpcModel>().Invoke("WearSunGlass", 0.2f);
            npc.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "aniIdle", true);

            // 根據ModelName安放subtitle            
            GameObject bubblePos = WJUtils.FindGameObjectByNameInAllChildren(npc, "bubble01");
            // The ratio of the judge's world scale to the anchor's world scale cancels the
            // anchor's own scaling, then 0.025 * 0.7 = 0.0175 shrinks it. For example, a judge x
            // of 2, an anchor x of 4 and a local scale of 1 give 0.5 * 1 * 0.0175 = 0.00875.
            Vector3 originLocalScale = bubblePos.transform.lossyScale;
            Vector3 subtitleScale = npc.transform.lossyScale;
            bubblePos.transform.localScale = ((subtitleScale.x / originLocalScale.x) * bubblePos.transform.localScale) * 0.025f * 0.7f;

            GameObject bubble = WJUtils.InstantiatePrefab("UI/Game/P101_MainUI/Prefabs/bubble", bubblePos);
            CandyUtils.ResetTransform(bubble);
            GameBubble gameBubble = bubble.GetComponent<GameBubble>();

            gameBubble.SetAtlas("UI/Game/P101_MainUI/npcwanticon");
            int no = 0;
            // The key comes from wantData itself, so the lookup succeeds.
            wantData.TryGetValue(wantKeys[i], out no);
            gameBubble.SetIconName(Singleton<GameManager>.Instance.GetWantSpriteName(info.matchGameNumber, wantKeys[i], no));
            // Hidden without animation so OnFinishLoading can animate it in later.
            gameBubble.HideNoAni();
            mBubbleList.Add(gameBubble);
        }

        // 設置蛋糕圖示
        GameObject cakeIcon1 = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cakeicon1");
        // For example, matchGameNumber 3 gives the sprite name commonGames03.
        cakeIcon1.GetComponent<UISprite>().spriteName = "commonGames0" + (int)info.matchGameNumber;
        cakeIcon1.GetComponent<UISprite>().MakePixelPerfect();

        GameObject cakeIcon2 = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "cakeicon2");
        cakeIcon2.GetComponent<UISprite>().spriteName = "commonGames0" + (int)info.matchGameNumber;
        cakeIcon2.GetComponent<UISprite>().MakePixelPerfect();
        
        GameObject text = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "matchtext1In");
        text.GetComponent<UISprite>().spriteName = CandyUtils.GetSpriteNameByLang("matchtext");
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();

        // Counter starts at 1, so the three bubbles appear at 4.0, 4.5 and 5.0 s after loading.
        // The next button appears at 3.5 s, before any bubble.
        int counter = 1;
        foreach (GameBubble bubble in mBubbleList)
        {
            Sequence showupSequence = DOTween.Sequence();
            showupSequence.AppendInterval(3.5f + 0.5f * counter);            
            showupSequence.OnComplete(() =>
            {
                Common.PlaySoundEffect("P101:sfx_12");
                bubble.Show();
            });
            counter++;
        }

        Sequence showCloseButtonSequence = DOTween.Sequence();
        showCloseButtonSequence.AppendInterval(3.5f);
        showCloseButtonSequence.OnComplete(() =>
        {
            ShowNextBtn();
        });

        Common.PlaySoundEffect("Candy:p101_vo01");
    }

    protected override void OnClickNextButton()
    {
        base.OnClickNextButton();

        GameManager.DayInfo dayInfo = Singleton<GameManager>.Instance.GetDayInfo();
        Singleton<GameManager>.Instance.mCurrentModelInfo = null;
        // Starts the day's match game with no customer and with isMatch set, unlike the free cake
        // making started from the recipe page.
        Singleton<GameManager>.Instance.SetMiniGameNumber((PageNumber)dayInfo.matchGameNumber);
        Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().npcName = NpcBase.ModelName.None;
        Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().isBirthDay = false;
		Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().isMatch = true;

        PageNumber nextSubPage = Singleton<GameManager>.Instance.GetNextModule();
        PageNumber curSubPage = Singleton<GameManager>.Instance.GetCurrentModuleScene();
        string nextSceneName = Singleton<GameManager>.Instance.GetSceneName(curSubPage);
        LoadingScene.GotoScene(nextSceneName, "P251_Loading", 1.0f);
    }
}
