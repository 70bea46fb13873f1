/*
 * Dresses an NPC by swapping textures on a fixed set of Spine slots. ChangeCloth builds one
 * resource path per slot from a template and the outfit number, then hands both lists to
 * SpineChangeSlot. It also saves the outfit in PlayerPrefs under a per-model key. LoadCloth runs
 * from the base Start and restores that saved outfit, defaulting to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcModel : NpcBase
{
	List<string> allSlotName = new List<string>();

	protected override void Awake()
	{
		base.Awake();

		// The format arguments are the slot name as the folder, the outfit number padded to two
		// digits, and the slot name again. For example, slot hat with outfit 3 gives
		// clothes/hat/cloth03_hat.
		clothFileName = "clothes/{0}/cloth{1:00}_{2}";

		// This same list supplies the slot names and, in ChangeCloth, one path per name. The name
		// list and path list therefore line up index by index.
		allSlotName.Add("body01");
		allSlotName.Add("body02");
		allSlotName.Add("body03");
		allSlotName.Add("handy");
		allSlotName.Add("handz");
		allSlotName.Add("hat01");
		allSlotName.Add("arml");
		allSlotName.Add("armr");
		allSlotName.Add("bodyjq");
		allSlotName.Add("legl");
		allSlotName.Add("legr");
		allSlotName.Add("body");
		allSlotName.Add("hat");
		allSlotName.Add("shoel");
		allSlotName.Add("shoer");
		allSlotName.Add("bag");
		allSlotName.Add("glasses");
		allSlotName.Add("footy");
		allSlotName.Add("footz");
		allSlotName.Add("legy");
		allSlotName.Add("legz");
		allSlotName.Add("armys");
		allSlotName.Add("armyx");
		allSlotName.Add("armzs");
		allSlotName.Add("armzx");
		allSlotName.Add("hujian");
		allSlotName.Add("maozi");
		allSlotName.Add("pifeng");
		allSlotName.Add("jianl");
		allSlotName.Add("jianr");
		allSlotName.Add("body04");
		allSlotName.Add("toushi");
		allSlotName.Add("jiany");
		allSlotName.Add("jianz");
	}

	public void ChangeCloth(int clothNo)
	{
		List<string> allfileName = new List<string>();
		foreach (var slotName in allSlotName)
		{
			string fileName = string.Format(clothFileName, slotName, clothNo, slotName);
			allfileName.Add(fileName);
		}
		changeScript.ChangeTexture(allSlotName, allfileName);
	
		// The key is the model's lowercase name plus "_No", for example wolf_No. LoadCloth reads
		// this same key back.
		PlayerPrefs.SetInt(string.Format("{0}_No", GetModelNameStr()), clothNo);
	}

	protected override void LoadCloth()
	{		
		ChangeCloth(PlayerPrefs.GetInt(string.Format("{0}_No", GetModelNameStr()), 1));
	}

	public void TestRandomChange()
	{
		// Integer Random.Range excludes its upper bound, so this picks outfit 1, 2 or 3.
		ChangeCloth(Random.Range(1, 4));
	}

	public void WearSunGlass()
	{
		// Both head-covering slots are replaced before the glasses texture is applied.
		changeScript.ChangeTexture("maozi", "clothes/maozi/clothes000");
		changeScript.ChangeTexture("hat", "clothes/hat/clothes000");

		string fileName = "clothes/glass/glass01";
		changeScript.ChangeTexture("glass", fileName);
	}
}
