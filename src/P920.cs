/*
 * Runs one cake-making step in which the player cuts a cake roll with a knife and then drags the
 * slices onto a dish. On awake it reads the chosen cake colour, cream drawing and fruit list from
 * the current minigame info, and on start it textures the roll, slices and dish layers from them.
 * The knife is unlocked after the intro animation; each cut needs four arrows crossed in order,
 * and after the third cut the last slices appear, the bowl animation plays and the slices become
 * draggable. Each slice dropped on the dish reveals the next dish layer, and four placements lead
 * to the next step.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class P920 : MainStepBase
{

	/// <summary>
	/// When true, saved minigame data is not read and the step does not advance on completion, so
	/// the colour stays at its default of 1.
	/// </summary>
	public bool isDebug = false;
	public Animator m_SceneAnimtor;
	public GameObject m_CakeRollMesh;

	public GameObject[] m_sliceCakesMesh;

	public GameObject m_Knife;
	public GameObject m_CutArrow;

	public GameObject m_Dish;

	/// <summary>
	/// Local width of the roll, used for arrow, particle and shift positions: with 4 cuts, cut n
	/// sits at 265 - 132.5 * n, so cut 1 is at 132.5 and cut 3 at -132.5.
	/// </summary>
	private float m_CakeLength = 530f;
	/// <summary>
	/// Arrows crossed in the current cut, from 0 to 4; ShowArrowHint resets it.
	/// </summary>
	private int m_ArrowFinishedCount = 0;
	/// <summary>
	/// Slices placed so far; it also picks the next dish layer by name, and 4 ends the step.
	/// </summary>
	private int m_DishFinishedCount = 0;

	/// <summary>
	/// Cut in progress, 1 to 3; the third cut also performs the fourth.
	/// </summary>
	private int m_CutCount = 1;
	private int m_CakeColorNumber = 1;
	private List<int> m_CakeFruitNumberList;

	UISprite m_FingerSp;

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P920;
	}

	/// <summary>
	/// Awake runs before Start, so InData has set the colour and fruit list before InitGameObjects
	/// uses them.
	/// </summary>
	protected override void SuperAwake()
	{
		base.SuperAwake();
		this.InitSceneData();
		if (!isDebug)
		{
			this.InData();
		}
	}

	// Use this for initialization
	protected override void SuperStart()
	{
		base.SuperStart();
		this.InitGameObjects();
	}

	protected override void SuperDestroy()
	{
		base.SuperDestroy();
	}

	protected override void OnFinishLoading()
	{
		base.OnFinishLoading();
		DOTween.Sequence()
			.AppendInterval(0.3f)
			.AppendCallback(() => {
				HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "introIn", () => {
					{
						// The knife stays locked until the intro finishes; the animator is then
						// turned off and is turned on again only for the bowl animation.
						DataManagerShortcuts.SaveUserData(m_Knife, "TouchEnabled", true);
						m_SceneAnimtor.enabled = false;
					}
				});
			});
		//播放提示音
		Common.PlaySoundEffect("P004:sfx_13");
		Common.PlaySoundEffect("Candy:p004_vo07");
	}

	private void InitSceneData()
	{
		m_FingerSp = HfUtils.GetChildByNameRecursion(m_SceneAnimtor.transform, "(finger)").GetComponent<UISprite>();
	}
	private void InData()
	{
        // The colour number builds asset names, e.g. 2 gives "cakeSolid2", "creamRoll2" and
        // "Particles/P920_cut2".
        m_CakeColorNumber = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
        foreach (GameObject slice in m_sliceCakesMesh)
        {
            Transform CakeSliceMesh = HfUtils.GetChildByName(slice.transform, "mesh");
            string path = string.Format("UI/Game/P913/cakesolid/cakeSolid{0}", m_CakeColorNumber);
            CakeSliceMesh.GetComponent<MeshRenderer>().materials[0].mainTexture = Resources.Load(path) as Texture;
			Texture drawTexture = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p918_drawCreamTexture;
			// Material 1 gets the cream drawing only when one exists; otherwise it keeps its own
			// texture.
			if (drawTexture != null)
            {
                CakeSliceMesh.GetComponent<MeshRenderer>().materials[1].mainTexture = drawTexture;
			}
        }

        Transform CakeMesh = HfUtils.GetChildByName(m_CakeRollMesh.transform, "mesh");
        string path1 = string.Format("UI/Game/P913/cakesolid/cakeSolid{0}", m_CakeColorNumber);
        CakeMesh.GetComponent<MeshRenderer>().materials[0].mainTexture = Resources.Load(path1) as Texture;
        Texture drawTexture1 = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p918_drawCreamTexture;
        if (drawTexture1 != null)
        {
            CakeMesh.GetComponent<MeshRenderer>().materials[1].mainTexture = drawTexture1;
        }

        m_CakeFruitNumberList = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p919_fruitNoList;
	}

	private void OutData()
	{
	}

	private void InitGameObjects()
	{
		InitCake();
		InitDishCake();
		InitKnife();

		// Moves GameMenu 200 units along negative z from wherever it currently is.
		GameObject.Find("GameMenu").transform.localPosition = GameObject.Find("GameMenu").transform.localPosition + new Vector3(0, 0, -200);
	}

	private void PlayAnimation(string name, TweenCallback callback = null)
	{
	}

	private void InitDishCake()
	{
		List<Transform> dishCakes = HfUtils.GetChildrenByNameStartsWith(m_Dish.transform, "CakeRollLayer");

		foreach (Transform dishCake in dishCakes)
		{
			UISprite cakeTexture = HfUtils.GetChildByName(dishCake, "CakeRoll").GetComponent<UISprite>();
            cakeTexture.spriteName = string.Format("creamRoll{0}", m_CakeColorNumber);

			UISprite fruit1_1 = HfUtils.GetChildByName(dishCake, "fruit1_1").GetComponent<UISprite>();
            UISprite fruit1_2 = HfUtils.GetChildByName(dishCake, "fruit1_2").GetComponent<UISprite>();
            UISprite fruit2_1 = HfUtils.GetChildByName(dishCake, "fruit2_1").GetComponent<UISprite>();
            UISprite fruit2_2 = HfUtils.GetChildByName(dishCake, "fruit2_2").GetComponent<UISprite>();
			// Only the first two entries are used, each filling a pair of fruit sprites; 7 gives
			// "fruitchip07", and an empty list activates none.
			for (int i=0;i< m_CakeFruitNumberList.Count;i++)
            {
                if (i == 0)
                {
					fruit1_1.gameObject.SetActive(true);
					fruit1_2.gameObject.SetActive(true);
					HfUtils.ChangeUISprite(fruit1_1, string.Format("fruitchip{0:D2}", m_CakeFruitNumberList[i]), null, true);
					HfUtils.ChangeUISprite(fruit1_2, string.Format("fruitchip{0:D2}", m_CakeFruitNumberList[i]), null, true);
                }
				if (i == 1)
				{
					fruit2_1.gameObject.SetActive(true);
					fruit2_2.gameObject.SetActive(true);
					HfUtils.ChangeUISprite(fruit2_1, string.Format("fruitchip{0:D2}", m_CakeFruitNumberList[i]), null, true);
					HfUtils.ChangeUISprite(fruit2_2, string.Format("fruitchip{0:D2}", m_CakeFruitNumberList[i]), null, true);
				}

			}
		}


	}

	private void InitCake()
	{
		// These saved values are the uncut baseline that CutCakeRollMesh scales and shifts from,
		// so cuts do not compound.
		DataManagerShortcuts.SaveCurrentLocalScale(m_CakeRollMesh);
		DataManagerShortcuts.SaveCurrentLocalPosition(m_CakeRollMesh);

		foreach (GameObject slice in m_sliceCakesMesh)
		{
			EventListener_NGUI el = EventListener_NGUI.Get(slice);
			el.onTouchBegan += this.OnSliceCakeTouchBegan;
			el.onTouchMoved += this.OnSliceCakeTouchMoved;
			el.onTouchEnded += this.OnSliceCakeTouchEnded;
			// Slices start locked and are unlocked only after the bowl animation that follows the
			// last cut.
			DataManagerShortcuts.SaveUserData(slice, "TouchEnabled", false);
		}
	}

	private bool OnSliceCakeTouchBegan(GameObject go, EventData_NGUI data)
	{
		// The TouchEnabled flag works as a lock: it is cleared on grab and restored only when the
		// slice has finished returning, so a new grab cannot start mid-return.
		if (!(bool)DataManagerShortcuts.GetUserData(go, "TouchEnabled")) return false;

		HfAnimationUtils.HideMoveHint(m_FingerSp);

		DataManagerShortcuts.SaveUserData(go, "TouchEnabled", false);
		// The home scale and position are recorded once, on the first grab, and every release
		// returns to them.
		if (!DataManagerShortcuts.ContainsSavedLocalScale(go))
		{
			DataManagerShortcuts.SaveCurrentLocalScale(go);
			DataManagerShortcuts.SaveCurrentPosition(go);
		}
		go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go) * 1.05f, 0.2f);
		// Slides the slice under the touch point, raised 0.2 and pulled 0.2 toward the camera.
		go.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(0, 0.2f, -0.2f), 0.2f);
		Common.PlaySoundEffect("Common:01");
		return true;
	}

	private void OnSliceCakeTouchMoved(GameObject go, EventData_NGUI data)
	{
		go.transform.position = go.transform.position + data.deltaInWorld;

		// The drop test uses the slice's centre, not the touch point.
		if (m_Dish.GetComponent<Collider2D>().OverlapPoint(go.transform.position))
		{
			go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
			// Picks the dish layer whose name contains the next count, e.g. after one slice is
			// placed it looks for a name containing "2".
			Transform dishCake = HfUtils.GetChildrenByNameContains(m_Dish.transform, (m_DishFinishedCount + 1).ToString())[0];

			// The target z is the dish layer's z plus the slice's own current z.
			go.transform.DOMove(dishCake.transform.position + new Vector3(0, 0, go.transform.position.z), 0.2f).onComplete = delegate
			{
				HfAnimationUtils.ShowMoveHint(m_FingerSp,
						GameObject.Find("board").transform.position + new Vector3(0, 0, -0.5f),
						m_Dish.transform.position + new Vector3(0, 0, -0.5f),
						5, true, 5);

				go.SetActive(false);

				dishCake.gameObject.SetActive(true);
				UIWidget widget = dishCake.GetComponent<UIWidget>();
				widget.alpha = 0;
				DOTween.To(() => widget.alpha, x => widget.alpha = x, 1, 0.2f);

				CandyUtils.ShowParticles("Particles/correctsmall", m_Dish.gameObject);
				Common.PlaySoundEffect("P004:sfx_16");
				m_DishFinishedCount++;
				// The fourth placement starts the finish sequence and hides the finger hint shown
				// just above.
				if (m_DishFinishedCount >= 4)
				{
					Debug.Log("装盘完成");
					FinishedCallback();
					HfAnimationUtils.HideMoveHint(m_FingerSp);
				}


			};
		}
	}

	/// <summary>
	/// Cancels the grab tweens and returns the slice home; touch comes back only when that move
	/// completes.
	/// </summary>
	private void OnSliceCakeTouchEnded(GameObject go, EventData_NGUI data)
	{
		DOTween.Kill(go);
		go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go), 0.2f);
		go.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go), 0.2f).onComplete = delegate
		{
			DataManagerShortcuts.SaveUserData(go, "TouchEnabled", true);
			Common.PlaySoundEffect("P004:sfx_16");
		};
		HfAnimationUtils.ShowMoveHint(m_FingerSp,
						GameObject.Find("board").transform.position + new Vector3(0, 0, -0.5f),
						m_Dish.transform.position + new Vector3(0, 0, -0.5f),
						5, true, 5);

	}

	/// <summary>
	/// With total 4 and number 1, the UV range ends at 0.75, the width becomes 3/4 of the saved
	/// scale, the roll shifts left by 530 * 1 / 4 / 2 = 66.25, and slice index 3 appears; number 4
	/// gives zero width and shows slice 0.
	/// </summary>
	private void CutCakeRollMesh(int number, int total)
	{
		CreateCakeRollMesh cakeRollMesh = HfUtils.GetChildByName(m_CakeRollMesh.transform, "mesh").GetComponent<CreateCakeRollMesh>();
		cakeRollMesh.SetNewUV(0, (total - number) / (float)total,0,0.3f);
		m_CakeRollMesh.transform.localScale = new Vector3(DataManagerShortcuts.GetSavedLocalScale(m_CakeRollMesh).x * (total - number) / total,
															DataManagerShortcuts.GetSavedLocalScale(m_CakeRollMesh).y,
															DataManagerShortcuts.GetSavedLocalScale(m_CakeRollMesh).z);
		m_CakeRollMesh.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon(m_CakeRollMesh) - new Vector3(m_CakeLength * number / total / 2, 0, 0);
		m_sliceCakesMesh[total - number].SetActive(true);
		// The final cut (number equal to total) plays no particles or sound, because it runs
		// together with the third.
		if (number < total)
		{
			// Particles appear at the same x as the arrow hint for this cut, 100 units in front.
			Vector3 pos = new Vector3(m_CakeLength / 2 - m_CakeLength / total * number, m_CutArrow.transform.localPosition.y, m_CutArrow.transform.localPosition.z);
            GameObject prefabParticle = Resources.Load<GameObject>("Particles/P920_cut"+ m_CakeColorNumber);
			GameObject particles = GameObject.Instantiate(prefabParticle, m_SceneAnimtor.transform, false);
			particles.transform.localPosition = pos - new Vector3(0, 0, 100);
			particles.GetComponent<ParticleSystem>().Play();
			Common.PlaySoundEffect("P004:sfx_15");
		}
	}

	private void InitKnife()
	{
		EventListener_NGUI el = EventListener_NGUI.Get(m_Knife);
		el.onTouchBegan += this.OnKnifeTouchBegan;
		el.onTouchMoved += this.OnKnifeTouchMoved;
		el.onTouchEnded += this.OnKnifeTouchEnded;
		DataManagerShortcuts.SaveUserData(m_Knife, "TouchEnabled", false);
	}

	private bool OnKnifeTouchBegan(GameObject go, EventData_NGUI data)
	{
		// Same lock pattern as the slices: cleared on grab, restored only once the knife is back
		// home.
		if (!(bool)DataManagerShortcuts.GetUserData(m_Knife, "TouchEnabled")) return false;

		DataManagerShortcuts.SaveUserData(m_Knife, "TouchEnabled", false);
		if (!DataManagerShortcuts.ContainsSavedLocalScale(go))
		{
			DataManagerShortcuts.SaveCurrentLocalScale(go);
			DataManagerShortcuts.SaveCurrentPosition(go);
		}
		go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go) * 1.05f, 0.2f);
		go.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(0, 0.5f, go.transform.position.z), 0.2f);

		// Showing the hint also resets arrow progress, so a cut left unfinished on release must
		// start over.
		ShowArrowHint(m_CutCount,4);
		Common.PlaySoundEffect("Common:01");
		return true;
	}

	private void OnKnifeTouchMoved(GameObject go, EventData_NGUI data)
	{
		go.transform.position = go.transform.position + data.deltaInWorld;

		// After all four arrows are crossed, further movement is ignored until ShowArrowHint
		// resets the count.
		if (m_ArrowFinishedCount < 4)
		{
			Transform cutPoint = HfUtils.GetChildByName(go.transform, "cutPoint");

			// Only the next arrow is checked, so the arrows must be crossed in order by the
			// knife's cutPoint child.
			Transform arrow = HfUtils.GetChildByNameRecursion(m_CutArrow.transform, string.Format("arrow{0}", (m_ArrowFinishedCount + 1)));
			if (HfUtils.IsPointInUIWidght(arrow.gameObject, cutPoint.transform.position))
			{
				arrow.GetComponent<UISprite>().spriteName = "arrow2";
				m_ArrowFinishedCount ++;
				if (m_ArrowFinishedCount >= 4)
				{
					// The 0.1 s delay applies the cut after the fourth arrow has turned to
					// "arrow2".
					DOTween.Sequence()
						.AppendInterval(0.1f)
						.AppendCallback(() => {
							// The third cut calls CutCakeRollMesh for both 3 and 4, leaving no
							// roll and all four slices shown.
							if (m_CutCount >= 3 )
							{
								Debug.Log("切蛋糕完成");
								CutCakeRollMesh(m_CutCount, 4);
								CutCakeRollMesh(m_CutCount + 1, 4);
								HideArrowHint();
								go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
								// The knife slides 1000 units left off-screen before it is hidden
								// and the bowl animation starts.
								go.transform.DOBlendableLocalMoveBy(new Vector3(-1000, 0, 0), 1f).onComplete = delegate
								{
									go.SetActive(false);
									m_SceneAnimtor.enabled = true;
									HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor, "bowlIn", () => {
										{
											foreach (GameObject mesh in m_sliceCakesMesh)
											{
												DataManagerShortcuts.SaveUserData(mesh, "TouchEnabled", true);
											}

											HfAnimationUtils.ShowMoveHint(m_FingerSp,
												GameObject.Find("board").transform.position + new Vector3(0, 0, -0.5f),
												m_Dish.transform.position + new Vector3(0, 0, -0.5f),
												5, true, 5);
										}
									});
									Common.PlaySoundEffect("P004:sfx_14");
								};
							}
							else
							{
								// Applies this cut, then moves the hint to the next cut position
								// with fresh arrows.
								CutCakeRollMesh(m_CutCount, 4);
								HideArrowHint();
								m_CutCount++;
								ShowArrowHint(m_CutCount, 4);
							}
						});
				}
				Common.PlaySoundEffect("P004:sfx_10");
			}
		}
	}

	/// <summary>
	/// On release the knife returns home and the hint fades out.
	/// </summary>
	private void OnKnifeTouchEnded(GameObject go, EventData_NGUI data)
	{
		DOTween.Kill(go);
		go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go), 0.2f);
		go.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go), 0.2f).onComplete = delegate
		{
			DataManagerShortcuts.SaveUserData(m_Knife, "TouchEnabled", true);
		};
		
		HideArrowHint();
	}

	private void ShowArrowHint(int number, int total)
	{
		m_CutArrow.SetActive(true);
		// The shared "ArrowFade" id lets showing and hiding cancel each other's fade, so a pending
		// hide cannot deactivate a hint that was just shown.
		DOTween.Kill("ArrowFade");
		UIWidget widget = m_CutArrow.GetComponent<UIWidget>();
		widget.alpha = 0;
		DOTween.To(() => widget.alpha, x => widget.alpha = x, 1, 0.2f).SetId("ArrowFade");

		// Places the arrow group at this cut's x, e.g. number 2 of 4 gives 0, the middle of the
		// roll.
		m_CutArrow.transform.localPosition = new Vector3(m_CakeLength / 2 - m_CakeLength / total * number, m_CutArrow.transform.localPosition.y, m_CutArrow.transform.localPosition.z);

		List<Transform> arrows = HfUtils.GetChildrenByNameStartsWithRecursion(m_CutArrow.transform, "arrow");

		foreach (Transform arrow in arrows)
		{
			arrow.GetComponent<UISprite>().spriteName = "arrow1";
		}
		m_ArrowFinishedCount = 0;
	}

	private void HideArrowHint()
	{
		DOTween.Kill("ArrowFade");
		UIWidget widget = m_CutArrow.GetComponent<UIWidget>();

		DOTween.To(() => widget.alpha, x => widget.alpha = x, 0, 0.2f).SetId("ArrowFade").onComplete = delegate
		{
			m_CutArrow.SetActive(false);
		};
	}

	protected override void OnClickNextButton()
	{
		base.OnClickNextButton();
	}

	/// <summary>
	/// Particles show at once; the move to the next step follows 2 s later, outside debug mode.
	/// </summary>
	private void FinishedCallback()
	{
		DOTween.Sequence()
			.AppendInterval(2)
			.AppendCallback(() =>
			{
				if (!isDebug)
				{
					OutData();
					GoToNextStep();
				}
			});
		
		CandyUtils.ShowParticles("Particles/correctbig", m_SceneAnimtor.gameObject);
	}
}
