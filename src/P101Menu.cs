/*
 * A popup menu for picking one of six mini-games for the NPC whose info GameManager holds as
 * current. ShowDialog creates the prefab under the screen-center node and shows it. SuperAwake
 * wires button1 to button6, highlights the button for the current page, and locks buttons whose
 * purchase is missing. MenuClick turns the clicked button into a page number, copies the NPC's
 * name and birthday flag into that mini-game's info, and loads the module scene. The out button
 * also sends currentNpc away.
 */
using UnityEngine;

public class P101Menu : PopupBoxBase
{
	/// <summary>
	/// The caller assigns this after ShowDialog returns. It stays null if the menu is opened
	/// without one, which OnOutClick checks for.
	/// </summary>
	public P101Npc currentNpc = null;

	//---------------------------------------------------------------------
	//顯示層
	//---------------------------------------------------------------------
	public static P101Menu ShowDialog()
	{
		GameObject UI_Prefab = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/MenuLayer", GameObject.Find("UI Root/Screen_Center"), true);
		P101Menu menu = UI_Prefab.GetComponent<P101Menu>();
		menu.Show();
		Common.PlaySoundEffect("P101:sfx_03");
		return menu;
	}

	//---------------------------------------------------------------------

	protected override void SuperAwake()
	{
		base.SuperAwake();

		GameObject buttonGo;

		GameManager.ModelInfo currentInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
		// The page number cast to int picks the flashing button. For example, a page value of 4
		// lights only button4's P101_menuflash.
		int index = (int)currentInfo.pageNumber;

		for (int i = 1; i <= 6; i++)
		{
			buttonGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "button" + i);
			buttonGo.AddComponent< NGUIEventDelegate >().OnSingleClick += MenuClick;

			GameObject flashGo = WJUtils.FindGameObjectByName(buttonGo, "P101_menuflash");

			if (i == index)
			{
				flashGo.SetActive(true);
			}
			else
			{
				flashGo.SetActive(false);
			}

			GameObject lockGo = WJUtils.FindGameObjectByName(buttonGo, "lock");
			// Locks are only ever switched on here. Lock objects on other buttons, or on purchased
			// items, keep the active state the prefab gives them.
			if (i == 3 && !Common.IsDollCakePurchased())
			{
				lockGo.SetActive(true);
			}
			else if (i == 5 && !Common.IsCupCakePurchased()) 
			{
				lockGo.SetActive(true);
			}
			else if (i == 6 && !Common.IsTartPurchased())
			{
				lockGo.SetActive(true);
			}
		}


		GameObject closeGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "close");
		closeGo.AddComponent< NGUIEventDelegate >().OnSingleClick += OnCloseClick;

		GameObject outGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "out");
		outGo.AddComponent< NGUIEventDelegate >().OnSingleClick += OnOutClick;

		buttonGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "button" + index);
	}

	protected override void SuperStart()
	{
		base.SuperStart();

	}

	private void OnOutClick(NGUIEventDelegate sender)
	{
		// Without an NPC, this button behaves the same as close.
		if (currentNpc != null)
		{
			currentNpc.Leave();

		}
		gameObject.GetComponent<Animator>().Play("MenuLayer_Out");

		Common.PlaySoundEffect("Common:01");
		Common.PlaySoundEffect("Common:02");
		Hide(null, true);
	}


	private void OnCloseClick(NGUIEventDelegate sender)
	{
		gameObject.GetComponent<Animator>().Play("MenuLayer_Out");
		Common.PlaySoundEffect("Common:01");
		Common.PlaySoundEffect("Common:02");
		Hide(null, true);
	}

	private void MenuClick(NGUIEventDelegate sender)
	{

		if (WJUtils.CanClick("menu", 1f))
		{
			// Only the last character of the sender's name is parsed. So button5 gives 5, which is
			// cast straight to PageNumber. A name ending in a non-digit makes int.Parse throw.
			int value = int.Parse(sender.name.Substring(sender.name.Length - 1));

			PageNumber pageNumber = (PageNumber)value;

			// The page is set before the two copies below, which write into whatever
			// GetCurrentMiniGameInfo returns once it is set.
			Singleton<GameManager>.Instance.SetMiniGameNumber(pageNumber);
			
			Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().npcName = Singleton<GameManager>.Instance.mCurrentModelInfo.modelName;
			Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().isBirthDay = Singleton<GameManager>.Instance.mCurrentModelInfo.isBirthDay;

			PageNumber nextModule = Singleton<GameManager>.Instance.GetNextModule();
			PageNumber currentModule = Singleton<GameManager>.Instance.GetCurrentModuleScene();
			string currentModuleScene = Singleton<GameManager>.Instance.GetSceneName(currentModule);

			Common.PlaySoundEffect("Common:01");

			// The scene to load comes from the current module scene, not from nextModule.
			LoadingScene.GotoScene(currentModuleScene, "P251_Loading", 1f);

		}

	}
}
