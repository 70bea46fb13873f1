/*
 * Dresses the Candy character by mapping four outfit categories to lists of slot names and asking
 * changeScript to swap each slot's texture for a numbered file. Awake builds the category table.
 * ChangeCloth turns a category and a number into one file path per slot and saves the number in
 * PlayerPrefs. LoadCloth replays the saved numbers, so choices carry over between sessions.
 */
using System.Collections.Generic;
using UnityEngine;

public class CandyModel : NpcBase
{
	List<string> clothSlotName=
        new List<string>();

	List<string> batchSlotNameList;//批量更换查找 slot；
	List<Sprite> batchSpriteList;//批量更换 sprite
	List<string> headSlotName = new List<string> ();
	List<string> itemSlotName = new List<string> ();
	List<string> hatSlotName = new List<string> ();
	bool mIsBatch = false;
	public bool isLoadItem = true;//graduation control，is or  dispaly item
	/// <summary>
	/// Maps each category key ("cloth", "hat", "head", "item") to its slot list; the key also goes
	/// into the file name and the PlayerPrefs key.
	/// </summary>
	Dictionary<string, List<string>> m_typeDic = new Dictionary<string, List<string>>();

    protected override void Awake()
    {
        base.Awake();
        modelName = NpcBase.ModelName.Candy;
		// Placeholders are slot, category, two-digit number, then slot again: slot "army",
		// category "cloth" and number 3 give "clothes/army/cloth03_army".
		clothFileName = "clothes/{0}/{1}{2:00}_{3}";
        clothSlotName.Add("body01");
        clothSlotName.Add("army");
        clothSlotName.Add("armz");
        clothSlotName.Add("shoey");
        clothSlotName.Add("shoez");
        clothSlotName.Add("legy");
        clothSlotName.Add("legz");

		hatSlotName.Add("hat");

		headSlotName.Add("head");
		headSlotName.Add("head01");
		headSlotName.Add("head02");

		itemSlotName.Add("item01");
		itemSlotName.Add("item02");

		m_typeDic.Add("cloth",clothSlotName);
		m_typeDic.Add("hat",hatSlotName);
		m_typeDic.Add("head",headSlotName);
		m_typeDic.Add("item",itemSlotName);

		batchSlotNameList = new List<string>();
		batchSpriteList = new List<Sprite>();
    }


	public void BeginBatchChangeCloth()
	{
		mIsBatch = true;
		batchSlotNameList.Clear();
		batchSpriteList.Clear();
	}

	public void EndBatchChangeCloth()
	{
		mIsBatch = false;
		batchSlotNameList.Clear();
		batchSpriteList.Clear();
	}

	public void ChangeCloth(string type,int clothNo)
	{
		List<string> slotList;
		m_typeDic.TryGetValue(type, out slotList);

		List<string> fileNameList = new List<string>(); 
		foreach (var slot in slotList)
		{
			// Files are added in slotList order, so entry i of fileNameList names the texture for
			// slot i.
			string file = string.Format(clothFileName, slot,type, clothNo,slot);
			fileNameList.Add(file);
		}
		changeScript.ChangeTexture(slotList, fileNameList);
		// Stores the number under keys such as "candy_hatNo", which are the same keys LoadCloth
		// reads.
		PlayerPrefs.SetInt(string.Format("candy_{0}No", type), clothNo);
	}

	protected override void LoadCloth()
	{
		ChangeCloth ("cloth", PlayerPrefs.GetInt ("candy_clothNo", 1));//define default cloth no 1
		ChangeCloth ("hat", PlayerPrefs.GetInt ("candy_hatNo", 1));
		ChangeCloth ("head", PlayerPrefs.GetInt ("candy_headNo", 1));
		// When isLoadItem is false, the item slots are left as they are.
		if (isLoadItem) {
			ChangeCloth ("item", PlayerPrefs.GetInt ("candy_itemNo", 1));
		}
	}

    public void TestRandomChange()
    {
        // Random.Range with int arguments excludes the upper bound, so each category gets a number
        // from 1 to 8.
        ChangeCloth("cloth",Random.Range(1, 9));
        ChangeCloth("hat", Random.Range(1, 9));
        ChangeCloth("head", Random.Range(1, 9));
        ChangeCloth("item", Random.Range(1, 9));
    } 
}
