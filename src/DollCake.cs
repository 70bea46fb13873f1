/*
 * Builds and eats a doll cake: a dressed doll above a three-part cake with a cream layer. InitCake
 * reads the current mini-game info to set the doll's cloth, head decoration, body and hair. It
 * colours the cake pieces by the first shape number and the flour colour. Depending on the current
 * module, it either shows the cream as a fixed texture or gives it a spreadable material.
 * Decoration colliders come from DecoLayer, the cream and the dish, and Eat steps the clip offset
 * down until IsFinishEating sees the floor.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class DollCake : CakeBase
{
	GameObject cakeGo;
	UIPanel mEatPanel;
	float mEatHeightOffset = 450f;

	protected override void Awake ()
	{
		base.Awake ();
	}

	public override CakeType GetCakeType ()
	{
		return CakeType.DollCake;
	}

	protected override void InitCake ()
	{
		GameManager.MiniGameInfo info = GameManager.Instance.GetCurrentMiniGameInfo ();
		cakeGo = gameObject;

		var dollGo = cakeGo.FindGameObjectByNameInAllChildren ("DollLayer");

		var clothSp = dollGo.FindGameObjectByName ("cloth").GetComponent<UISprite> ();
		// Cloth number 0 means no cloth and hides the sprite; any other number selects "dollCloth"
		// plus that number.
		if (info.p915_clothNo == 0) {
			clothSp.gameObject.SetActive (false);
		} else {
			clothSp.spriteName = "dollCloth" + info.p915_clothNo;
		}

		var headdecoSp = dollGo.FindGameObjectByNameInAllChildren ("headdeco").GetComponent<UISprite> ();
		// Head decoration 0 hides it. Any other value also switches it on, so it shows even if the
		// prefab has it turned off.
		if (info.p915_headDecoNo == 0) {
			headdecoSp.gameObject.SetActive (false);
		} else {
			headdecoSp.spriteName = "dollHead" + info.p915_headDecoNo;
			headdecoSp.gameObject.SetActive (true);
		}

		var bodySp = dollGo.FindGameObjectByName ("body").GetComponent<UISprite> ();
		bodySp.spriteName = "dollBody" + info.p915_bodyNo;

		//hairup
		var hairupSp = dollGo.FindGameObjectByName ("hairup").GetComponent<UISprite> ();
		// The hair part can be an NGUI sprite or a Spine skeleton. With a sprite, hair 2 gives
		// "dollHair2_1"; otherwise the skeleton's initial skin becomes "hair02".
		if (hairupSp) {
			hairupSp.spriteName = "dollHair" + info.p915_hairNo + "_1";
		} else {
			var hairupSpine = dollGo.FindGameObjectByName ("hairup").GetComponent<SkeletonAnimation> ();
			if (hairupSpine) {
				hairupSpine.initialSkinName = "hair0" + info.p915_hairNo;
			}
		}

		// The lower hair part makes the same choice, using the "_2" sprite suffix or the same skin
		// name.
		var hairdownSp = dollGo.FindGameObjectByName ("hairdown").GetComponent<UISprite> ();
		if (hairdownSp) {
			hairdownSp.spriteName = "dollHair" + info.p915_hairNo + "_2";
		} else {
			var hairdownSpine = dollGo.FindGameObjectByName ("hairdown").GetComponent<SkeletonAnimation> ();
			if (hairdownSpine) {
				hairdownSpine.initialSkinName = "hair0" + info.p915_hairNo;
			}
		}

		//init dollCake
		var dollCakeGo = cakeGo.FindGameObjectByNameInAllChildren ("DollcakeLayer");
		var colorList = GetCakeColorByFlourColorNo (info.p901_colorFlourNo);
		// The doll cake has a single cake, so only the first shape number and colour entries 0 to
		// 2 are used.
		int shapeNo = GameManager.Instance.GetCurrentMiniGameInfo ().p903_shapeNoList [0];
		var cake1Go = dollCakeGo.FindGameObjectByNameInAllChildren ("cake1");
		cake1Go.GetComponent<UISprite> ().spriteName = string.Format ("cake{0}_1", shapeNo);
		cake1Go.GetComponent<UISprite> ().color = colorList [0];

		var cake2Go = dollCakeGo.FindGameObjectByNameInAllChildren ("cake2");
		cake2Go.GetComponent<UISprite> ().spriteName = string.Format ("cake{0}_2", shapeNo);
		cake2Go.GetComponent<UISprite> ().color = colorList [1];

		var cake3Go = dollCakeGo.FindGameObjectByNameInAllChildren ("cake3");
		cake3Go.GetComponent<UISprite> ().spriteName = string.Format ("cake{0}_3", shapeNo);
		cake3Go.GetComponent<UISprite> ().color = colorList [2];

		//set cream material and preview
		var currentPage = info.gameNumber;
		var currentModuleNumber = info.currentModuleNumber;
		var creamGo = dollCakeGo.FindGameObjectByNameInAllChildren ("cream");
		var creamTexture = creamGo.GetComponent<UITexture> ();
		// In modules P908 to P911 the cream is shown as a finished picture: the CandyCanvas and
		// event components and the cake's Animator are removed, and the texture is set directly.
		// Any other module loads the cream material instead.
		if ((currentModuleNumber == PageNumber.P911) 
			|| (currentModuleNumber == PageNumber.P910)
			|| (currentModuleNumber == PageNumber.P908)
			|| (currentModuleNumber == PageNumber.P909) ) {
			Destroy (creamTexture.gameObject.GetComponent<CandyCanvas> ());
			Destroy (creamTexture.gameObject.GetComponent<NGUIEventDelegate> ());
			creamTexture.mainTexture=GetP917CreamTextureFile (0);
			Destroy (cakeGo.GetComponent<Animator>());
		} else {
			creamTexture.material = Resources.Load<Material> ("UI/Game/CakegameStep/P917_SpreadDollCake/cream/creamMat");
		}

		var eatGo = cakeGo.FindGameObjectByNameInAllChildren ("CakeLayer");
		if (eatGo) {
			mEatPanel = eatGo.GetComponent<UIPanel> ();
			mEatHeightOffset = mEatPanel.clipOffset.y;
		}
	}

	protected override void Eat ()
	{
		base.Eat ();

		// The first bite clamps to -40, and later bites drop 115 each, with a floor of -270. From
		// 450 the offset goes to -40, then -155, then -270, finishing after three bites.
		if (mEatHeightOffset > -40f) {
			mEatHeightOffset = -40f;
		} else {
			mEatHeightOffset -= 115f;
		}

		if (mEatHeightOffset < -270f) {
			mEatHeightOffset = -270f;
		}

		mEatParticle.transform.localPosition = new Vector3 (0, 265 + mEatHeightOffset);
		mEatParticle.Play ();
		if (mEatPanel != null)
			mEatPanel.clipOffset = new Vector2 (mEatPanel.clipOffset.x, mEatHeightOffset);
	}

	public override bool IsFinishEating ()
	{
		if (mEatHeightOffset <= -270f) {
			return true;
		}
		return false;
	}

	public override List<Collider2D> GetCanDecoCollider ()
	{
		var list = new List<Collider2D> ();
		Collider2D[] cols = cakeGo.FindGameObjectByNameInAllChildren ("DecoLayer").GetComponents<Collider2D> ();
		for (int i = 0; i < cols.Length; i++) {
			list.Add (cols [i]);
		}

		// The cream collider and then the dish follow the DecoLayer colliders, so decoration can
		// go on the cream or the plate.
		var colliser = cakeGo.FindGameObjectByNameInAllChildren ("cream").GetComponent<Collider2D> ();
		list.Add (colliser);

		var plateCollider = GameObject.Find ("dish").gameObject.GetComponent<Collider2D> ();
		list.Add (plateCollider);

		return list;
	}
}
