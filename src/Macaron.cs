/*
 * Builds and eats a plate of three macarons. InitCake loads the atlas for the chosen flour colour.
 * It gives each macaron layer top and bottom shells, cream and an optional sugar topping from that
 * layer's shape, cream and sugar numbers. It then reads the starting clip offset of CakeLayer.
 * Decoration colliders are those on DecoLayer, and Eat steps the clip offset down until
 * IsFinishEating sees the floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class Macaron : CakeBase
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
		return CakeType.Macaron;
	}

	protected override void InitCake ()
	{
		GameManager.MiniGameInfo info = GameManager.Instance.GetCurrentMiniGameInfo ();
		cakeGo = gameObject;

		// There is one atlas per flour colour, so colour 2 loads ".../Macaron/Macaron2". Both
		// shells of every layer are switched to this atlas before their sprite names are set.
		UIAtlas atlas = Resources.Load<UIAtlas> ("UI/Game/Cake/Macaron/Macaron" + info.p901_colorFlourNo);
		for (int i = 1; i <= 3; i++) {
			var layer = cakeGo.FindGameObjectByNameInAllChildren ("macaronlayer" + i);
			var macarondown = layer.FindGameObjectByName ("macarondown");
			macarondown.GetComponent<UISprite> ().atlas = atlas;
			// The name joins the layer's shape and the flour colour, so shape 1 in colour 2 gives
			// "macaron_Down1_2", and the top shell uses "macaron_UP1_2".
			macarondown.GetComponent<UISprite> ().spriteName = string.Format ("macaron_Down{0}_{1}", info.p903_shapeNoList [i - 1], info.p901_colorFlourNo);
			var macaronup = layer.FindGameObjectByName ("macaronup");
			macaronup.GetComponent<UISprite> ().atlas = atlas;
			macaronup.GetComponent<UISprite> ().spriteName = string.Format ("macaron_UP{0}_{1}", info.p903_shapeNoList [i - 1], info.p901_colorFlourNo);
		
			var cream = layer.FindGameObjectByName ("cream");
			// The cream name joins the shape and that layer's cream number, for example
			// "cream1_3".
			cream.GetComponent<UISprite> ().spriteName = string.Format ("cream{0}_{1}", info.p903_shapeNoList [i - 1], info.p913_macaronCreamList [i - 1]);
			var sugar = layer.FindGameObjectByName ("sugar");

			// Sugar 0 hides the sugar; any other value picks "sugar" plus that number.
			if (info.p914_macaronSugarList [i - 1] != 0) {
				sugar.GetComponent<UISprite> ().spriteName = "sugar" + info.p914_macaronSugarList [i - 1];
			} else {
				sugar.SetActive (false);
			}
		}

		var eatGo = gameObject.FindGameObjectByNameInAllChildren ("CakeLayer");
		if (eatGo) {
			mEatPanel = eatGo.GetComponent<UIPanel> ();
			mEatHeightOffset = mEatPanel.clipOffset.y;
		}
	}

	public override List<Collider2D> GetCanDecoCollider ()
	{
		var list = new List<Collider2D> ();
		Collider2D[] cols = cakeGo.FindGameObjectByNameInAllChildren ("DecoLayer").GetComponents<Collider2D> ();
		for (int i = 0; i < cols.Length; i++) {
			list.Add (cols [i]);
		}
		return list;
	}

	protected override void Eat ()
	{
		base.Eat ();

		// The first bite clamps to 25, and later bites drop 100 each, with a floor of -175. From
		// 450 the offset goes to 25, then -75, then -175, finishing after three bites.
		if (mEatHeightOffset > 25f) {
			mEatHeightOffset = 25f;
		} else {
			mEatHeightOffset -= 100f;
		}

		if (mEatHeightOffset < -175f) {
			mEatHeightOffset = -175f;
		}

		mEatParticle.transform.localPosition = new Vector3 (0, 265 + mEatHeightOffset);
		mEatParticle.Play ();
		if (mEatPanel != null)
			mEatPanel.clipOffset = new Vector2 (mEatPanel.clipOffset.x, mEatHeightOffset);
	}

	public override bool IsFinishEating ()
	{
		if (mEatHeightOffset <= -175f) {
			return true;
		}
		return false;
	}
}
