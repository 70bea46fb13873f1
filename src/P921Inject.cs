/*
 * Runs a three-cup filling step in which the player holds a touch layer to squeeze batter from an
 * injector into each cup in turn. While the touch is held, Update drains the injector's fill
 * amount every frame and moves the plunger and the current cup's liquid to match. Releasing the
 * touch, or emptying the injector, calls CheckInjectResult, which decides between failure, too
 * early and success. Success advances to the next cup or ends the step. Positions and scales saved
 * during setup are the baseline that resets and per-frame offsets build on. Touch starts disabled,
 * and CanTouch and ResetInjectStatus are public, so enabling touch and refilling are driven from
 * outside this class.
 */
using System;
using DG.Tweening;
using UnityEngine;
using WJLib;
using Object = UnityEngine.Object;

public class P921Inject : MainStepBase {
	private GameObject mInjectorGo, mInjectorBGo;
	private UISprite mCakeLiquidSp;
	private GameObject mTouchLayer;
	private UISprite mCurrentCakeLiquid;
	/// <summary>
	/// 1-based index of the cup being filled, used to build names such as "cup2Layer" and
	/// "InjectIn2".
	/// </summary>
	private int mCurrentCupNo = 1;
	private bool mIsTouch = false;
	/// <summary>
	/// Keeps PlayShakeInjectAni from stacking looping sequences; it is cleared wherever the
	/// "shakeAni" tween is killed.
	/// </summary>
	private bool mIsPlayShakeAni = false;
	private Animator bgAnimator;
	private GameObject fingerClickTipGo;
	
	protected override PageNumber GetPageNum(){
		return PageNumber.P921;
	}

	protected override void SuperAwake(){
		base.SuperAwake ();

		InitCup ();
		InitInjector ();
		InitTouchLayer ();

		bgAnimator = GameObject.Find ("bgPanel").GetComponent<Animator>();

		Common.PlaySoundEffect ("Common:movein");
	}
	
	protected override void OnFinishLoading(){
		base.OnFinishLoading ();

		Common.PlaySoundEffect ("Candy:p005_vo05");
	}

