/*
 * Builds and eats a tart from the current mini-game info. InitCake loads the base sprite, plus any
 * top pieces the prefab has, from Resources. Each file name is built from the first shape number,
 * the flour colour turned into a letter and a piece suffix. When a jam is chosen, InitCake also
 * names and tints four jam sprites, then reads the starting clip offset of CakeLayer. Decoration
 * targets are DecoLayer's colliders and the dish, powder targets are the jamA sprites, and Eat
 * lowers the offset until IsFinishEating sees the floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tart : CakeBase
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
		return CakeType.Tart;
	}

	protected override void InitCake ()
	{
		GameManager.MiniGameInfo info = GameManager.Instance.GetCurrentMiniGameInfo ();
		cakeGo = gameObject;

		var tartb = cakeGo.FindGameObjectByNameInAllChildren ("tartB").GetComponent<UI2DSprite> ();
		int shapeNo = info.p903_shapeNoList [0];
		int color = info.p901_colorFlourNo;
		// tartB is required, while tartA, tartA1 and tartA2 are each loaded only if the prefab has
		// them. Their file names differ only in the suffix "b", "a", "a1" or "a2".
		tartb.sprite2D= Resources.Load<Sprite> ("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(color) + "b");
		var tarta = cakeGo.FindGameObjectByNameInAllChildren ("tartA");
		if (tarta) {
			var tartGo = tarta.GetComponent<UI2DSprite> ();
			tartGo.sprite2D=Resources.Load<Sprite> ("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(color) + "a");
		}
		var tarta1 = cakeGo.FindGameObjectByNameInAllChildren ("tartA1");
		if (tarta1) {
			var tartGo = tarta1.GetComponent<UI2DSprite> ();
			tartGo.sprite2D=Resources.Load<Sprite> ("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(color) + "a1");
		}
		var tarta2 = cakeGo.FindGameObjectByNameInAllChildren ("tartA2");
		if (tarta2) {
			var tartGo = tarta2.GetComponent<UI2DSprite> ();
			tartGo.sprite2D=Resources.Load<Sprite> ("UI/Game/CakegameStep/P905_Bake/P006_Tart/tart/tart/tart" + shapeNo + CakeBase.ConvertNoToLetter(color) + "a2");
		}
	
		//jam
		if (info.p925_jamNo != 0) {
			var defaultLayer = cakeGo.FindGameObjectByNameInAllChildren ("jam");
			var jamcolorList = CakeBase.GetJamColor (info.p925_jamNo);
			// For i from 1 to 4, the sprite found by "jam" plus the letter for i gets the name
			// "jam" plus the shape plus that letter, and takes colour i − 1 from the jam colour
			// list.
			for (int i = 1; i <= 4; i++) {
				var jamSp = cakeGo.FindGameObjectByNameInAllChildren ("jam" + CakeBase.ConvertNoToLetter (i)).GetComponent<UISprite> ();
				jamSp.spriteName = "jam" + shapeNo + CakeBase.ConvertNoToLetter (i);
				jamSp.color = jamcolorList [i - 1];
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

		var plateCollider = GameObject.Find ("dish").gameObject.GetComponent<Collider2D> ();
		list.Add (plateCollider);

		return list;
	}

	public override List<UISprite> GetCanPowderSprite ()
	{
		// Powder goes onto every object named jamA under the tart, as HfUtils finds them.
		var jamA = HfUtils.GetChildrenByNameRecursion (transform, "jamA");
		var list = new List<UISprite> ();
		foreach (var item in jamA) {
			list.Add (item.GetComponent<UISprite> ());
		}
		return list;
	}

	protected override void Eat ()
	{
		base.Eat ();

		// The first bite clamps to -15, and later bites drop 70 each, with a floor of -155. From
		// 450 the offset goes to -15, then -85, then -155, finishing after three bites.
		if (mEatHeightOffset > -15f) {
			mEatHeightOffset = -15f;
		} else {
			mEatHeightOffset -= 70f;
		}

		if (mEatHeightOffset < -155f) {
			mEatHeightOffset = -155f;
		}

		mEatParticle.transform.localPosition = new Vector3 (0, 265 + mEatHeightOffset);
		mEatParticle.Play ();
		if (mEatPanel != null)
			mEatPanel.clipOffset = new Vector2 (mEatPanel.clipOffset.x, mEatHeightOffset);
	}

	public override bool IsFinishEating ()
	{
		if (mEatHeightOffset <= -155f) {
			return true;
		}
		return false;
	}
}
