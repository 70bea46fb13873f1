/*
 * Runs a three-cake cream step. Each time the cream bottles report a finished drawing, the cream
 * type is recorded and shown on the current cake with a bounce. Then either the next cake is
 * swapped in or, after the third, the step ends. SuperAwake creates the list before SuperStart
 * subscribes to onDrawFinish and dresses the first cake. m_CakeFinishedCount is both the round
 * counter and the index into the per-cake lists in the current mini game info, so it advances only
 * after the cream is applied. Outside debug mode the recorded types are written back before the
 * step moves on.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class P922 : MainStepBase
{
	/// <summary>
	/// When set, SuperAwake skips InData, ChangeCake leaves the cup and cake sprites unchanged, and
	/// FinishedCallback neither stores data nor advances.
	/// </summary>
	public bool isDebug;

	public CreamBottles m_CreamBottels;

	public Animator m_SceneAnimtor;

	public GameObject m_Cake;

	/// <summary>
	/// Cream type of each finished cake, in drawing order.
	/// </summary>
	private List<int> m_CupCakeCreamList;

	/// <summary>
	/// Goes 0, 1, 2, 3; while below 3 it indexes the p903 sprite and shape lists for the cake on
	/// screen.
	/// </summary>
	private int m_CakeFinishedCount;

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P922;
	}

	protected override void SuperAwake()
	{
		base.SuperAwake();
		if (!isDebug)
		{
			InData();
		}
		// Runs in debug mode too, so the list exists before the first OnDrawFinish.
		InitSceneData();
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

	protected override void OnFinishLoading()
	{
		base.OnFinishLoading();
		m_CreamBottels.gameObject.SetActive(true);
		m_SceneAnimtor.Play("CakeIn", 0, 0f);
		Common.PlaySoundEffect("Candy:p005_vo08");
	}

	private void InitSceneData()
	{
		m_CupCakeCreamList = new List<int>();
	}

	private void InitGameObjects()
	{
		m_CreamBottels.onDrawFinish += OnDrawFinish;
		// Dresses cake index 0 before OnFinishLoading plays CakeIn.
		ChangeCake();
	}

	private void InData()
	{
	}

	private void OutData()
	{
		Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p922_cupCakeCreamList = m_CupCakeCreamList;
	}

	private void OnDrawFinish(int type)
	{
		m_CupCakeCreamList.Add(type);
		ChangeCakeCream(type);
		m_CakeFinishedCount++;
		// On the third drawing the count goes from 2 to 3, so ChangeCake is not called again and
		// no index 3 is read.
		if (m_CakeFinishedCount >= 3)
		{
			m_CreamBottels.AnimationOut();
			Sequence s = DOTween.Sequence();
			s.AppendInterval(0.5f).AppendCallback(delegate
			{
				HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "CakeOut", delegate
				{
					FinishedCallback();
				});
			});
		}
		else
		{
			// Other rounds take 2 seconds: 0.5 s wait, CakeOut, 1 s later the next cake is dressed
			// with the new count and slides in, and 0.5 s after that bottle touch is switched back
			// on.
			Sequence s2 = DOTween.Sequence();
			s2.AppendInterval(0.5f).AppendCallback(delegate
			{
				m_SceneAnimtor.Play("CakeOut", 0, 0f);
			}).AppendInterval(1f)
				.AppendCallback(delegate
				{
					ChangeCake();
					m_SceneAnimtor.Play("CakeIn", 0, 0f);
				})
				.AppendInterval(0.5f)
				.AppendCallback(delegate
				{
					m_CreamBottels.isTouchEnabled = true;
				});
		}
	}

	private void ChangeCakeCream(int type)
	{
		Transform cream = HfUtils.GetChildByName(m_Cake.transform, "cream");
		cream.gameObject.SetActive(true);
		UISprite creamSp = cream.GetComponent<UISprite>();
		// Two-digit format, e.g. type 3 gives "cream03"; the widget is then resized to that atlas
		// sprite's size.
		creamSp.spriteName = string.Format("cream{0:00}", type);
		UISpriteData sprite = creamSp.atlas.GetSprite(creamSp.spriteName);
		creamSp.width = sprite.width;
		creamSp.height = sprite.height;
		// The scale is saved only once, so later bounces scale from the original size and not from
		// a scale left mid-bounce.
		if (!DataManagerShortcuts.ContainsSavedLocalScale(cream.gameObject))
		{
			DataManagerShortcuts.SaveCurrentLocalScale(cream.gameObject);
		}
		Vector3 savedLocalScale = DataManagerShortcuts.GetSavedLocalScale(cream.gameObject);
		Sequence s = DOTween.Sequence();
		// Bounce of 1.2, 1, 1.1, 1, 1.05, 1 times the saved scale over 0.54 s.
		s.Append(cream.DOScale(savedLocalScale * 1.2f, 0.07f)).Append(cream.DOScale(savedLocalScale * 1f, 0.1f)).Append(cream.DOScale(savedLocalScale * 1.1f, 0.08f))
			.Append(cream.DOScale(savedLocalScale * 1f, 0.1f))
			.Append(cream.DOScale(savedLocalScale * 1.05f, 0.09f))
			.Append(cream.DOScale(savedLocalScale * 1f, 0.1f));
		CandyUtils.ShowParticles("Particles/correctsmall", cream.gameObject);
		Common.PlaySoundEffect("P005:sfx_12");
	}

	private void ChangeCake()
	{
		Transform cream = HfUtils.GetChildByName(m_Cake.transform, "cream");
		// The cream stays hidden until ChangeCakeCream shows the next drawing.
		cream.gameObject.SetActive(false);
		if (!isDebug)
		{
			Transform cupB = HfUtils.GetChildByName(m_Cake.transform, "cupB");
			Transform cupA = HfUtils.GetChildByName(m_Cake.transform, "cupA");
			Transform cakeSolid = HfUtils.GetChildByName(m_Cake.transform, "cakeSolid");
			cupB.GetComponent<UISprite>().spriteName = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_spriteNameList[m_CakeFinishedCount];
			cupA.GetComponent<UISprite>().spriteName = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_spriteUpNameList[m_CakeFinishedCount];
			// For example flour colour 2 gives "cakesolid2".
			cakeSolid.GetComponent<UISprite>().spriteName = string.Format("cakesolid{0}", Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo);
		}
		Transform shadow = HfUtils.GetChildByName(m_Cake.transform, "shadow");
		UISprite shadowSp = shadow.GetComponent<UISprite>();
		// This read happens in debug mode too, so the shape list must hold an entry for each cake
		// index.
		int shapeNo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[m_CakeFinishedCount];
		shadowSp.spriteName = "shadow" + shapeNo;
		// Resizes the shadow widget to its new sprite.
		NGUITools.MakePixelPerfect(shadow);
	}

	private void FinishedCallback()
	{
		TweenCallback action = delegate
		{
			CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimtor.gameObject);
		};
		TweenCallback action2 = delegate
		{
			if (!isDebug)
			{
				OutData();
				GoToNextStep();
			}
		};
		Sequence s = DOTween.Sequence();
		// Big particles play at once, and data is saved and the step advances 2 seconds later.
		s.AppendCallback(action).AppendInterval(2f).AppendCallback(action2);
	}
}
