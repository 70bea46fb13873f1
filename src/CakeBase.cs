/*
 * Shared base for cake views, plus static helpers used across the game. Awake runs InitCake,
 * InitPowder and InitDeco in that order. Subclasses build the cake body, and the base rebuilds
 * powder and decoration sprites from the current mini-game info held by GameManager. The candle
 * particles it creates are kept in mCandleParticleList, which DoEat and CheckHaveCandle read
 * later. Static helpers map flour color numbers to palettes, load the cake prefab for a page, and
 * keep recipe unlock and "new" flags in PlayerPrefs, keyed by cake name plus slot number.
 */
using System.Collections.Generic;
using UnityEngine;

public class CakeBase : MonoBehaviour
{
	/// <summary>
	/// Ordinals index sCakeNameList, so None maps to the empty string at index 0 and CakeRoll to
	/// index 4. Adding or reordering members means the static constructor's list must change to
	/// match.
	/// </summary>
	public enum CakeType
	{
		None,
		CreamCake,
		Macaron,
		DollCake,
		CakeRoll,
		CupCake,
		Tart
	};
	
	/// <summary>
	/// Created in InitDeco and holds one particle system per candle decoration until DoEat stops
	/// them and clears it. DoEat and CheckHaveCandle expect it to exist, so InitDeco must have run
	/// first.
	/// </summary>
	private List<ParticleSystem> mCandleParticleList;
	/// <summary>
	/// Filled once by the static constructor, in CakeType order.
	/// </summary>
	public static List<string> sCakeNameList;
	
	/// <summary>
	/// Made on the first Eat call and reused afterwards; subclasses position and play it.
	/// </summary>
	protected ParticleSystem mEatParticle;
	
	
	#region Static function
	
	// Get color of cream
	public static List<Color32> GetCakeColorByFlourColorNo(int flourColorNo)
	{
		// Returns four colors for flour color numbers 1 to 8, and an empty list for any other
		// number, so callers should check Count before indexing.
		List<Color32> creamColorList = new List<Color32>(4);
		
		switch(flourColorNo)
		{
			case 1:
				creamColorList.Add(new Color32(255, 220, 57, 255));
				creamColorList.Add(new Color32(255, 239, 86, 255));
				creamColorList.Add(new Color32(255, 232, 76, 255));
				creamColorList.Add(new Color32(240, 192, 38, 255));
				break;
			case 2:
				creamColorList.Add(new Color32(95, 45, 28, 255));
				creamColorList.Add(new Color32(110, 52, 32, 255));
				creamColorList.Add(new Color32(103, 48, 30, 255));
				creamColorList.Add(new Color32(81, 32, 22, 255));
				break;
			case 3:
				creamColorList.Add(new Color32(253, 208, 120, 255));
				creamColorList.Add( new Color32(252, 229, 160, 255));
				creamColorList.Add(new Color32(254, 218, 136, 255));
				creamColorList.Add(new Color32(244, 174, 98, 255));
				break;
			case 4:
				creamColorList.Add(new Color32(135, 199, 62, 255));
				creamColorList.Add(new Color32(171, 213, 79, 255));
				creamColorList.Add(new Color32(152, 206, 74, 255));
				creamColorList.Add(new Color32(100, 180, 69, 255));
				break;
			case 5:
				creamColorList.Add(new Color32(241, 118, 36, 255));
				creamColorList.Add(new Color32(251, 135, 40, 255));
				creamColorList.Add(new Color32(248, 121, 39, 255));
				creamColorList.Add(new Color32(225, 100, 46, 255));
				break;
			case 6:
				creamColorList.Add(new Color32(246, 96, 113, 255));
				creamColorList.Add(new Color32(248, 121, 125, 255));
				creamColorList.Add(new Color32(245, 109, 121, 255));
				creamColorList.Add(new Color32(232, 77, 109, 255));
				break;
			case 7:
				creamColorList.Add(new Color32(227, 54, 67, 255));
				creamColorList.Add(new Color32(238, 77, 86, 255));
				creamColorList.Add(new Color32(233, 67, 76, 255));
				creamColorList.Add(new Color32(195, 29, 65, 255));
				break;
			case 8:
				creamColorList.Add(new Color32(139, 87, 203, 255));
				creamColorList.Add(new Color32(158, 102, 210, 255));
				creamColorList.Add(new Color32(149, 95, 211, 255));
				creamColorList.Add(new Color32(116, 70, 187, 255));
				break;
		}
		
		return creamColorList;
	}
	
