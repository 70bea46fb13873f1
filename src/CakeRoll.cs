/*
 * Roll cake view that fills its three CakeRollLayer objects with the flour-colored roll sprite and
 * fruit chips, and shows the stored roll picture. It eats by moving the clip offset of the
 * CakeLayer panel down in steps until a floor is reached. InitCake sets cakeGo, mEatPanel and the
 * starting offset, which Eat and IsFinishEating then share.
 */
using System.Collections.Generic;
using UnityEngine;

public class CakeRoll : CakeBase 
{
	/// <summary>
	/// Set to this object in InitCake; GetCanDecoCollider searches under it.
	/// </summary>
	GameObject cakeGo;

	UIPanel mEatPanel;
	/// <summary>
	/// Starting offset used only when no CakeLayer panel is found; otherwise it is replaced by the
	/// panel's clip offset y.
	/// </summary>
	float mEatHeightOffset = 450.0f;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public override CakeType GetCakeType()
	{
		return CakeType.CakeRoll;
	}
	
	protected override void InitCake()
	{
		GameManager.MiniGameInfo miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();		
		cakeGo = gameObject;

		int cakeColorNo = miniGameInfo.p901_colorFlourNo;
		// Random.Range with ints excludes the upper bound, so each fruit number is 1 to 8. Both
		// chips of a pair share one number across all layers.
		int fruit1No = UnityEngine.Random.Range(1, 9);
		int fruit2No = UnityEngine.Random.Range(1, 9);

		for (int i = 1; i <= 3; i++)
		{
			// Layers are looked up across the whole scene by name, CakeRollLayer1 to 3.
			GameObject layerGo = GameObject.Find("CakeRollLayer" + i);
			UISprite rollCake = WJUtils.FindGameObjectByName(layerGo, "CakeRoll").GetComponent<UISprite>();
			rollCake.spriteName = "creamRoll" + cakeColorNo;

			UISprite cake1_1 = WJUtils.FindGameObjectByName(layerGo, "fruit1_1").GetComponent<UISprite>();
			UISprite cake1_2 = WJUtils.FindGameObjectByName(layerGo, "fruit1_2").GetComponent<UISprite>();
			cake1_1.spriteName = "fruitchip0" + fruit1No;
			cake1_1.MakePixelPerfect();
			cake1_2.spriteName = cake1_1.spriteName;
			cake1_2.MakePixelPerfect();

			UISprite cake2_1 = WJUtils.FindGameObjectByName(layerGo, "fruit2_1").GetComponent<UISprite>();
			UISprite cake2_2 = WJUtils.FindGameObjectByName(layerGo, "fruit2_2").GetComponent<UISprite>();
			cake2_1.spriteName = "fruitchip0" + fruit2No;
			cake2_1.MakePixelPerfect();
			cake2_2.spriteName = cake2_1.spriteName;
			cake2_2.MakePixelPerfect();
		}

		// Find eat panel
		GameObject cakeLayerGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "CakeLayer");
		if(cakeLayerGo)
		{
			mEatPanel = cakeLayerGo.GetComponent<UIPanel>();
			mEatHeightOffset = mEatPanel.clipOffset.y;
		}
		
		
		// Assign picture
		Texture2D mPicture = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p919_rollMeshTexture as Texture2D;
		
		if(mPicture != null)
		{
			UI2DSprite mSprite = HfUtils.GetChildByNameRecursion(transform, "CakerollImage").GetComponent<UI2DSprite>();
			
			Sprite newSprite = Sprite.Create(mPicture, new Rect(0, 0, mPicture.width, mPicture.height), Vector2.zero);
			mSprite.sprite2D = newSprite;
			
			// Restoring localScale after MakePixelPerfect keeps the existing scale while the
			// widget takes the picture's pixel size.
			Vector3 locScale = mSprite.transform.localScale;
			mSprite.MakePixelPerfect();
			mSprite.transform.localScale = locScale;
		}
		
