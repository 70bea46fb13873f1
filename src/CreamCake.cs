/*
 * Builds and eats a cream cake of up to three stacked layers from the current mini-game info.
 * InitCake keeps only the layers that have a stored local position and places and rotates them. It
 * gives each kept layer's four cake sprites the chosen shape and flour colours, then sets or hides
 * its cream texture. It also reads the starting clip offset from the CakeLayer panel. The getters
 * return the first cake sprite or collider of each remaining layer, with the dish added for
 * decoration, and each Eat lowers the clip offset until IsFinishEating sees the floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreamCake : CakeBase
{
	GameObject cakeGo;
	UIPanel mEatPanel;
	/// <summary>
	/// Vertical clip offset of the eating panel, lowered by every bite and used for the finished
	/// test. The 450 start is replaced by the panel's own offset when CakeLayer is found.
	/// </summary>
	float mEatHeightOffset = 450f;

	protected override void Awake ()
	{
		base.Awake ();
	}

	public override CakeType GetCakeType ()
	{
		return CakeType.CreamCake;
	}

	protected override void InitCake ()
	{
		GameManager.MiniGameInfo info = GameManager.Instance.GetCurrentMiniGameInfo ();
		cakeGo = gameObject;

		int layerNo = 0;
		for (int i = 1; i <= 3; i++) {
			layerNo = i;
			GameObject go = GameObject.Find ("CreamCakeLayer" + layerNo);

			// A layer missing from the position table is deactivated before Destroy. Destroy only
			// takes effect at the end of the frame, and the later GameObject.Find calls and the
			// activeSelf check must skip the layer at once.
			if (!info.p907_cakeLocalPositionList.ContainsKey (layerNo)) {
				go.SetActive (false);
				Destroy (go);
			} else {
				var localPos = go.transform.localPosition;
				// Position and rotation come from per-layer tables keyed by layer number 1 to 3.
				info.p907_cakeLocalPositionList.TryGetValue (layerNo, out localPos);
				var localRotation = go.transform.localRotation;
				info.p907_cakeLocalRotationList.TryGetValue (layerNo, out localRotation);

				go.transform.localPosition = localPos;
				go.transform.localRotation = localRotation;

				// colorList entries 0 to 3 colour cake1 to cake4 in order. shapeNo is read at
				// index layer − 1, so layer 2 uses p903_shapeNoList[1].
				var colorList = GetCakeColorByFlourColorNo (info.p901_colorFlourNo);
				int shapeNo = GameManager.Instance.GetCurrentMiniGameInfo ().p903_shapeNoList [layerNo - 1];
				var cake1Go = go.FindGameObjectByNameInAllChildren ("cake1");
				cake1Go.GetComponent<UISprite> ().spriteName = string.Format ("cake{0}_1", shapeNo);
				cake1Go.GetComponent<UISprite> ().color = colorList [0];

				var cake2Go = go.FindGameObjectByNameInAllChildren ("cake2");
				cake2Go.GetComponent<UISprite> ().spriteName = string.Format ("cake{0}_2", shapeNo);
				cake2Go.GetComponent<UISprite> ().color = colorList [1];

				var cake3Go = go.FindGameObjectByNameInAllChildren ("cake3");
				cake3Go.GetComponent<UISprite> ().spriteName = string.Format ("cake{0}_3", shapeNo);
				cake3Go.GetComponent<UISprite> ().color = colorList [2];

				var cake4Go = go.FindGameObjectByNameInAllChildren ("cake4");
				cake4Go.GetComponent<UISprite> ().spriteName = string.Format ("cake{0}_4", shapeNo);
				cake4Go.GetComponent<UISprite> ().color = colorList [3];

				//set p907 cream texture
				var creamGo = go.FindGameObjectByNameInAllChildren ("cream");
				var creamTexture = creamGo.GetComponent<UITexture> ();
				// A layer with an empty cream info list has its cream object hidden instead of
				// given a texture.
				if (info.p906_creamInfo [layerNo - 1].Count > 0) {
					creamTexture.mainTexture = GetP906CreamTextureFile (layerNo);
				} else {
					creamTexture.gameObject.SetActive (false);
				}
			}
		}

		var eatGo = gameObject.FindGameObjectByNameInAllChildren ("CakeLayer");
		if (eatGo) {
			mEatPanel = eatGo.GetComponent<UIPanel> ();
			mEatHeightOffset = mEatPanel.clipOffset.y;
		}
	}

	public override List<UISprite> GetCanPowderSprite ()
	{
		var list = new List<UISprite> ();
		for (int i = 1; i <= 3; i++) {
			// GameObject.Find returns only active objects, so removed layers drop out and the list
			// can hold fewer than three sprites.
			GameObject go = GameObject.Find ("CreamCakeLayer" + i);
			if (go) {
				list.Add (go.transform.Find ("cake1").gameObject.GetComponent<UISprite> ());
			}
		}
		return list;
	}

	public override List<UISprite> GetCanDecoSprite ()
	{
		var list = new List<UISprite> ();
		for (int i = 1; i <= 3; i++) {
			GameObject go = GameObject.Find ("CreamCakeLayer" + i);
			if (go) {
				list.Add (go.transform.Find ("cake1").gameObject.GetComponent<UISprite> ());
			}
		}

		// The dish is added after the layers so that decoration can also go on the plate.
		var plateSprite = GameObject.Find ("dish").GetComponent<UISprite> ();
		list.Add (plateSprite);

		return list;
	}

	public override List<Collider2D> GetCanPowderCollider ()
	{
		var list = new List<Collider2D> ();
		for (int i = 1; i <= 3; i++) {
			GameObject go = GameObject.Find ("CreamCakeLayer" + i);
			if (go) {
				list.Add (go.transform.Find ("cake1").gameObject.GetComponent<Collider2D> ());
			}
		}
		return list;
	}

	public override List<Collider2D> GetCanDecoCollider ()
	{
		var list = new List<Collider2D> ();
		for (int i = 1; i <= 3; i++) {
			// Searches under this cake rather than the whole scene and checks activeSelf, so a
			// layer deactivated in InitCake is skipped in the same frame. A layer without a
			// collider adds nothing.
			GameObject go = cakeGo.FindGameObjectByNameInAllChildren ("CreamCakeLayer" + i);
			if (go && go.activeSelf) {
				var col = go.transform.Find ("cake1").gameObject.GetComponent<Collider2D> ();
				if (col) {
					list.Add (col);
				}
			}
		}

		var plateCollider = GameObject.Find ("dish").gameObject.GetComponent<Collider2D> ();
		list.Add (plateCollider);

		return list;
	}

	protected override void Eat ()
	{
		base.Eat ();

		// The first bite snaps any offset above 150 down to 150, and later bites drop 250 each,
		// with a floor of -250. From 450 the offset goes to 150, then -100, then -350, which is
		// clamped to -250, so three bites finish the cake.
		if (mEatHeightOffset > 150f) {
			mEatHeightOffset = 150f;
		} else {
			mEatHeightOffset -= 250f;
		}

		if (mEatHeightOffset < -250f) {
			mEatHeightOffset = -250f;
		}

		// The particles sit 265 above the offset so they follow the cut edge; an offset of 150
		// puts them at y 415.
		mEatParticle.transform.localPosition = new Vector3 (0, 265 + mEatHeightOffset);
		mEatParticle.Play ();
		if (mEatPanel != null)
			mEatPanel.clipOffset = new Vector2 (mEatPanel.clipOffset.x, mEatHeightOffset);
	}

	public override bool IsFinishEating ()
	{
		// Returns true once the offset reaches the -250 floor, which Eat's clamp always reaches
		// after enough bites.
		if (mEatHeightOffset <= -250f) {
			return true;
		}
		return false;
	}
}
