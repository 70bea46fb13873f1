/*
 * Builds and eats a cup cake made of three cup layers. InitCake swaps each layer's cup back and
 * front, cake body and cream sprites according to the chosen shapes, flour colour and cream
 * numbers. It then reads the starting clip offset of the CakeLayer panel. Decoration targets are
 * the colliders on DecoLayer and powder targets are the cream sprites. Eat steps the clip offset
 * down until IsFinishEating reports the floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class CupCake : CakeBase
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
		return CakeType.CupCake;
	}

	protected override void InitCake ()
	{
		GameManager.MiniGameInfo info = GameManager.Instance.GetCurrentMiniGameInfo ();
		cakeGo = gameObject;

		Vector3 scale;
		for (int i = 1; i <= 3; i++) {
			var layer = GameObject.Find ("cupLayer" + i);
			var cupB = layer.FindGameObjectByName ("cupB").GetComponent<UISprite> ();
			// The shape number at index i − 1 picks the cup art, so shape 2 on layer 1 gives
			// "cup2B" and "cup2A".
			cupB.spriteName = "cup" + info.p903_shapeNoList [i - 1] + "B";
			scale = cupB.transform.localScale;
			// MakePixelPerfect resizes the widget to the new sprite and can change its scale. The
			// scale is saved before the call and restored after it, so only the size changes.
			cupB.MakePixelPerfect ();
			cupB.transform.localScale = scale;
			var cupA = layer.FindGameObjectByName ("cupA").GetComponent<UISprite> ();
			cupA.spriteName = "cup" + info.p903_shapeNoList [i - 1] + "A";
			scale = cupA.transform.localScale;
			cupA.MakePixelPerfect ();
			cupA.transform.localScale = scale;

			var cake = layer.FindGameObjectByName ("cakeSolid").GetComponent<UISprite> ();
			cake.spriteName = "cakesolid" + info.p901_colorFlourNo;
			scale = cake.transform.localScale;
			cake.MakePixelPerfect ();
			cake.transform.localScale = scale;

			var cream = layer.FindGameObjectByName ("cream").GetComponent<UISprite> ();
			// "{0:00}" pads the cream number to two digits, so 3 becomes "cream03".
			cream.spriteName = string.Format ("cream{0:00}", info.p922_cupCakeCreamList [i - 1]);
			scale = cream.transform.localScale;
			cream.MakePixelPerfect ();
			cream.transform.localScale = scale;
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
		// Only colliders attached directly to DecoLayer are returned, not those on its children.
		Collider2D[] cols = cakeGo.FindGameObjectByNameInAllChildren ("DecoLayer").GetComponents<Collider2D> ();
		for (int i = 0; i < cols.Length; i++) {
			list.Add (cols [i]);
		}
		return list;
	}

	public override List<UISprite> GetCanPowderSprite ()
	{
		var creamType = HfUtils.GetChildrenByNameRecursion (transform, "cream");
		var list = new List<UISprite> ();
		foreach (var item in creamType) {
			list.Add (item.GetComponent<UISprite> ());
		}
		return list;
	}

	protected override void Eat ()
	{
		base.Eat ();

		// The first bite clamps to 0, and later bites drop 80 each, with a floor of -150. From 450
		// the offset goes to 0, then -80, then -160, which is clamped to -150, ending after three
		// bites.
		if (mEatHeightOffset > 0f) {
			mEatHeightOffset = 0f;
		} else {
			mEatHeightOffset -= 80f;
		}

		if (mEatHeightOffset < -150f) {
			mEatHeightOffset = -150f;
		}

		mEatParticle.transform.localPosition = new Vector3 (0, 265 + mEatHeightOffset);
		mEatParticle.Play ();
		if (mEatPanel != null)
			mEatPanel.clipOffset = new Vector2 (mEatPanel.clipOffset.x, mEatHeightOffset);
	}

	public override bool IsFinishEating ()
	{
		if (mEatHeightOffset <= -150f) {
			return true;
		}
		return false;
	}
}