	// Get paste color by flour ColorNo
	public static List<Color32> GetPasteColor(int flourColorNo)
	{
		// Gives two colors for each flour color number from 1 to 8; any other number gives an
		// empty list.
		List<Color32> jamColor = new List<Color32>(4);
		
		switch(flourColorNo)
		{
			case 1:
				jamColor.Add(new Color32(255, 236, 121, 255));
				jamColor.Add(new Color32(255, 221, 89, 255));
				break;
			case 2:
				jamColor.Add(new Color32(108, 52, 36, 255));
				jamColor.Add(new Color32(87, 38, 28, 255));
				break;
			case 3:
				jamColor.Add(new Color32(255, 251, 227, 255));
				jamColor.Add(new Color32(252, 239, 191, 255));
				break;
			case 4:
				jamColor.Add(new Color32(150, 220, 76, 255));
				jamColor.Add(new Color32(125, 206, 56, 255));
				break;
			case 5:
				jamColor.Add(new Color32(255, 178, 73, 255));
				jamColor.Add(new Color32(255, 155, 48, 255));
				break;
			case 6:
				jamColor.Add(new Color32(255, 162, 153, 255));
				jamColor.Add(new Color32(255, 140, 136, 255));
				break;
			case 7:
				jamColor.Add(new Color32(251, 94, 103, 255));
				jamColor.Add(new Color32(247, 74, 89, 255));
				break;
			case 8:
				jamColor.Add(new Color32(207, 144, 242, 255));
				jamColor.Add(new Color32(186, 128, 236, 255));
				break;
		}
		
		return jamColor;
	}
	
	// Get jam color by flour ColorNo
	public static List<Color32> GetJamColor(int flourColorNo)
	{
		// Uses the same numbering as the cream palette, with four jam colors per entry; numbers
		// outside 1 to 8 give an empty list.
		List<Color32> jamColor = new List<Color32>(4);
		
		switch(flourColorNo)
		{
			case 1:
				jamColor.Add(new Color32(253, 57, 84, 255));
				jamColor.Add(new Color32(228, 34, 91, 255));
				jamColor.Add(new Color32(207, 20, 97, 255));
				jamColor.Add(new Color32(254, 87, 110, 255));
				break;
			case 2:
				jamColor.Add(new Color32(253, 163, 57, 255));
				jamColor.Add(new Color32(234, 119, 52, 255));
				jamColor.Add(new Color32(229, 94, 48, 255));
				jamColor.Add(new Color32(254, 183, 85, 255));
				break;
			case 3:
				jamColor.Add(new Color32(71, 199, 41, 255));
				jamColor.Add(new Color32(48, 167, 91, 255));
				jamColor.Add(new Color32(29, 154, 104, 255));
				jamColor.Add(new Color32(88, 216, 57, 255));
				break;
			case 4:
				jamColor.Add(new Color32(254, 239, 62, 255));
				jamColor.Add(new Color32(247, 210, 26, 255));
				jamColor.Add(new Color32(246, 178, 16, 255));
				jamColor.Add(new Color32(255, 245, 134, 255));
				break;
			case 5:
				jamColor.Add(new Color32(255, 247, 153, 255));
				jamColor.Add(new Color32(254, 228, 121, 255));
				jamColor.Add(new Color32(254, 212, 95, 255));
				jamColor.Add(new Color32(255, 252, 214, 255));
				break;
			case 6:
				jamColor.Add(new Color32(255, 162, 182, 255));
				jamColor.Add(new Color32(252, 134, 185, 255));
				jamColor.Add(new Color32(253, 119, 187, 255));
				jamColor.Add(new Color32(255, 188, 199, 255));
				break;
			case 7:
				jamColor.Add(new Color32(196, 255, 67, 255));
				jamColor.Add(new Color32(148, 228, 66, 255));
				jamColor.Add(new Color32(110, 214, 75, 255));
				jamColor.Add(new Color32(226, 255, 119, 255));
				break;
			case 8:
				jamColor.Add(new Color32(143, 110, 228, 255));
				jamColor.Add(new Color32(124, 90, 219, 255));
				jamColor.Add(new Color32(108, 76, 205, 255));
				jamColor.Add(new Color32(171, 137, 244, 255));
				break;
		}
			
		return jamColor;
	}
	
