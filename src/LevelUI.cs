/*
 * Drives a level panel that shows the house level icon, a progress fill toward the next level and
 * the heart count, all read from the GameManager singleton. Awake finds the child objects by name
 * and paints the starting values. OnDoRefresh overrides DirtyObject: it re-reads the same values,
 * tweens the fill and plays the level-up particle. AddHeart sends hearts flying to the heart icon.
 * As each heart lands it raises the stored heart and level-up counts and calls Dirty(), so the
 * panel catches up one heart at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LevelUI : DirtyObject
{
	UISprite mProgressSp;
	UILabel mNumLbl;
	UISprite mStarSp;
	GameObject mBonusGo;
	GameObject mHeartIconGo;
	ParticleSystem mLevelUpParticle;
	GameObject mLevelboardGo;

	int mLevelNo;
	int mHeartNum;
	float mPercent;

	void Awake()
	{
		mHeartIconGo = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "icon");
		mProgressSp = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "progress").GetComponent<UISprite>();
		mNumLbl = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "num").GetComponent<UILabel>();
		mStarSp = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "star").GetComponent<UISprite>();
		mBonusGo = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "bonus");
		mLevelUpParticle = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "P911_levelup").GetComponent<ParticleSystem>();
		mLevelNo = Singleton<GameManager>.Instance.GetHouseLevel();
		mStarSp.spriteName = "levelicon" + mLevelNo;
		mStarSp.MakePixelPerfect();
		// Level 5 shows a full bar. Other levels divide the level-up count by the needed count,
		// and the 1.0f factor forces float division: 3 of 6 gives 0.5, where integer division
		// would give 0.
		if (mLevelNo == 5) {
			mPercent = 1.0f;
		} else {
			mPercent = 1.0f * Singleton<GameManager>.Instance.GetLevelUpNum() / Singleton<GameManager>.Instance.GetNeedLevelUpNum();
		}
		if (Singleton<GameManager>.Instance.GetDayInfo().isBounsDay) {
			mBonusGo.SetActive(true);
		} else {
			mBonusGo.SetActive(false);
		}
		mProgressSp.fillAmount = mPercent;
		mHeartNum = Singleton<GameManager>.Instance.GetHeartNum();
		mNumLbl.text = mHeartNum.ToString();

		mLevelboardGo = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "levelboard");
		// The level board is made clickable only when the active scene is the one mapped to P101.
		// In other scenes it never gets a click handler.
		if (SceneManager.GetActiveScene().name == Singleton<GameManager>.Instance.GetSceneName(PageNumber.P101))
			mLevelboardGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnLevelBoardClick;
	}

	void OnLevelBoardClick(NGUIEventDelegate sender)
	{
		BoardNextLevel.ShowNextLevelLayer();
	}

	public GameObject GetHeartGO()
	{
		return mHeartIconGo;
	}
		
	protected override void OnDoRefresh ()
	{
		var levelNo = Singleton<GameManager>.Instance.GetHouseLevel();
		var heartNum = Singleton<GameManager>.Instance.GetHeartNum();
		var newPercent = 0.0f;
		// This tests the cached mLevelNo from the previous paint, not the freshly read levelNo.
		// mLevelNo is only updated at the end of this method.
		if (mLevelNo == 5) {
			newPercent = 1.0f;
		} else {
			newPercent = 1.0f * Singleton<GameManager>.Instance.GetLevelUpNum() / Singleton<GameManager>.Instance.GetNeedLevelUpNum();
		}

		// The particle plays only when the bar crosses from below full to full. For example, 0.8
		// to 1.0 plays it, but 1.0 to 1.0 on a later refresh does not.
		if (mPercent < 1.0f && newPercent >= 1.0f)
		{
			mLevelUpParticle.Play();
		}
			
		mPercent = newPercent;

		// Killing the earlier "ProgressTo" tween without completing it keeps two fill tweens from
		// fighting. The new tween starts from whatever fill the old one had reached.
		DOTween.Kill("ProgressTo", false);
		DOTween.To(()=> mProgressSp.fillAmount, x=> mProgressSp.fillAmount = x, mPercent, 0.2f).SetId("ProgressTo");
		mNumLbl.text = heartNum.ToString();

		mLevelNo = Singleton<GameManager>.Instance.GetHouseLevel();
		mStarSp.spriteName = "levelicon" + mLevelNo;
		mStarSp.MakePixelPerfect();
	}

	//展示飞小心心动画
	public float AddHeart(Vector3 startPos, int heartNum)
	{
		float totalDuration = 0;

		GameObject uiRoot = GameObject.Find("UI Root");
		Vector3 endPos = mHeartIconGo.transform.position;
		// Heart i waits i*0.3 s, grows in 0.1 s, waits another i*0.1 s, then jumps for 0.8 s. For
		// i=2 it lands after 0.6+0.1+0.2+0.8 = 1.7 s, so later hearts land later and more spread
		// out.
		for (int i = 0; i < heartNum; i++) {
			UISprite heartSp = WJNGUITools.AddSprite(uiRoot, mProgressSp.atlas, "heart_Get", 99);

			GameObject go = WJUtils.InstantiatePrefab("Particles/heartfly", heartSp.gameObject);
			var particle = go.GetComponent<ParticleSystem>();
			CandyUtils.ResetTransform(particle.gameObject);

			heartSp.transform.position = startPos + new Vector3(0, 0.1f, 0);
			heartSp.transform.localScale = Vector3.zero;
			var twe = DOTween.Sequence();
			twe.AppendInterval(i * 0.3f);
			twe.Append(heartSp.transform.DOScale(Vector3.one, 0.1f));
			twe.AppendInterval(i * 0.1f);
			twe.AppendCallback(()=> {
				particle.Play();
			});
			twe.Append(heartSp.transform.DOJump(endPos, Random.Range(-0.5f, 0.5f), 1, 0.8f));
			// The stored counts rise per landing heart rather than up front, so the label and bar
			// advance in step with the animation.
			twe.AppendCallback(()=> {
				int heartNum1 = Singleton<GameManager>.Instance.GetHeartNum() + 1;
				Singleton<GameManager>.Instance.SetHeartNum(heartNum1);
				var levelNum = Singleton<GameManager>.Instance.GetLevelUpNum() + 1;
				Singleton<GameManager>.Instance.SetLevelUpNum(levelNum);
				DOTween.ToAlpha(()=> heartSp.color, x=> heartSp.color = x, 0f, 0.1f);
				particle.Stop();
				Dirty();

				Common.PlaySoundEffect("Common:heartfly");
			});

			// The last heart has the longest delays, so the maximum is its length. The return
			// value is the seconds until the final heart lands, or 0 when heartNum is 0 or less.
			totalDuration = Mathf.Max(twe.Duration(true), totalDuration);
			Common.PlaySoundEffect("Common:fly");
		}

		return totalDuration;
	}
}
