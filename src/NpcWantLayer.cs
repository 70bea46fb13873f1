/*
 * Pops up a layer showing an NPC and the item it wants for the current mini-game module.
 * ShowNpcWant spawns the prefab only when CheckIsNeedShow finds a want entry. Awake then takes the
 * NPC, outfit and want number from one of two sources. Non-match games use the current model info;
 * match games use the day's judge data. In both cases Awake places the NPC's Spine animation under
 * the child named after the model and sets the wanted-item icon. Tapping the mask plays the exit
 * animation and destroys the layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class NpcWantLayer : MonoBehaviour
{
	Animator mAnimator;

	public static void ShowNpcWant()
	{
		if (CheckIsNeedShow())
		{
			GameObject goShow = WJUtils.InstantiatePrefab("UI/Game/P101_MainUI/Prefabs/NpcWantLayer", GameObject.Find("UI Root/Screen_Center"));
			CandyUtils.ResetTransform(goShow);
		}
	}

	void Awake()
	{
		var modelInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
		var miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();

		if (!miniGameInfo.isMatch)
		{
			if (modelInfo != null)
			{
				var modelName = NpcBase.GetModelNameStr(modelInfo.modelName);
                // The child named after the model, such as "wolf", is the anchor the Spine prefab
                // is placed under.
                var model = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, modelName);
                var bodyGo = WJUtils.InstantiatePrefab(string.Format("Spine/npc/Perfabs/{0}Animation", modelName), model);
                CandyUtils.ResetTransform(bodyGo);
                SkeletonAnimation mNpcAnim = bodyGo.GetComponent<SkeletonAnimation>();
                var _Anim = mNpcAnim.state;
                _Anim.SetAnimation(0, "aniIdle", true);
                // Raises the Spine mesh's sorting order to 1000 so it draws over renderers with a
                // lower order.
                bodyGo.GetComponent<MeshRenderer>().sortingOrder = 1000;
                bodyGo.GetComponent<NpcModel>().ChangeCloth(modelInfo.modelCloth);

                //展示想要的物品图片
                var iconSprite = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "icon").GetComponent<UISprite>();
				int wantNo = 0;
				// TryGetValue leaves wantNo at 0 when the module has no entry.
				modelInfo.wantDataDic.TryGetValue(miniGameInfo.currentModuleNumber, out wantNo);
				iconSprite.spriteName = Singleton<GameManager>.Instance.GetWantSpriteName(miniGameInfo.gameNumber, miniGameInfo.currentModuleNumber, wantNo);
				iconSprite.MakePixelPerfect();
			}
		}
		else {
			var dayInfo = Singleton<GameManager>.Instance.GetDayInfo();
			// The judge name and outfit arrays are indexed by the module's position in wantData's
			// key order. If the module is the second key, judge index 1 is shown. When the layer
			// comes from ShowNpcWant, CheckIsNeedShow has already confirmed the key exists.
			var keys = new List<PageNumber>(dayInfo.wantData.Keys);
			int p101Index = keys.IndexOf(miniGameInfo.currentModuleNumber);

			var modelName = NpcBase.GetModelNameStr(dayInfo.judgesName[p101Index]);
            var model = WJUtils.FindGameObjectByNameInAllChildren(this.gameObject, modelName);
            var bodyGo = WJUtils.InstantiatePrefab(string.Format("Spine/npc/Perfabs/{0}Animation", modelName), model);
            CandyUtils.ResetTransform(bodyGo);
            SkeletonAnimation mNpcAnim = bodyGo.GetComponent<SkeletonAnimation>();
            var _Anim = mNpcAnim.state;
            _Anim.SetAnimation(0, "aniIdle", true);
            bodyGo.GetComponent<MeshRenderer>().sortingOrder = 1000;
            bodyGo.GetComponent<NpcModel>().ChangeCloth(dayInfo.judgesClothNo[p101Index]);

            //展示想要的物品图片
            var iconSprite = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "icon").GetComponent<UISprite>();
			int wantNo = 0;
			dayInfo.wantData.TryGetValue(miniGameInfo.currentModuleNumber, out wantNo);
			iconSprite.spriteName = Singleton<GameManager>.Instance.GetWantSpriteName(miniGameInfo.gameNumber, miniGameInfo.currentModuleNumber, wantNo);
			iconSprite.MakePixelPerfect();
		}

		var maskGo = WJUtils.FindGameObjectByNameInAllChildren (gameObject, "mask");
		maskGo.AddComponent<NGUIEventDelegate> ().OnTouchBegin += OnMaskClick;

		mAnimator = gameObject.GetComponent<Animator>();

		Common.PlaySoundEffect("Common:movein");
	}

	void OnMaskClick(NGUIEventDelegate sender)
	{
		// Taps count only once the idle state is playing, so taps during the entry animation are
		// ignored. Turning off the collider stops repeat taps during the 0.5 s before Destroy.
		if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("NpcwantIdle"))
		{
			mAnimator.Play("NpcwantOut");
			Destroy(gameObject, 0.5f);
			sender.gameObject.GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	public static bool CheckIsNeedShow()
	{
		var modelInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
		var miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();

		// The non-match rule shows the layer only if the model belongs to this game and wants
		// something for the current module. The match rule shows it whenever the day's want data
		// contains the module.
		if (miniGameInfo == null) return false;

		if (!miniGameInfo.isMatch)
		{
			if (modelInfo == null) return false;
			if (modelInfo.pageNumber != miniGameInfo.gameNumber) return false;
			else if (modelInfo.wantDataDic.ContainsKey(miniGameInfo.currentModuleNumber))
				return true;
			else
				return false;
		}
		else{
			if (Singleton<GameManager>.Instance.GetDayInfo().wantData.ContainsKey(miniGameInfo.currentModuleNumber))
				return true;
			else
				return false;
		}
	}
}
