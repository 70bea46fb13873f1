/*
 * Runs the title screen. It creates a hidden home toolbar, plays the title intro in a language
 * skin, and keeps the start button at scale zero. When the intro ends, the toolbar slides in and
 * the button pops in with a spin, then wobbles in an endless loop. Start sends first-time players
 * to the P107 poster, and otherwise to P103 on match days or P101 on other days.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class P201Scene : PBase
{
    HomeToolbar homeToolbar;
    SkeletonAnimation titleSk;
    GameObject startBtn;

    protected override void SuperAwake()
    {
        // Setup runs before base.SuperAwake at the end of the method.
        GameObject toolbarGo = Common.InstantiateDump("UI/Base/Perfabs/HomeToolbar", GameObject.Find("UI Root"), true);
        homeToolbar = toolbarGo.GetComponent<HomeToolbar>();
        homeToolbar.MoveOut();

        titleSk = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgLayer"), "title").GetComponent<SkeletonAnimation>();
        if (CandyUtils.IsChinese())
        {
            titleSk.skeleton.SetSkin("chinese");
        }
        else
        {
            titleSk.skeleton.SetSkin("english");
        }
        // Subscribed before the intro starts, so the end of aniIn is caught; the queued idle loop
        // also fires Complete but is ignored.
        titleSk.state.Complete += TitleSkComplete;
        titleSk.state.SetAnimation(0, "aniIn", false);
        titleSk.state.AddAnimation(0, "aniIdle", true, 0f);

        startBtn = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("frontLayer"), "start");
        // Scale zero hides the button until the intro finishes.
        startBtn.transform.localScale = Vector3.zero;
        startBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnStartClick;


        base.SuperAwake();
        Common.PlaySoundEffect("Homepage:01");
    }

    void OnStartClick(NGUIEventDelegate sender)
    {
        // A 2 s window ignores repeat taps while the scene changes.
        if (WJUtils.CanClick("start", 2f))
        {
            Common.PlaySoundEffect("Homepage:02");
            WJUtils.ShowChartboostOnPlayButton();
            // The flag is stored in PlayerPrefs the first time, so the poster appears only once
            // while the prefs remain.
            if (PlayerPrefs.GetInt("IsShowP107", 0) >= 1)
            {
                if (GameManager.Instance.GetDayInfo().isMatchDay)
                {
                    LoadingScene.GotoScene(GameManager.Instance.GetSceneName(PageNumber.P103), "P251_Loading", 1f);
                }
                else
                {
                    LoadingScene.GotoScene(GameManager.Instance.GetSceneName(PageNumber.P101), "P251_Loading", 1f);
                }
            }
            else
            {
                PlayerPrefs.SetInt("IsShowP107", 1);
                LoadingScene.GotoScene(GameManager.Instance.GetSceneName(PageNumber.P107), "P251_Loading", 1f);
            }

        }
    }

    void TitleSkComplete(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.name == "aniIn")
        {
            homeToolbar.MoveIn();
            WJUtils.ShowMoreGameButton(-1, -1, 74, 74, "YOUR_MORE_GAMES_LIST_ID", "market://search?q=examplestudio&c=apps", '1', false);
            Sequence seq = DOTween.Sequence();
            seq.Append(startBtn.transform.DOScale(1f, 0.5f).SetEase(Ease.InSine));
            // Inserted at time 0, so the 360° spin runs alongside the 0.5 s scale-up.
            seq.Insert(0, startBtn.transform.DORotate(new Vector3(0f, 0f, 360f), 0.5f, RotateMode.LocalAxisAdd));
            seq.OnComplete(delegate()
            {
                Sequence seq2 = DOTween.Sequence();
                // Four 0.2 s steps squash and stretch the button; the whole 0.8 s cycle restarts
                // forever.
                seq2.Append(startBtn.transform.DOScale(new Vector3(1.03f, 0.97f, 1f), 0.2f).SetEase(Ease.Linear));
                seq2.Append(startBtn.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f)).SetEase(Ease.Linear);
                seq2.Append(startBtn.transform.DOScale(new Vector3(0.97f, 1.03f, 1f), 0.2f).SetEase(Ease.Linear));
                seq2.Append(startBtn.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.Linear));
                seq2.SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            });

        }
    }

    protected override void SuperStart()
    {
        base.SuperStart();
    }

    protected override void SuperDestroy()
    {
        // The more-games button shown after the intro is removed when leaving the title screen.
        WJUtils.HideMoreGameButton();
        base.SuperDestroy();
    }

    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();
    }

    protected override PageNumber GetPageNum()
    {
        return PageNumber.P201;
    }
}