	/// <summary>
	/// Layer 2 is scaled to 0.77 and layer 3 to 0.57 of layer 1. Any other number, including 0 or
	/// negatives, gives 1.0.
	/// </summary>
	public static float GetCakeLayerScaleRatio(int cakeLayerNo)
	{
		if(cakeLayerNo == 1) return 1.0f;
		else if(cakeLayerNo == 2) return 0.77f;
		else if(cakeLayerNo == 3) return 0.57f;
		
		return 1.0f;
	}
	
	// P906 Cream
	public static Texture2D GetP906CreamTextureFile(int creamLayerNo)
	{
		// The texture name is the prefix plus the layer number, so layer 2 reads p906CakeCream2. A
		// null from CandyUtils is replaced by the none texture from Resources.
		Texture2D savedTexture = CandyUtils.GetTextureFrom("p906CakeCream" + creamLayerNo);
		if(savedTexture == null)
		{
			savedTexture = Resources.Load("UI/Base/Texture/none") as Texture2D;
		}
		
		return savedTexture;
	}
	public static string GetP906CreamTextureFilePath(int creamLayerNo)
	{
		// Builds a .png path under persistentDataPath from the same p906CakeCream-plus-layer name
		// that the getter and saver pass to CandyUtils.
		return Application.persistentDataPath + "/p906CakeCream" + creamLayerNo + ".png";
	}	
	public static void SaveP906CreamTexture(ref Texture2D saveTexture, int creamLayerNo)
	{
		// Uses the same name as the getter, so a texture saved for layer n is the one
		// GetP906CreamTextureFile(n) asks for.
		CandyUtils.SaveTextureToPersistent(ref saveTexture, "p906CakeCream" + creamLayerNo);
	}
	// P917 Cream
	public static Texture2D GetP917CreamTextureFile(int creamLayerNo)
	{
		// Same lookup and none-texture fallback as the P906 getter, under the p917CakeCream
		// prefix.
		Texture2D savedTexture = CandyUtils.GetTextureFrom("p917CakeCream" + creamLayerNo);
		if(savedTexture == null)
		{
			savedTexture = Resources.Load("UI/Base/Texture/none") as Texture2D;
		}
		
		return savedTexture;
	}
	public static string GetP917CreamTextureFilePath(int creamLayerNo)
	{
		return Application.persistentDataPath + "/p917CakeCream" + creamLayerNo + ".png";
	}	
	public static void SaveP917CreamTexture(ref Texture2D saveTexture, int creamLayerNo)
	{
		CandyUtils.SaveTextureToPersistent(ref saveTexture, "p917CakeCream" + creamLayerNo);
	}
	
	
	// Convert number 1 to "A"
	public static string ConvertNoToLetter(int no)
	{
		// Maps 1 to 8 onto A to H, the same 1 to 8 range the palette methods accept; anything else
		// returns an empty string.
		switch (no)
		{
			case 1:
				return "A";
			case 2:
				return "B";
			case 3:
				return "C";
			case 4:
				return "D";
			case 5:
				return "E";
			case 6:
				return "F";
			case 7:
				return "G";
			case 8:
				return "H";
			default:
				return string.Empty;
		}
	}
	#endregion //Static function
	
	
	#region main function
	// Use this for initialization
	protected virtual void Awake()
	{		
		// The order matters: the cake body is built first, then powder and decoration sprites are
		// added from the saved mini-game info. InitDeco also creates mCandleParticleList, which
		// DoEat uses later.
		InitCake();
		InitPowder();
		InitDeco();
	}
	
    /// <summary>
    /// Empty hook; subclasses set up their cake sprites here.
    /// </summary>
    protected virtual void InitCake()
    {
    }
	
	// Create powder images
	protected virtual void InitPowder()
	{
		// load all info and resource
		List<GameManager.PowderInfo> allList = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p908_powderInfoList;
		// Each stored PowderInfo becomes a sprite under the PowderLayer child. Its stored depth,
		// local position, scale and rotation are restored.
		GameObject powderLayerGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "PowderLayer");
		UIAtlas rs = Resources.Load("UI/Game/CakegameStep/P908_Powder/P908_Powder") as UIAtlas;
		
