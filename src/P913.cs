/*
 * Runs the macaron piping step, where three macarons are shown one after another, each with its
 * own shape and a shared shell color. The cream bottles report each finished drawing through
 * onDrawFinish. Awake picks random shapes and a color and, outside debug mode, replaces them with
 * values from the current mini-game info. Start then loads the shell atlas, subscribes to the
 * bottles and dresses the first macaron. m_CakeFinishedCount is the index of the macaron being
 * decorated, and OnDrawFinish, ChangeCake and ChangeCakeCream all read it. After the third
 * drawing, the chosen cream colors are written back and the step moves on.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 馬卡龍裱花
/// </summary>
public class P913 : MainStepBase
{
    /// <summary>
    /// When true, the random data from InitSceneData is kept and the step never writes results or
    /// advances.
    /// </summary>
    public bool isDebug;
    public CreamBottles_P913 m_CreamBottels;
    public Animator m_SceneAnimtor;
    public GameObject m_Cake;
    public string m_CakeAtlasPath;

    private int m_CakeColorNumber;
    /// <summary>
    /// Shape number for each of the three macarons, indexed by m_CakeFinishedCount.
    /// </summary>
    private List<int> m_ShapeNumberList;
    private List<int> m_CakeCreamList;
    /// <summary>
    /// Number of macarons already creamed, from 0 to 3, and so also the index of the macaron
    /// currently on screen.
    /// </summary>
    private int m_CakeFinishedCount;

    //getpagenum
    #region
    protected override PageNumber GetPageNum()
    {
        return PageNumber.P913;
    }
    #endregion

    //init data
    #region
    protected override void SuperAwake()
    {
        base.SuperAwake();

        // Random data is built first so the scene has values in debug mode; InData then overwrites
        // it for real play.
        InitSceneData();

        if (!isDebug)
        {
            InData();
        }
    }

    protected override void SuperStart()
    {
        base.SuperStart();

        InitGameObjects();

    }

    protected override void SuperDestroy()
    {
        base.SuperDestroy();
        
    }
    #endregion

    //路徑正式確定下來之后進行遊戲對象初始化
    protected override void OnFinishLoading()
    {
        base.OnFinishLoading();

        m_CreamBottels.gameObject.SetActive(true);

        m_SceneAnimtor.Play("MacaronIn", 0, 0);
        Common.PlaySoundEffect("Candy:p002_vo02");
        Common.PlaySoundEffect("Common:movein");
    }

    //初始化基礎數據
    private void InitSceneData()
    {
        m_ShapeNumberList = new List<int>();
        // Random.Range with int arguments excludes the upper bound, so shapes fall in 1..6 and the
        // color below falls in 1..8.
        m_ShapeNumberList.Add(UnityEngine.Random.Range(1, 7));
        m_ShapeNumberList.Add(UnityEngine.Random.Range(1, 7));
        m_ShapeNumberList.Add(UnityEngine.Random.Range(1, 7));

        m_CakeCreamList = new List<int>();

        m_CakeColorNumber = UnityEngine.Random.Range(1, 9);
    }

    //其他遊戲對象的初始化
    private void InitGameObjects()
    {
        Transform _CakeDown = HfUtils.GetChildByName(m_Cake.transform, "macarondown");
        Transform _CakeUp = HfUtils.GetChildByName(m_Cake.transform, "macaronup");
        // Both halves load the same atlas chosen by color; for example, color 3 loads
        // m_CakeAtlasPath + "Macaron3". The shape is picked later by sprite name in ChangeCake.
        _CakeDown.GetComponent<UISprite>().atlas = Resources.Load(m_CakeAtlasPath + string.Format("Macaron{0}", m_CakeColorNumber), typeof(UIAtlas)) as UIAtlas;
        _CakeUp.GetComponent<UISprite>().atlas = Resources.Load(m_CakeAtlasPath + string.Format("Macaron{0}", m_CakeColorNumber), typeof(UIAtlas)) as UIAtlas;

        //初始化蛋糕
        m_CreamBottels.onDrawFinish += OnDrawFinish;
        
        ChangeCake();
    }



    //實際數據覆蓋測試數據
    private void InData()
    {
        m_ShapeNumberList = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_shapeNoList;
        m_CakeColorNumber = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
    }

    //輸出數據
    private void OutData()
    {
        Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p913_macaronCreamList = m_CakeCreamList;
    }



    void OnDrawFinish(int type)
    {
        // The cream takes the current macaron's shape and uses the drawn type as its color, so
        // this call must run before the counter is increased.
        ChangeCakeCream(m_ShapeNumberList[m_CakeFinishedCount], type);

        m_CakeCreamList.Add(type);
        // Increasing the count here means ChangeCake, called later in the sequence, dresses the
        // next macaron: after the first drawing the count goes from 0 to 1, and ChangeCake reads
        // shape index 1.
        m_CakeFinishedCount++;
        if (m_CakeFinishedCount >= 3)
        {
            //動畫
            m_CreamBottels.AnimationOut();

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.5f).AppendCallback(() =>
            {
                HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "MacaronUpIn", delegate
                {
                    FinishedCallback();
                });
                Common.PlaySoundEffect("P002:sfx_05");
            });
        }
        else
        {
            // Timeline for the first two macarons: at 0.5 s the top shell closes, at 2.5 s the
            // next macaron replaces it and slides in, and at 3 s the bottles accept touch again.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.5f).AppendCallback(() =>
            {
                HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "MacaronUpIn", delegate
                {

                });
                Common.PlaySoundEffect("P002:sfx_05");
            }).AppendInterval(2).AppendCallback(() =>
            {
                ChangeCake();

                m_SceneAnimtor.Play("MacaronIn", 0, 0);
                Common.PlaySoundEffect("Common:movein");
            }).AppendInterval(0.5f).AppendCallback(() =>
            {
                m_CreamBottels.isTouchEnabled = true;
            });
        }
    }

    private void ChangeCakeCream(int shapeNumber, int colorNumber)
    {
        Transform _Cream = HfUtils.GetChildByName(m_Cake.transform, "cream");

        _Cream.gameObject.SetActive(true);

        UISprite CKCream = _Cream.GetComponent<UISprite>();
        CKCream.spriteName = string.Format("cream{0}_{1}", shapeNumber, colorNumber);
	    
        UISpriteData CKData = CKCream.atlas.GetSprite(CKCream.spriteName);
        CKCream.width = CKData.width;
        CKCream.height = CKData.height;

        // The scale is saved only the first time, so later bounces start from the original scale
        // rather than from one left mid-tween.
        if (!DataManagerShortcuts.ContainsSavedLocalScale(_Cream.gameObject))
        {
            DataManagerShortcuts.SaveCurrentLocalScale(_Cream.gameObject);
        }
        var localScale = DataManagerShortcuts.GetSavedLocalScale(_Cream.gameObject);
        Sequence seq = DOTween.Sequence();
        // The bounce overshoots by 20, 10 and then 5 percent and settles back each time, taking
        // about 0.54 s in all.
        seq.Append(_Cream.DOScale(localScale * 1.2f, 0.07f))
            .Append(_Cream.DOScale(localScale * 1f, 0.1f))
            .Append(_Cream.DOScale(localScale * 1.1f, 0.08f))
            .Append(_Cream.DOScale(localScale * 1f, 0.1f))
            .Append(_Cream.DOScale(localScale * 1.05f, 0.09f))
            .Append(_Cream.DOScale(localScale * 1f, 0.1f));

        ParticleSystem ps = CandyUtils.ShowParticles("Particles/correctsmall", _Cream.gameObject);
        Common.PlaySoundEffect("P005:sfx_12");
    }

    private void ChangeCake()
    {
        //cream
        Transform _Cream = HfUtils.GetChildByName(m_Cake.transform, "cream");


        _Cream.gameObject.SetActive(false);

        //蛋糕底部
        Transform _CakeDown = HfUtils.GetChildByName(m_Cake.transform, "macarondown");
        Transform _CakeUp = HfUtils.GetChildByName(m_Cake.transform, "macaronup");

        // For example, shape 4 with color 2 gives "macaron_Down4_2" here and "macaron_UP4_2" for
        // the top.
        _CakeDown.GetComponent<UISprite>().spriteName = string.Format("macaron_Down{0}_{1}", m_ShapeNumberList[m_CakeFinishedCount], m_CakeColorNumber);
        _CakeUp.GetComponent<UISprite>().spriteName = string.Format("macaron_UP{0}_{1}", m_ShapeNumberList[m_CakeFinishedCount], m_CakeColorNumber);
    }

    void FinishedCallback()
    {
        TweenCallback cb1 = delegate()
        {
            CandyUtils.ShowParticles("Particles/correctbig", this.m_SceneAnimtor.gameObject);
        };

        TweenCallback cb2 = delegate()
        {
            if (!isDebug)
            {
                OutData();

                GoToNextStep();
            }
        };
        // The big particle effect plays at once, and the results are written and the step left 2 s
        // later.
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(cb1).
            AppendInterval(2).AppendCallback(cb2);
    }
}