	/// <summary>
	/// The liquor position is saved before the scale is narrowed to 0.8 in x, and the scale is
	/// saved afterwards. Resets therefore return to the narrow width, and Update widens it by up to
	/// 0.2, back to 1.0.
	/// </summary>
	private void InitCup(){
		var t_cakeInfo = GameManager.Instance.GetCurrentMiniGameInfo ();
		for (int i = 1; i <= 3; i++) {
			GameObject t_cupLayerGo = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "cup" + i + "Layer");
			GameObject t_cupAGo = WJUtils.FindGameObjectByName (t_cupLayerGo, "cupA");
			GameObject t_cupBGo = WJUtils.FindGameObjectByName (t_cupLayerGo, "cupB");
			GameObject t_cakeLiquorGo = WJUtils.FindGameObjectByName (t_cupLayerGo, "cakeLiquor");
			DataManagerShortcuts.SaveCurrentLocalPosition (t_cakeLiquorGo);
			// Each cup's shape comes from p903_shapeNoList at index i - 1, so that list must hold
			// at least three entries.
			t_cupAGo.GetComponent<UISprite> ().spriteName = "cup" + t_cakeInfo.p903_shapeNoList [i - 1] + "A";
			t_cupBGo.GetComponent<UISprite> ().spriteName = "cup" + t_cakeInfo.p903_shapeNoList [i - 1] + "B";
			t_cakeLiquorGo.GetComponent<UISprite> ().spriteName = "cakeLiquor" + t_cakeInfo.p901_colorFlourNo;
			t_cupAGo.GetComponent<UISprite> ().MakePixelPerfect ();
			t_cupBGo.GetComponent<UISprite> ().MakePixelPerfect ();
			t_cakeLiquorGo.transform.localScale = new Vector3 (0.8f, 1f, 1f);
			DataManagerShortcuts.SaveCurrentLocalScale (t_cakeLiquorGo);
		}
		mCurrentCakeLiquid = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel/cup1Layer"), "cakeLiquor").GetComponent<UISprite> ();
	}
	
	private void InitInjector(){
		mInjectorGo = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "injector");
		DataManagerShortcuts.SaveCurrentLocalPosition (mInjectorGo);
		mInjectorBGo = WJUtils.FindGameObjectByName (mInjectorGo, "injectorB");
		DataManagerShortcuts.SaveCurrentLocalPosition (mInjectorBGo);
		mCakeLiquidSp = WJUtils.FindGameObjectByName (mInjectorGo, "cakeLiquid").GetComponent<UISprite> ();
		mCakeLiquidSp.spriteName = "cakeIn" + GameManager.Instance.GetCurrentMiniGameInfo ().p901_colorFlourNo;
	}
	
	private void InitTouchLayer(){
		mTouchLayer = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "TouchLayer");
		// Setting mIsTouch is what starts the per-frame drain in Update.
		mTouchLayer.GetComponent<NGUIEventDelegate> ().OnTouchBegin += (sender) => {
			mIsTouch = true;
			StopFingerClickTip();
			Common.PlaySoundEffect("P005:sfx_09");
			Common.PlaySoundEffect("P005:sfx_07");
		};
		mTouchLayer.GetComponent<NGUIEventDelegate> ().OnTouchEnd += (sender) => {
			// If Update already emptied the injector, it cleared mIsTouch and evaluated the result
			// itself, so this release does not evaluate a second time.
			if(mIsTouch){
				mIsTouch = false;
				CheckInjectResult();
				Common.StopSoundEffect("P005:sfx_09");
			}
		};
		// The layer stays untouchable until CanTouch(true) is called.
		mTouchLayer.GetComponent <BoxCollider2D> ().enabled = false;
	}
	
	public void CanTouch(bool canTouch){
		mTouchLayer.GetComponent<BoxCollider2D> ().enabled = canTouch;
	}
	
	/// <summary>
	/// Results by remaining fill: 0 or less is a failure, above 0.333 is too early (tip only, touch
	/// stays enabled), and anything in between is a success.
	/// </summary>
	private void CheckInjectResult(){
		mIsPlayShakeAni = false;
		DOTween.Kill ("shakeAni", false);
		// The shake tween left the injector somewhere off its saved position, so it is snapped
		// back first.
		mInjectorGo.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon (mInjectorGo);
		if(mCakeLiquidSp.fillAmount <= 0f){
			float t_aniTime = this.PlaySplashAni();
			// On failure, touch is disabled and the injector is not refilled here;
			// ResetInjectStatus restores it.
			bgAnimator.Play("InjectFail" + mCurrentCupNo, 0, 0f);
			Common.PlaySoundEffect("P005:sfx_16");
			GameObject t_cupLayerGo = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "cup" + mCurrentCupNo + "Layer");
			ParticleSystem t_ps = CandyUtils.ShowParticles("Particles/P921_cuperror", t_cupLayerGo, 0, false);
			t_ps.transform.localPosition += new Vector3(0f, 50f, 0f);
			this.CanTouch(false);
			Common.StopSoundEffect("P005:sfx_09");
			Common.PlaySoundEffect("Candy:p005_vo06");
		}
		else if(mCakeLiquidSp.fillAmount > 0.333f){
			this.PlayFingerClickTip();
		}
		else{
			GameObject t_cupLayerGo = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "cup" + mCurrentCupNo + "Layer");
			ParticleSystem t_ps = CandyUtils.ShowParticles("Particles/P921_cupcorrect", t_cupLayerGo, -1f, true);
			t_ps.transform.localPosition += new Vector3(0f, 50f, 0f);
			this.CanTouch(false);
			Common.StopSoundEffect("P005:sfx_09");
			// After the third cup, the exit animation plays and GoToNextStep runs 2 seconds later.
			if(mCurrentCupNo == 3){
				bgAnimator.Play("Inject3Out");
				this.Invoke("GoToNextStep", 2f);
			}
			else{
				mCurrentCupNo ++;
				// The liquor target must switch before the next cup's animation, because
				// ResetInjectStatus and Update act on mCurrentCakeLiquid.
				mCurrentCakeLiquid = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel/cup" + mCurrentCupNo + "Layer"), "cakeLiquor").GetComponent<UISprite> ();
				bgAnimator.Play("InjectIn" + mCurrentCupNo);
			}
		}
	}
	
	/// <summary>
	/// Scatters five splash sprites tinted with element 1 of the cake colour array. Each gets a
	/// random scale (0.4 to 0.8), rotation and position within ±350 by ±250. Each then fades in
	/// over 0.1 s while growing 20%, holds for 0.25 s, and fades out over 1 s while dropping 100 to
	/// 200 units. The return value is the last sequence's length: 0.1 + 0.25 + 1 = 1.35 s, the same
	/// for all five.
	/// </summary>
	private float PlaySplashAni(){
		float t_result = 0f;
		Color t_splashColor = (Color)(CakeBase.GetCakeColorByFlourColorNo (GameManager.Instance.GetCurrentMiniGameInfo ().p901_colorFlourNo)[1]);
		for (int i = 1; i <= 5; i++) {
            int temp = i;
            GameObject t_splashGo = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel"), "splash" + temp);
			t_splashGo.GetComponent<UISprite> ().color = t_splashColor;
			t_splashGo.transform.localScale = Vector3.one * UnityEngine.Random.Range (0.4f, 0.8f);
			t_splashGo.transform.eulerAngles = new Vector3 (0f, 0f, UnityEngine.Random.Range (0, 360));
			t_splashGo.GetComponent<UISprite> ().alpha = 0f;
			t_splashGo.transform.localPosition = new Vector3 (UnityEngine.Random.Range(-350, 350), UnityEngine.Random.Range(-250, 250), 0f);
			Sequence t_mySequence = DOTween.Sequence ();
			t_mySequence.Append (DOTween.To (() => {
                return t_splashGo.GetComponent<UISprite>().alpha;
            }, (a) => {
				t_splashGo.GetComponent<UISprite> ().alpha = a;
			}, UnityEngine.Random.Range(0.6f, 1f), 0.1f));
			t_mySequence.Join (t_splashGo.transform.DOScale (t_splashGo.transform.localScale * 1.2f, 0.1f));
			t_mySequence.AppendInterval (0.25f);
			// The id is set on each splash sequence so it can be addressed individually.
			t_mySequence.SetId ("splash" + temp);
			t_mySequence.Append (DOTween.To (() => {
                return t_splashGo.GetComponent<UISprite>().alpha;
            }, (a) => {
				t_splashGo.GetComponent<UISprite> ().alpha = a;
			}, 0f, 1f));
			t_mySequence.Join (t_splashGo.transform.DOLocalMove (t_splashGo.transform.localPosition + new Vector3 (0f, -UnityEngine.Random.Range (100, 200), 0f), 1f));
			t_result = t_mySequence.Duration (true);
		}
		return t_result;
	}
	
	private void ResetInjectStatusAndTouch(){
		this.ResetInjectStatus ();
		this.PlayFingerClickTip ();
		CanTouch (true);
	}
	
	/// <summary>
	/// Refills the injector to 1 and puts the injector, plunger and current cup liquid back to
	/// their saved baselines. Other cups' liquor is left untouched.
	/// </summary>
	public void ResetInjectStatus(){
		mIsPlayShakeAni = false;
		DOTween.Kill ("shakeAni", false);
		mInjectorGo.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon (mInjectorGo);
		mCakeLiquidSp.fillAmount = 1f;
		mCurrentCakeLiquid.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon (mCurrentCakeLiquid.gameObject);
		mInjectorBGo.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon (mInjectorBGo);
		mCurrentCakeLiquid.transform.localScale = DataManagerShortcuts.GetSavedLocalScale (mCurrentCakeLiquid.gameObject);
	}
	
	/// <summary>
	/// Jitters the injector ±2 units in x, taking 0.08 s per cycle and looping forever until it is
	/// killed by the "shakeAni" id.
	/// </summary>
	private void PlayShakeInjectAni(){
		if(!mIsPlayShakeAni){
			Sequence mySequence = DOTween.Sequence ();
			mySequence.Append (mInjectorGo.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (mInjectorGo).x + 2f, 0.02f));
			mySequence.Append (mInjectorGo.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (mInjectorGo).x, 0.02f));
			mySequence.Append (mInjectorGo.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (mInjectorGo).x - 2f, 0.02f));
			mySequence.Append (mInjectorGo.transform.DOLocalMoveX (DataManagerShortcuts.GetSavedLocalPositon (mInjectorGo).x, 0.02f));
			mySequence.SetLoops (-1);
			mySequence.SetId ("shakeAni");
			mIsPlayShakeAni = true;
		}
	}
	
	/// <summary>
	/// The drain is 0.005 per frame, halved to 0.0025 below one third, and is not scaled by frame
	/// time. Going from 1 down to 0.333 takes about 134 frames.
	/// </summary>
	void Update(){
		if (mIsTouch) {
			float t_lessCakeLiquidTag = 0.333f;
			float t_speed = 0.005f;
			if (mCakeLiquidSp.fillAmount < t_lessCakeLiquidTag) {
				t_speed *= 0.5f;
				PlayShakeInjectAni();
			}
			mCakeLiquidSp.fillAmount -= t_speed;
			if(mCakeLiquidSp.fillAmount < 0f){
				mCakeLiquidSp.fillAmount = 0f;
			}
			// Because the ratio is clamped at 0.333, the cup liquid finishes rising 30 units and
			// widening 0.2 when a third remains. Below that, only the plunger moves. For example,
			// at fill 0.6 the liquid is about 18 units up and 0.12 wider, and the plunger is 78.8
			// units down.
			float t_liquidRatio = Mathf.Max(mCakeLiquidSp.fillAmount, t_lessCakeLiquidTag);
			mCurrentCakeLiquid.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon (mCurrentCakeLiquid.gameObject) + (1f - t_liquidRatio) * new Vector3 (0f, 30f, 0f) * (1f / (1f - t_lessCakeLiquidTag));
			// The plunger travels down 197 × (1 − fill), reaching the full 197 units when empty.
			mInjectorBGo.transform.localPosition = DataManagerShortcuts.GetSavedLocalPositon (mInjectorBGo) - (1f - mCakeLiquidSp.fillAmount) * new Vector3 (0f, 197f, 0f);
			mCurrentCakeLiquid.transform.localScale = DataManagerShortcuts.GetSavedLocalScale (mCurrentCakeLiquid.gameObject) + (1f - t_liquidRatio) * new Vector3 (0.2f, 0f, 0f) * (1f / (1f - t_lessCakeLiquidTag));
			// Clearing mIsTouch before evaluating stops both further draining and the release
			// handler's own check.
			if(mCakeLiquidSp.fillAmount <= 0f){
				mIsTouch = false;
				this.CheckInjectResult();
			}
		}
	}

    /// <summary>
    /// Creates the tip once and reuses it afterwards. The prefab's scale is restored after
    /// re-parenting under "UI Root". The tip points at the injector's world position and repeats
    /// every 3 s.
    /// </summary>
    public void PlayFingerClickTip(){
		if(fingerClickTipGo == null){
			fingerClickTipGo = WJUtils.InstantiatePrefab ("UI/Tip/FingerClickTip");
			var t_oriScale = fingerClickTipGo.transform.localScale;
			fingerClickTipGo.transform.parent = GameObject.Find ("UI Root").transform;
			fingerClickTipGo.transform.localScale = t_oriScale;
		}
		var t_tipScript = fingerClickTipGo.GetComponent<FingerClickTip> ();
		t_tipScript.startDelay = 3f;
		t_tipScript.restartDelay = 3f;
		t_tipScript.repeatForver = true;
		t_tipScript.clickPos = mInjectorGo.transform.position;
		t_tipScript.PlayClickTip ();
	}
	
	private void StopFingerClickTip(){
        // The tip exists only after the first PlayFingerClickTip call, so there may be nothing to
        // stop yet.
        if(this.fingerClickTipGo != null) {
            FingerClickTip animScript = this.fingerClickTipGo.GetComponent<FingerClickTip>();
            animScript.StopClickTip();
        }
	}
	
}