		// The saved fruit list overrides the random chips: entry 0 sets the fruit1 pair, entry 1
		// the fruit2 pair, and further entries are ignored. D2 pads the number, so fruit 3 gives
		// fruitchip03.
		List<int> cakeFruitNoList = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p919_fruitNoList;
		
		// Prefers the instantiated final roll and falls back to any CakeLayer in the scene.
		GameObject finalCakeGo = GameObject.Find("Final_CakeRoll(Clone)");
		if(finalCakeGo == null)
		{
			finalCakeGo = GameObject.Find("CakeLayer");
		}
		
		if(finalCakeGo != null)
		{
			// Find layerGo list
			List<Transform> layerTrList = HfUtils.GetChildrenByNameStartsWith(finalCakeGo.transform, "CakeRollLayer");
			foreach(Transform layerTr in layerTrList)
			{
				UISprite cake1_1 = HfUtils.GetChildByName(layerTr, "fruit1_1").GetComponent<UISprite>();
				UISprite cake1_2 = HfUtils.GetChildByName(layerTr, "fruit1_2").GetComponent<UISprite>();
				UISprite cake2_1 = HfUtils.GetChildByName(layerTr, "fruit2_1").GetComponent<UISprite>();
				UISprite cake2_2 = HfUtils.GetChildByName(layerTr, "fruit2_2").GetComponent<UISprite>();
				
				// re set fruit
				for(int i=0; i < cakeFruitNoList.Count; i++)
				{
					// Set Fruit
					if (i == 0)
					{
						cake1_1.gameObject.SetActive(true);
						cake1_2.gameObject.SetActive(true);
						HfUtils.ChangeUISprite(cake1_1, string.Format("fruitchip{0:D2}", cakeFruitNoList[i]), null, true);
						HfUtils.ChangeUISprite(cake1_2, string.Format("fruitchip{0:D2}", cakeFruitNoList[i]), null, true);
					}
					if (i == 1)
					{
						cake2_1.gameObject.SetActive(true);
						cake2_2.gameObject.SetActive(true);
						HfUtils.ChangeUISprite(cake2_1, string.Format("fruitchip{0:D2}", cakeFruitNoList[i]), null, true);
						HfUtils.ChangeUISprite(cake2_2, string.Format("fruitchip{0:D2}", cakeFruitNoList[i]), null, true);
					}
				}
			}
		}
	}
	
	public override List<Collider2D> GetCanDecoCollider()
	{
		List<Collider2D> resultList = new List<Collider2D>();
		
		GameObject decoLayer = WJUtils.FindGameObjectByNameInAllChildren(cakeGo, "DecoLayer");
		Collider2D []cols = decoLayer.GetComponents<Collider2D>();
		
		for (int i = 0; i < cols.Length; i++) 
		{
			resultList.Add(cols[i]);
		}

		return resultList;
	}
	
	protected override void Eat()
	{
		base.Eat();

		// Each bite steps the offset down: the first jumps to -65, later ones subtract 90, and the
		// result is clamped at -240. Starting from 450, the offsets run -65, -155, then -245
		// clamped to -240, so three bites finish the cake.
		if(mEatHeightOffset > -65.0f)
		{
			mEatHeightOffset = -65.0f;
		}
		else
		{
			mEatHeightOffset = mEatHeightOffset - 90.0f;
		}
		
		if(mEatHeightOffset < -240.0f)
		{
			mEatHeightOffset = -240.0f;
		}
		
		// The particle sits at 265 plus the offset, for example y 200 after the first bite.
		mEatParticle.transform.localPosition = new Vector3(0.0f, 265.0f + mEatHeightOffset);
		mEatParticle.Play();
		
		if(mEatPanel != null)
			mEatPanel.clipOffset = new Vector2(mEatPanel.clipOffset.x, mEatHeightOffset);
	}
	
	public override bool IsFinishEating()
	{
		// Finished once the offset reaches the -240 floor that Eat clamps to.
		if(mEatHeightOffset <= -240.0f)
			return true;
		
		return false;
	}
	
	
}
