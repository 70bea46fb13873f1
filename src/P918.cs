/*
 * Runs one cake page: the player drags cream bottles off a scrolling shelf to paint on a paper
 * area, presses Next, then drags a bowl onto the paper to finish. Awake picks the cake colour,
 * Start wires the touch handlers with all input disabled, and OnFinishLoading slides the shelf in
 * and enables it. The shelf and the bowl each gate input with a "TouchEnabled" user-data flag on
 * their GameObject. The flag is cleared when a drag begins and set again when the return tween or
 * the next stage finishes. The painting texture and the recorded cream colours are handed to the
 * GameManager only after the bowl sequence ends.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

public class P918:MainStepBase{
	public bool isDebug;
	public Animator m_SceneAnimtor;
	public Animator m_CreamShelfAnimtor;

	/// <summary>
	/// Colour index from 1 to 8. It is concatenated into Spine animation names, such as "aniIdle5"
	/// for the plate.
	/// </summary>
	private int m_CakeColorNumber;
	public SkeletonAnimation m_BowlAnimation;
	public SkeletonAnimation m_PlateAnimation;
	/// <summary>
	/// Sets the depth of the panel that holds dragged bottle clones. The value is also part of that
	/// panel's name, which OnCreamBottleTouchMoved looks up with GameObject.Find.
	/// </summary>
	public int m_ClonePanelDepth = 2000;
	public Painting m_Painting;
	public Color32[] m_CreamColorArray;

	private UISprite m_FingerSp;
	/// <summary>
	/// Colour numbers of the strokes that reached the paper, capped at the three most recent.
	/// </summary>
	List<int> m_DrawCreamNoList;
	protected override PageNumber GetPageNum(){
		return PageNumber.P918;
	}

	protected override void SuperAwake(){
		base.SuperAwake ();
		InitSceneData ();
		// In debug mode the random colour from InitSceneData is kept; otherwise it is replaced by
		// the value in the current mini-game info.
		if (!isDebug) {
			InData ();
		}
	}

	protected override void SuperStart(){
		base.SuperStart ();
		InitGameObjects ();
	}

	protected override void SuperDestroy(){
		base.SuperDestroy ();

	}

	protected override void OnFinishLoading(){
		base.OnFinishLoading ();
		// The shelf animates in after a 0.3 s delay. Only when that animation ends is the scroll
		// view sprung to y = -6, shelf touch enabled and the hint shown, so bottles cannot be
		// grabbed while the shelf is still moving.
		DOTween.Sequence ().AppendInterval (0.3f).AppendCallback (() => {
			HfAnimationUtils.PlayAnimatorAnimation (m_CreamShelfAnimtor, "CreamUIIn", ()=>{
				//初始化奶油罐
				Transform scrollViewTran = HfUtils.GetChildByNameRecursion(this.m_CreamShelfAnimtor.transform, "Scroll View");
				UIScrollView scrollView = scrollViewTran.transform.GetComponentInChildren<UIScrollView>();
				SpringPanel sp = scrollView.transform.GetComponent<SpringPanel>();
				if(sp == null)
				{
					sp = scrollView.gameObject.AddComponent<SpringPanel>();
				}
				sp.target = new Vector3(scrollView.transform.localPosition.x, -6, scrollView.transform.localPosition.z);
				sp.strength = 3;
	
				DataManagerShortcuts.SaveUserData(m_CreamShelfAnimtor.gameObject,"TouchEnabled",true);
				HfAnimationUtils.ShowMoveHint (m_FingerSp, m_CreamShelfAnimtor.transform.Find("board/fingerPoint").position, m_Painting.transform.position, 5, true, 5);
			});
		});
		HfAnimationUtils.PlayAnimatorAnimation (m_SceneAnimtor, "plateIn");
		Common.PlaySoundEffect ("P004:sfx_03");
		Common.PlaySoundEffect ("Candy:p004_vo01");
	}

	void InitSceneData(){
		// Random.Range with int arguments excludes the upper bound, so this yields 1 to 8.
		m_CakeColorNumber = Random.Range (1, 9);
		Transform fingerTran = HfUtils.GetChildByNameRecursion (m_SceneAnimtor.transform, "(finger)");
		if(fingerTran != null){
			m_FingerSp = fingerTran.GetComponent<UISprite>();
		}
		m_DrawCreamNoList = new List<int> ();
	}

	void InData(){
		m_CakeColorNumber = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo;
	}

	/// <summary>
	/// Called from FinishedCallback once the bowl sequence ends. The List reference itself is
	/// stored, not a snapshot of its contents.
	/// </summary>
	void OutData(){
		Texture drawP918Texture = m_Painting.GetRenderTexture ();
		Singleton<GameManager>.Instance.GetCurrentMiniGameInfo ().p918_drawCreamTexture = drawP918Texture;
		Singleton<GameManager>.Instance.GetCurrentMiniGameInfo ().p918_drawCreamNoList = m_DrawCreamNoList;
	}

	void InitGameObjects(){
		CreateCloneObjectPanel ();
		InitCreamShelf ();
		InitBowl ();
	}

	void PlayAnimation(string name,TweenCallback callback = null){
	}

	/// <summary>
	/// 创建一个UIPanel
	/// </summary>
	void CreateCloneObjectPanel(){
		GameObject bgPanel = GameObject.Find ("bgPanel");
		// The panel is created only if no child with this name exists, so running this again
		// reuses the existing one. Layer 5 is Unity's built-in UI layer.
		Transform tranCheck = HfUtils.GetChildByName (bgPanel.transform, "(depth_" + m_ClonePanelDepth + ")");
		if (tranCheck == null) {
			GameObject go = new GameObject ("(depth_" + m_ClonePanelDepth + ")");
			go.transform.parent = bgPanel.transform;
			go.transform.localScale = Vector3.one;
			UIPanel uiP = go.AddComponent<UIPanel> ();
			uiP.depth = m_ClonePanelDepth;
			uiP.gameObject.layer = 5;
			uiP.renderQueue = UIPanel.RenderQueue.StartAt;
			uiP.startingRenderQueue = 3200;
		}
	}

	void InitBowl(){
		// This is string concatenation, not addition: colour 5 plays "aniIdle53". Bowl touch stays
		// off until the Next button is pressed.
		m_BowlAnimation.state.SetAnimation (0,"aniIdle" + m_CakeColorNumber + 3, false);
		EventListener_NGUI EL = EventListener_NGUI.Get (m_BowlAnimation.gameObject);
		EL.onTouchBegan += OnBowlTouchBegan;
		EL.onTouchMoved += OnBowlTouchMoved;
		EL.onTouchEnded += OnBowlTouchEnded;
		DataManagerShortcuts.SaveUserData(m_BowlAnimation.gameObject,"TouchEnabled",false);
	}

	private bool OnBowlTouchBegan(GameObject go,EventData_NGUI data){
		// Reads and then clears the shared flag, so no second grab can start while this drag or
		// its return tween is running.
		if (!(bool)DataManagerShortcuts.GetUserData (m_BowlAnimation.gameObject, "TouchEnabled")) {
			return false;
		}
		DataManagerShortcuts.SaveUserData(m_BowlAnimation.gameObject,"TouchEnabled",false);
		// The origin is saved only on the first grab and reused on later ones, so the bowl always
		// returns to the same starting spot.
		if(!DataManagerShortcuts.ContainsSavedLocalScale(go))
		{
			DataManagerShortcuts.SaveCurrentLocalScale(go);
			DataManagerShortcuts.SaveCurrentPosition(go);
		}
		go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go) * 1.05f,0.2f);
		go.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(0,0.5f,go.transform.position.z),0.2f);
		HfAnimationUtils.HideMoveHint (m_FingerSp);
		Common.PlaySoundEffect ("Common:01");
		return true;
	}

	private void OnBowlTouchMoved(GameObject go,EventData_NGUI data)
	{
		go.transform.position += data.deltaInWorld;
		//如果在纸上，往上走一个蛋糕
		Transform paper = HfUtils.GetChildByNameRecursion (m_SceneAnimtor.transform, "paper");
		// The drop fires as soon as the bowl's pivot enters the paper collider, without waiting
		// for release.
		if (paper.GetComponent<Collider2D> ().OverlapPoint (go.transform.position)) {
			go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
			DataManagerShortcuts.SaveUserData(m_BowlAnimation.gameObject,"TouchEnabled",false);
			go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go),0.5f);
			// Once the bowl is docked it loops "aniIdle{n}2" while the plate appears and plays
			// "aniIdle{n}". When the plate finishes, the bowl plays "aniIdle{n}3". Half a second
			// later the bowl slides 10000 local units right over 3 s, and 1 s after that
			// "plateBIn" plays and then calls FinishedCallback.
			go.transform.DOMove (paper.transform.position + new Vector3 (0.3f, 0, 0), 0.5f).onComplete = ()=>{
				//把自己换成另外一个颜色的
				m_BowlAnimation.state.SetAnimation (0,"aniIdle" + m_CakeColorNumber + 2, true);
				m_PlateAnimation.gameObject.SetActive(true);
				Spine.TrackEntry trackEntry = m_PlateAnimation.state.SetAnimation (0,"aniIdle" + m_CakeColorNumber, false);
				trackEntry.Complete +=(_trackEntry)=>{
					Spine.TrackEntry trackEntry1 = m_BowlAnimation.state.SetAnimation (0,"aniIdle" + m_CakeColorNumber + 3, false);
					trackEntry1.Complete +=(_trackEntry1)=>{
						DOTween.Sequence().AppendInterval(0.5f).AppendCallback(()=>{
							go.transform.DOBlendableLocalMoveBy(new Vector3(10000,0,0),3);
						}).AppendInterval(1f).AppendCallback(()=>{
							HfAnimationUtils.PlayAnimatorAnimation (m_SceneAnimtor, "plateBIn",()=>{
								FinishedCallback();
								Common.PlaySoundEffect ("P002:sfx_03");
							});
						});
					};
					// sfx_05 starts when the plate animation begins and stops when it completes.
					Common.StopSoundEffect ("P004:sfx_05");
				};
				Common.PlaySoundEffect ("P004:sfx_05");
			};
			HfAnimationUtils.HideMoveHint (m_FingerSp);
		}
	}

	private void OnBowlTouchEnded(GameObject go,EventData_NGUI data)
	{
		DOTween.Kill(go,false);
		// Returns the bowl to the origin saved in OnBowlTouchBegan. Touch is re-enabled only after
		// the move tween completes.
		go.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go),0.2f);
		go.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go),0.2f).onComplete = ()=>{
			DataManagerShortcuts.SaveUserData(m_BowlAnimation.gameObject,"TouchEnabled",true);
		};
		HfAnimationUtils.ShowMoveHint (m_FingerSp, m_BowlAnimation.transform.parent.position, m_Painting.transform.position, 5, true, 5);
	}

	void InitCreamShelf(){
		// Every child whose name starts with "icon_mold" is a bottle. The number in its name picks
		// both its colour and its lock key, e.g. "918:cream:3".
		List<Transform> creamBottleListTran = HfUtils.GetChildrenByNameStartsWithRecursion (m_CreamShelfAnimtor.transform, "icon_mold");
		foreach (Transform tran in creamBottleListTran) {
			EventListener_NGUI EL = EventListener_NGUI.Get (tran.gameObject);
			EL.onTouchBegan += OnCreamBottleTouchBegan;
			EL.onTouchMoved += OnCreamBottleTouchMoved;
			EL.onTouchEnded += OnCreamBottleTouchEnded;
			EL.onClick += OnCreamBottleClick;
			LockObject lockObject = tran.GetComponent<LockObject> ();
			lockObject.GetFreeKey = "918:cream:" + HfUtils.GetNumberIntFromString(tran.name);
		}
		DataManagerShortcuts.SaveUserData(m_CreamShelfAnimtor.gameObject,"TouchEnabled",false);
	}

	private bool OnCreamBottleTouchBegan(GameObject go,EventData_NGUI data){
		if (!(bool)DataManagerShortcuts.GetUserData (m_CreamShelfAnimtor.gameObject, "TouchEnabled")) {
			return false;
		}
		DataManagerShortcuts.SaveUserData(m_CreamShelfAnimtor.gameObject,"TouchEnabled",false);
		HfAnimationUtils.HideMoveHint (m_FingerSp);
		return true;
	}

	private void OnCreamBottleTouchMoved(GameObject go,EventData_NGUI data){
		// Until the finger drags left out of the shelf, moves are left to the scroll view. From
		// then on the "DragOutLeft" marker switches this handler into drawing mode for the rest of
		// the drag.
		if(!DataManagerShortcuts.ContainsUserData(go,"DragOutLeft"))
		{
			if(data.IsDragOutLeft())
			{
				go.GetComponent<UIDragScrollView>().scrollView.enabled = false;
				// A locked bottle cancels the gesture and hands control back to the scroll view
				// and the shelf.
				if (CandyUtils.CheckItemLock (go)) {
					go.GetComponent<EventListener_NGUI>().BreakMovedAndEnded();
					DataManagerShortcuts.SaveUserData(m_CreamShelfAnimtor.gameObject,"TouchEnabled",true);
					go.GetComponent<UIDragScrollView>().scrollView.enabled = true;
					return;
				}
				DataManagerShortcuts.SaveUserData(go,"DragOutLeft",true);
				DataManagerShortcuts.SaveCurrentPosition(go);
				DataManagerShortcuts.SaveCurrentRotation(go);
				DataManagerShortcuts.SaveCurrentLocalScale(go);
				//记录原点位置
				GameObject clone = GameObject.Instantiate<GameObject>(go,GameObject.Find("(depth_" + m_ClonePanelDepth + ")").transform,true);
				DataManagerShortcuts.SaveUserData(go,"OutSprite",clone);
				go.GetComponent<UIWidget>().alpha = 0;
				clone.GetComponent<EventListener_NGUI>().isColliderEnabled = false;
				clone.transform.DORotate(new Vector3(0,0,90),0.1f);
				clone.transform.DOScale(clone.transform.localScale * 1.1f,0.1f);
				clone.transform.DOBlendableMoveBy(data.touchWorldPosition - go.transform.position + new Vector3(-0.2f,0.2f,0),0.1f);
				int colorNumber = HfUtils.GetNumberIntFromString (go.name);
				// For example, bottle "icon_mold3" sets the brush to m_CreamColorArray[2].
				m_Painting.m_BrushColor = m_CreamColorArray [colorNumber - 1];
				Common.PlaySoundEffect ("Common:01");
			}
		}
		else
		{
			if(!DataManagerShortcuts.ContainsUserData(go,"OutSprite"))
			{
				return;
			}
			GameObject clone = (GameObject)DataManagerShortcuts.GetUserData(go,"OutSprite");
			clone.transform.position += data.deltaInWorld;
			//画画
			Transform drawPoint = HfUtils.GetChildByName(clone.transform,"drawPos");
			m_Painting.Draw(drawPoint.position);

			//纸上画了
			Transform paper = HfUtils.GetChildByNameRecursion (m_SceneAnimtor.transform, "paper");
			// "HasDrew" makes only the first paper contact of each drag show Next and record a
			// colour. OnCreamBottleTouchEnded clears it.
			if (!DataManagerShortcuts.ContainsUserData(m_Painting.gameObject,"HasDrew") && paper.GetComponent<Collider2D> ().OverlapPoint (drawPoint.position)) {
				DataManagerShortcuts.SaveUserData (m_Painting.gameObject, "HasDrew", true);
				ShowNextBtn ();

				int colorNumber = HfUtils.GetNumberIntFromString (go.name);
				m_DrawCreamNoList.Add (colorNumber);
				// Keeps only the last three entries: strokes 1, 2, 3, 4 leave [2, 3, 4]. The same
				// colour can appear more than once.
				if (m_DrawCreamNoList.Count > 3) {
					m_DrawCreamNoList.RemoveAt (0);
				}
			}

			//画画音效
			if (paper.GetComponent<Collider2D> ().OverlapPoint (drawPoint.position)) {
				if (!Common.IsPlaySoundEffect ("P004:sfx_003")) {
					Common.PlaySoundEffect ("P004:sfx_003");
				}
				// Each move over the paper kills any pending stop. The loop therefore ends only
				// once the tip has stayed off the paper for 0.2 s, or when the drag ends.
				DOTween.Kill("StopDrawVoice",false);
			} else {
				Sequence seq = DOTween.Sequence ().AppendInterval (0.2f).AppendCallback (() => {
					Common.StopSoundEffect ("P004:sfx_003");
				}).SetId ("StopDrawVoice");
			}
		}
	}

	private void OnCreamBottleTouchEnded(GameObject go,EventData_NGUI data){
		// Clearing the flag here lets the next drag record its colour again.
		DataManagerShortcuts.RemoveUserData (m_Painting.gameObject,"HasDrew");
		if (m_DrawCreamNoList.Count == 0) {
			HfAnimationUtils.ShowMoveHint (m_FingerSp, m_CreamShelfAnimtor.transform.Find ("board/fingerPoint").position, m_Painting.transform.position, 5, true, 5);
		}
		Common.StopSoundEffect ("P004:sfx_003");
		// Having no clone means the drag never left the shelf, so only the shelf flag needs
		// restoring.
		if(!DataManagerShortcuts.ContainsUserData(go,"OutSprite"))
		{
			DataManagerShortcuts.SaveUserData(m_CreamShelfAnimtor.gameObject,"TouchEnabled",true);
			return;
		}
		GameObject outSprite = (GameObject)DataManagerShortcuts.GetUserData(go,"OutSprite");
		outSprite.transform.DORotateQuaternion(DataManagerShortcuts.GetSavedRotation(go),0.1f);
		outSprite.transform.DOScale(DataManagerShortcuts.GetSavedLocalScale(go),0.1f);
		Tweener tween = outSprite.transform.DOMove(DataManagerShortcuts.GetSavedPositon(go),0.1f);
		tween.OnComplete(()=>{
			GameObject.Destroy(outSprite);
			go.GetComponent<UIWidget>().alpha = 1;
			go.GetComponent<UIDragScrollView>().scrollView.enabled = true;
			DataManagerShortcuts.RemoveUserData(go,"OutSprite");
			DataManagerShortcuts.RemoveUserData(go,"DragOutLeft");
			DataManagerShortcuts.SaveUserData(m_CreamShelfAnimtor.gameObject,"TouchEnabled",true);
		});
		// The tweens above already hold the saved values, so the records can be deleted now; the
		// next drag-out saves them fresh.
		DataManagerShortcuts.DeleteSavedRotation(go);
		DataManagerShortcuts.DeleteSavedPositon(go);
		DataManagerShortcuts.DeleteSavedLocalScale(go);
	}

	private void OnCreamBottleClick(GameObject go,EventData_NGUI data){
		if (!(bool)DataManagerShortcuts.GetUserData (m_CreamShelfAnimtor.gameObject, "TouchEnabled")) {
			return;
		}
		if (CandyUtils.CheckItemLock (go)) {
			return;
		}
	}

	protected override void OnClickNextButton(){
		base.OnClickNextButton ();
		// The shelf is locked for good here. Bowl touch is enabled only after "bowlIn" finishes.
		DataManagerShortcuts.SaveUserData(m_CreamShelfAnimtor.gameObject,"TouchEnabled",false);
		HfAnimationUtils.PlayAnimatorAnimation (m_CreamShelfAnimtor, "CreamUIOut",()=>{
			HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimtor,"bowlIn",()=>{
				DataManagerShortcuts.SaveUserData(m_BowlAnimation.gameObject,"TouchEnabled",true);
				HfAnimationUtils.ShowMoveHint (m_FingerSp, m_BowlAnimation.transform.parent.position, m_Painting.transform.position, 5, true, 5);
			});
			Common.PlaySoundEffect ("P004:sfx_04");
			Common.PlaySoundEffect ("Candy:p004_vo02");
		});
		HfAnimationUtils.HideMoveHint (m_FingerSp);
	}

	void FinishedCallback(){
		// Particles play immediately. The data hand-off and step change follow 2 s later and are
		// skipped in debug mode.
		DOTween.Sequence ().AppendInterval (2f).AppendCallback (() => {
			if(!isDebug)
			{
				OutData ();
				GoToNextStep ();
			}
		});
		CandyUtils.ShowParticles ("Particles/correctbig", this.m_SceneAnimtor.gameObject, -1, true);
	}
}