		foreach (GameManager.PowderInfo powderInfo in allList)
		{
			UISprite sprite = WJNGUITools.AddSprite(powderLayerGo, rs, powderInfo.spriteName, powderInfo.depth);
			sprite.transform.localPosition = powderInfo.localPosition;
			sprite.transform.localScale = powderInfo.localScale;
			sprite.transform.localRotation = powderInfo.localRotation;
		}
	}
	
	// Create decoration images
	protected virtual void InitDeco()
	{
		// Decoration names and transforms come from two parallel lists. Entry i of p909_decoNoList
		// is paired with entry i of p909_decoInfoList, so the info list must be at least as long.
		GameObject decoLayerGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "DecoLayer");
		GameManager.MiniGameInfo miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
		List<string> allList = miniGameInfo.p909_decoNoList;
		UIAtlas rs = Resources.Load("UI/Game/CakegameStep/P909_Deco/P909_Deco") as UIAtlas;
		
		// for tutorial deco candle particle system
		mCandleParticleList = new List<ParticleSystem>();
		
		for (int i=0; i<allList.Count; i++)
		{
			string spriteName = allList[i];
			GameManager.DecoTransInfo decoInfo = miniGameInfo.p909_decoInfoList[i];
			
			UISprite sprite = WJNGUITools.AddSprite(decoLayerGo, rs, spriteName, decoInfo.depth);
			sprite.transform.localPosition = decoInfo.localPosition;
			sprite.transform.localRotation = decoInfo.localRotation;
			sprite.transform.localScale = decoInfo.localScale;
			
			// for tutorial deco candle particle system
			if (spriteName.Contains("Candle"))
			{
				// Any decoration whose sprite name contains Candle gets a Fire particle child,
				// placed at local (2, 80, 0) on the sprite.
				GameObject candleParticleGo = WJUtils.InstantiatePrefab("Particles/Fire", sprite.gameObject);
				CandyUtils.ResetTransform(candleParticleGo.gameObject);
				candleParticleGo.transform.localPosition = new Vector3(2.0f, 80.0f, 0.0f);
				
				// Dividing by the UI root's x scale cancels that scale for the particle; for
				// example, a root scale of 0.0025 gives a local scale of 400. The child particle
				// gets the same scale.
				Vector3 pScale = Vector3.one / WJNGUITools.GetActiveUIRoot().transform.localScale.x;
				candleParticleGo.transform.localScale = pScale;
				
				// The prefab root's ParticleSystem is the one DoEat later stops.
				mCandleParticleList.Add(candleParticleGo.GetComponent<ParticleSystem>());
				
				ParticleSystem pSystem = candleParticleGo.GetComponentInChildren<ParticleSystem>();
				pSystem.transform.localScale = pScale;
			}
		}
	}
	
	// Return all powder sprites which can apply powder on (used for touch detection)
	public virtual List<UISprite> GetCanPowderSprite()
	{
		// Collects the UISprite from every transform returned for the name cake1. A matching
		// transform without a UISprite adds a null entry.
		List<Transform> trList = HfUtils.GetChildrenByNameRecursion(transform, "cake1");
		List<UISprite> spriteList = new List<UISprite>();
		
		foreach (Transform tr in trList)
		{
			spriteList.Add(tr.GetComponent<UISprite>());
		}
		
		return spriteList;
	}
	
	// Return all powder colliders which can apply powder on
	public virtual List<Collider2D> GetCanPowderCollider()
	{
		// The base implementation returns null, so callers must handle null unless a subclass
		// overrides it.
		return null;
	}
	
	// Return all deco sprites which can apply deco on (used for touch detection)
	public virtual List<UISprite> GetCanDecoSprite()
	{
		return null;
	}
	
	// Return all decorate colliders which can apply decoration on
	public virtual List<Collider2D> GetCanDecoCollider()
	{
		// CakeRoll overrides this with the colliders on its DecoLayer.
		return null;
	}
	
	public virtual GameObject GetDecoLayerGO()
	{
		// GameObject.Find searches the whole scene for an active object with this name, so it may
		// return a DecoLayer outside this cake when several exist.
		return GameObject.Find("DecoLayer");
	}
	
    public string GetCakeName()
    {
		// Uses the subclass's CakeType; the base CakeType.None yields an empty string.
		return GetCakeName(GetCakeType());
    }
	
	public static string GetCakeName(CakeType cakeType)
	{
		// Indexes by enum ordinal, so CakeType.Tart (6) returns Tart.
		return sCakeNameList[(int)cakeType];	
	}
	
	public virtual CakeType GetCakeType()
	{
		return CakeType.None;
	}
	
	// My Recipe
	public int GetEmptyMyRecipeSlot()
	{
		// Slots are numbered 1 to 5, and the key MyRecipe_ plus cake name plus slot holds 1 when a
		// slot is used. Returns the first slot whose key is 0 or missing: a CupCake with slots 1
		// and 2 used returns 3. Returns -1 when all five slots are used.
		const int emptyResult = -1;
		
		int maxSlotCount = 5;
		
		string cakeName = GetCakeName();        
		for (int i = 1; i <= maxSlotCount; i++)
		{
			int isExist = PlayerPrefs.GetInt("MyRecipe_" + cakeName + i, 0);
			if (isExist == 0)
			{
				return i;
			}
		}
		
		return emptyResult;
	}
    
    
    // Return next slot in delete slot
    public int GetNextRecipeSlotDeleteNo()
    {
    	// Rotates through slots 1 to 5 as a ring. It returns the stored slot (1 when none is
    	// stored) and saves the next one, so a stored 5 returns 5 and saves 1. Each call advances
    	// the stored value, so calling it twice skips a slot.
    	int maxSlotCount = 5;
    	
    	string cakeName = GetCakeName();
    	
    	int deleteSlot = PlayerPrefs.GetInt(cakeName + "DeleteKey", 1);
    	
    	int newSlot = deleteSlot + 1;
    	if(newSlot > maxSlotCount)
    		newSlot = 1;
    		
		PlayerPrefs.SetInt(cakeName + "DeleteKey", newSlot);
		
		return deleteSlot;
    }
    
	// Save to my recipe
	public void SaveToMyRecipe(int slotNo)
	{
		// Save
		PlayerPrefs.SetInt("MyRecipe_" + GetCakeName() + slotNo, 1);
		
		// Records this cake name plus slot as the last new unlock, then appends the same text to
		// MyRecipe_NewUnlock; Tart slot 2 appends Tart2.
		PlayerPrefs.SetString("LastUnlockNewMyRecipe", GetCakeName() + slotNo);
		
		// For text new unlock
		string myRecipeNewUnlock = PlayerPrefs.GetString("MyRecipe_NewUnlock", string.Empty);
		// Entries are joined without separators, and later lookups match by substring.
		myRecipeNewUnlock = myRecipeNewUnlock + GetCakeName() + slotNo;	
		PlayerPrefs.SetString("MyRecipe_NewUnlock", myRecipeNewUnlock);
	}
	
	// Delete my recipe
	public static void DeleteMyRecipe(string cakeName, int slotNo)
	{
		// Clears the used flag, then removes every occurrence of cake name plus slot from the
		// new-unlock string with Replace.
		PlayerPrefs.SetInt("MyRecipe_" + cakeName + slotNo, 0);
		PlayerPrefs.SetInt("MyRecipe_NewUnlock" + cakeName + slotNo, 0);
		
		string myRecipeNewUnlock = PlayerPrefs.GetString("MyRecipe_NewUnlock", string.Empty);
		myRecipeNewUnlock = myRecipeNewUnlock.Replace(cakeName + slotNo, string.Empty);
		PlayerPrefs.SetString("MyRecipe_NewUnlock", myRecipeNewUnlock);
	}
	
	// Check have any my recipe
	public static bool HaveMyRecipe(string cakeName, int slotNo)
	{
		// Only a stored 1 counts; 0, a missing key or any other value returns false.
		int isExist = PlayerPrefs.GetInt("MyRecipe_" + cakeName + slotNo, 0);
		if (isExist == 1)
		{
			return true;
		}
		
		return false;
	}
	
	// Have any new unlock my recipe?
	public static bool HaveNewUnlockMyRecipe()
	{
		// True whenever the joined string is non-empty, whichever cake it names.
		if (PlayerPrefs.GetString("MyRecipe_NewUnlock", string.Empty) != string.Empty)
		{
			return true;
		}
		
		return false;
	}

	// Have this cakeName new unlock?
	public static bool IsNewUnlockMyRecipeByCakeName(string cakeName)
	{
		// Substring match on the cake name, so any slot of that cake counts.
		if(PlayerPrefs.GetString("MyRecipe_NewUnlock", string.Empty).Contains(cakeName))
		{
			return true;
		}
		
		return false;
	}
	
	// Check this recipe new unlock?
	public static bool IsNewUnlockMyRecipe(string cakeName, int slotNo)
	{
		// Looks for the cake name followed by the slot number, for example CupCake3.
		return PlayerPrefs.GetString("MyRecipe_NewUnlock", string.Empty).Contains(cakeName + slotNo);
	}
	
	// Default Recipe
	public static bool IsUnlockDefaultRecipe(string cakeName, int slotNo)
	{
		// Default recipes use their own key, DefaultRecipe_Unlock plus cake name plus slot, and
		// only a stored 1 counts.
		int isUnlock = PlayerPrefs.GetInt("DefaultRecipe_Unlock" + cakeName + slotNo, 0);
		
		if(isUnlock == 1)
			return true;
		
		return false;
	}
	
	public static void UnlockDefaultRecipe(string cakeName, int slotNo)
	{
		// Marks the slot unlocked and stores the lowercased name plus slot as the last unlock, for
		// example tart2. DefaultRecipe_NewUnlock is then set to just this name plus slot,
		// replacing any earlier value, so only the latest default unlock is marked new.
		PlayerPrefs.SetInt("DefaultRecipe_Unlock" + cakeName + slotNo, 1);
		
		PlayerPrefs.SetString("LastUnlockRecipe", cakeName.ToLower() + slotNo);
		
		string defaultRecipeNewUnlock = PlayerPrefs.GetString("DefaultRecipe_NewUnlock", string.Empty);
		defaultRecipeNewUnlock = cakeName + slotNo;	
		PlayerPrefs.SetString("DefaultRecipe_NewUnlock", defaultRecipeNewUnlock);
		
		// Umeng count unlocked recipe
		WJUtils.UmengEvent("recipeunlock", new string[]{cakeName.ToLower() + slotNo});
	}
	
	// Have any new unlock default recipe?
	public static bool HaveNewUnlockDefaultRecipe()
	{
		// A non-empty string means some default recipe is marked new.
		if (PlayerPrefs.GetString("DefaultRecipe_NewUnlock", string.Empty) != string.Empty)
		{
			return true;
		}
		
		return false;
	}
	
	// Have this cakeName new unlock?
	public static bool IsNewUnlockDefaultRecipeByCakeName(string cakeName)
	{
		if(PlayerPrefs.GetString("DefaultRecipe_NewUnlock", string.Empty).Contains(cakeName))
		{
			return true;
		}
		
		return false;
	}
	
	// Check this recipe new unlock?
	public static bool IsNewUnlockDefaultRecipe(string cakeName, int slotNo)
	{
		return PlayerPrefs.GetString("DefaultRecipe_NewUnlock", string.Empty).Contains(cakeName + slotNo);
	}
	
	// Set all recipes old
	public static void SetAllRecipeOld()
	{
		// Clears both new-unlock strings, so every recipe reads as not new; the used and unlock
		// flags stay as they are.
		PlayerPrefs.SetString("DefaultRecipe_NewUnlock", string.Empty);
		PlayerPrefs.SetString("MyRecipe_NewUnlock", string.Empty);
	}
	
	public static void SetMyRecipeOld(string cakeName, int slotNo)
	{
		string myRecipeNewUnlock = PlayerPrefs.GetString("MyRecipe_NewUnlock", string.Empty);
		// Removes every occurrence of cake name plus slot and leaves the other entries in the
		// joined string.
		myRecipeNewUnlock = myRecipeNewUnlock.Replace(cakeName + slotNo, string.Empty);
		PlayerPrefs.SetString("MyRecipe_NewUnlock", myRecipeNewUnlock);
	}
	
	public static void SetDefaultRecipeOld(string cakeName, int slotNo)
	{
		string defaultRecipeNewUnlock = PlayerPrefs.GetString("DefaultRecipe_NewUnlock", string.Empty);
		defaultRecipeNewUnlock = defaultRecipeNewUnlock.Replace(cakeName + slotNo, string.Empty);
		PlayerPrefs.SetString("DefaultRecipe_NewUnlock", defaultRecipeNewUnlock);
	}
	
	public static string GetLastUnlockRecipe()
	{
		// Returns the lowercased name plus slot written by UnlockDefaultRecipe, or an empty string
		// when the key is missing.
		return PlayerPrefs.GetString("LastUnlockRecipe", string.Empty);
	}
		
	protected virtual void Eat()
	{
		// The eat particle is created once per cake from Particles/P911_eat plus the flour color
		// number, so color 3 loads P911_eat3. It is stopped at once and only plays when a subclass
		// calls Play.
		if(!mEatParticle)
		{
			mEatParticle = Common.InstantiateDump("Particles/P911_eat" + Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p901_colorFlourNo, this.gameObject, true).GetComponent<ParticleSystem>();
			mEatParticle.GetComponent<Renderer>().sortingOrder = 231;
			mEatParticle.Stop();
		}
	}
	
	// Cake Common Functional
	public bool DoEat()
	{
		// On a cake with candles, the first call only puts them out: the particles stop, the list
		// empties and false is returned without eating. Later calls eat until IsFinishEating is
		// true and return true only when Eat ran.
		if(mCandleParticleList.Count > 0)
		{
			// Stop particles
			foreach(ParticleSystem candleParticle in mCandleParticleList)
			{
				candleParticle.Stop();
			}
			mCandleParticleList.Clear();
			
			// Consume this time
			return false;
		}
		
		if(!IsFinishEating())
		{
			Eat();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The base never reports finished, so a subclass that does not override this lets DoEat keep
	/// eating.
	/// </summary>
	public virtual bool IsFinishEating()
	{
		return false;
	}	
	
	public bool CheckHaveCandle()
	{
		// True until DoEat has stopped the candles, because DoEat empties the list.
		if(mCandleParticleList.Count > 0)
			return true;
		
		return false;
	}
	
	#endregion
	
	public static GameObject LoadCake(PageNumber currentModuleNumber, GameObject parent)
	{
		GameManager.MiniGameInfo miniGameInfo = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo();
		PageNumber gameNumber = miniGameInfo.gameNumber;
		
		GameObject cakeGo = null;
		
		string gameFolder = string.Empty;
		// Page P911 loads the Eating prefab variant; every other page loads Final.
		if(currentModuleNumber == PageNumber.P911)
		{
			gameFolder = "Eating";	
		}
		else
		{
			gameFolder = "Final";
		}
		
		// The game number picks the cake folder, and doll cake and tart add the first chosen shape
		// number. For example, P006 with shape 2 outside P911 loads
		// UI/Game/Cake/Tart/Prefabs/Final_Tart2.
		switch(gameNumber)
		{
			case PageNumber.P001:
				cakeGo = WJUtils.InstantiatePrefab(string.Format("UI/Game/Cake/CreamCake/Prefabs/{0}_CreamCake", gameFolder), parent);				
			
				break;
			case PageNumber.P002:				
				cakeGo = WJUtils.InstantiatePrefab(string.Format("UI/Game/Cake/Macaron/Prefabs/{0}_Macaron", gameFolder), parent);				

				break;
			case PageNumber.P003:
				int dollCakeShape = Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0];
				cakeGo = WJUtils.InstantiatePrefab(string.Format("UI/Game/Cake/Dollcake/Prefabs/{0}_Dollcake{1}", gameFolder, dollCakeShape), parent);				
				
				break;
			case PageNumber.P004:				
				cakeGo = WJUtils.InstantiatePrefab(string.Format("UI/Game/Cake/CakeRoll/Prefabs/{0}_CakeRoll", gameFolder), parent);				
			
				break;
			case PageNumber.P005:				
				cakeGo = WJUtils.InstantiatePrefab(string.Format("UI/Game/Cake/CupCake/Prefabs/{0}_CupCake", gameFolder), parent);
				
				break;
			case PageNumber.P006:
				int tartShape =  Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p903_shapeNoList[0];
				cakeGo = WJUtils.InstantiatePrefab(string.Format("UI/Game/Cake/Tart/Prefabs/{0}_Tart{1}", gameFolder, tartShape), parent);
				
				break;
		}
		
		CandyUtils.ResetTransform(cakeGo);
		// Outside P911 the cake is moved to the cake layer; only the root object's layer changes.
		if(currentModuleNumber != PageNumber.P911)
		{
			cakeGo.layer = LayerMask.NameToLayer("cake");
		}
		
		return cakeGo;
	}
	
	static CakeBase()
	{
		// The order must follow CakeType so GetCakeName can index by ordinal; index 0 is empty for
		// None.
		List<string> cakeNameList = new List<string>();
		cakeNameList.Add(string.Empty);
		cakeNameList.Add("CreamCake");
		cakeNameList.Add("Macaron");
		cakeNameList.Add("DollCake");
		cakeNameList.Add("CakeRoll");
		cakeNameList.Add("CupCake");
		cakeNameList.Add("Tart");
		
		sCakeNameList = cakeNameList;
	}
}
