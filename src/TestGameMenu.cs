/*
 * Runs a debug popup menu. ShowDialog creates the prefab once under "UI Root/Screen_Center", and
 * SuperAwake fills its table with buttons. There is one button per entry of GameManager's
 * page-to-scene map, followed by fixed cheat buttons for hearts, level-up count, unlocking, time
 * scale, finishing the game and wiping saved data. Each map button stores its page number as user
 * data and is named after its scene. OnMenuClick reads both back to decide how to set up
 * GameManager before loading that scene. The menu closes through the Close button or Escape.
 */
using UnityEngine;

public class TestGameMenu : PopupBoxBase
{
    public static void ShowDialog()
    {
        // A child already named "testMenu" means the menu is open, so a second call does nothing.
        GameObject testMenu = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root/Screen_Center"), "testMenu");
        if (testMenu)
        {
            return;
        }

        GameObject testGameMenu = Common.InstantiateDump("UI/Base/Perfabs/TestMenuLayer", GameObject.Find("UI Root/Screen_Center"), true);
        // The name is what the guard above searches for on later calls.
        testGameMenu.name = "testMenu";

        testGameMenu.GetComponent<TestGameMenu>().Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();

        // The table is found by name anywhere under the popup; buttons are added to it and laid
        // out by Reposition below.
        UITable gameLayerTable = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Table").GetComponent<UITable>();

        foreach (var item in Singleton<GameManager>.Instance.mPageNumberSceneDic)
        {
            GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
            CandyUtils.ResetTransform(gameLayer);
            UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
            // The map value is a scene name; it becomes the label and the object's name, and
            // OnMenuClick later loads sender.name.
            name.text = item.Value;
            name.name = item.Value;

            UISprite BG = gameLayer.GetComponent<UISprite>();
            // Background depth 677 with label depth 678 keeps the text drawn over its button.
            BG.depth = 677;
            name.depth = 678;
            gameLayer.name = item.Value;

            // Stores the page key on the button so OnMenuClick can cast it back to PageNumber.
            DataManagerShortcuts.SaveUserData(gameLayer, "PageNum", item.Key);

            NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
            del.OnSingleClick += OnMenuClick;
        }

		// add heart
		{
			GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
			CandyUtils.ResetTransform(gameLayer);
			UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
			name.text = "Add Heart 10";
			name.name = "Add Heart 10";

			UISprite BG = gameLayer.GetComponent<UISprite>();
			BG.depth = 677;
			name.depth = 678;
			gameLayer.name = "Add Heart 10";

			NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
			del.OnSingleClick += (NGUIEventDelegate sender) => {
                // Reads the current count and writes it back with 10 added.
                Singleton<GameManager>.Instance.SetHeartNum(Singleton<GameManager>.Instance.GetHeartNum() + 10);
			};
		}

        // add level up num
        {
            GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
            CandyUtils.ResetTransform(gameLayer);
            UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
            name.text = "Add LevelUpNum 10";
            name.name = "Add LevelUpNum 10";

            UISprite BG = gameLayer.GetComponent<UISprite>();
            BG.depth = 677;
            name.depth = 678;
            gameLayer.name = "Add LevelUpNum 10";

            NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
            del.OnSingleClick += (NGUIEventDelegate sender) => {
                // Same pattern as the heart button, adding 10 to the level-up count.
                Singleton<GameManager>.Instance.SetLevelUpNum(Singleton<GameManager>.Instance.GetLevelUpNum() + 10);
            };
        }

        // add level up num
        {
            GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
            CandyUtils.ResetTransform(gameLayer);
            UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
            name.text = "Add LevelUpNum 1";
            name.name = "Add LevelUpNum 1";

            UISprite BG = gameLayer.GetComponent<UISprite>();
            BG.depth = 677;
            name.depth = 678;
            gameLayer.name = "Add LevelUpNum 1";

            NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
            del.OnSingleClick += (NGUIEventDelegate sender) => {
                Singleton<GameManager>.Instance.SetLevelUpNum(Singleton<GameManager>.Instance.GetLevelUpNum() + 1);
            };
        }

		{
			GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
			CandyUtils.ResetTransform(gameLayer);
			UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
			name.text = "Unlock All";
			name.name = "Unlock All";

			UISprite BG = gameLayer.GetComponent<UISprite>();
			BG.depth = 677;
			name.depth = 678;
			gameLayer.name = "Unlock All";

			NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
            del.OnSingleClick += (NGUIEventDelegate sender) => {
                // Marks the IAP id of the "GetAll" store entry as purchased.
                WJUtils.SetInAppPurchased(StoreTemplate.Tem("GetAll").IapId, true);
			};
		}

		{
			GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
			CandyUtils.ResetTransform(gameLayer);
			UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
			name.name = "Time Scale";

			UISprite BG = gameLayer.GetComponent<UISprite>();
			BG.depth = 677;
			name.depth = 678;
			gameLayer.name = "Time Scale";
			// The label shows the state at creation: only a scale of exactly 10 counts as fast,
			// and any other value offers "Fast".
			if (Time.timeScale == 10f)
			{
				name.text = "Time Scale Slow";
			}
			else
			{
				name.text = "Time Scale Fast";
			}

			NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
            del.OnSingleClick += (NGUIEventDelegate sender) => {
				// Toggles between 1 and 10; from any other scale the first click sets 10. The
				// closure keeps the label captured above.
				if (Time.timeScale == 10f)
				{
					Time.timeScale = 1f;
					name.text = "Time Scale Fast";
				}
				else
				{
					Time.timeScale = 10f;
					name.text = "Time Scale Slow";
				}
			};
		}

		{
			GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
			CandyUtils.ResetTransform(gameLayer);
			UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
			name.text = "Finsh Game";
			name.name = "Finsh Game";

			UISprite BG = gameLayer.GetComponent<UISprite>();
			BG.depth = 677;
			name.depth = 678;
			gameLayer.name = "Finsh Game";

			NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
            del.OnSingleClick += (NGUIEventDelegate sender) => {

                var modelInfo = Singleton<GameManager>.Instance.mCurrentModelInfo;
                // The model is marked finished only when one is current; the rest of the handler
                // runs either way.
                if (modelInfo != null)
                {
                    modelInfo.modelState = GameManager.ModelState.Finish;
                    Singleton<GameManager>.Instance.FinishGame();
                }

                // Sets the first-finish flag the first time only; later clicks leave it at 1.
                if (PlayerPrefs.GetInt("firstFinishGame", 0) == 0)
                {
                    PlayerPrefs.SetInt("firstFinishGame", 1);
                }

                    // Always goes to the scene for P101, whatever page is current.
                    LoadingScene.GotoScene(Singleton<GameManager>.Instance.GetSceneName(PageNumber.P101), "P251_Loading", 1f);
			};
		}

		{
			GameObject gameLayer = WJUtils.InstantiatePrefab("UI/Base/Perfabs/TestMenuSp", gameLayerTable.gameObject);
			CandyUtils.ResetTransform(gameLayer);
			UILabel name = WJUtils.FindGameObjectByName(gameLayer, "name").GetComponent<UILabel>();
			name.text = "Delete Settting";
			name.name = "Delete Settting";

			UISprite BG = gameLayer.GetComponent<UISprite>();
			BG.depth = 677;
			name.depth = 678;
			gameLayer.name = "Delete Settting";

			NGUIEventDelegate del = gameLayer.AddComponent<NGUIEventDelegate>();
			del.OnSingleClick += (NGUIEventDelegate sender) => {
                // Wipes every PlayerPrefs key and the whole persistentDataPath, which also removes
                // the asset bundle cache kept under it.
                PlayerPrefs.DeleteAll();
                if (System.IO.Directory.Exists(Application.persistentDataPath) == true)
				{
                    System.IO.Directory.Delete(Application.persistentDataPath, true);
				}
			};
		}

        // Run once after all buttons exist, so the table lays out the full list.
        gameLayerTable.Reposition();

        GameObject close = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "Close");
        NGUIEventDelegate closeDel = close.AddComponent<NGUIEventDelegate>();
        closeDel.OnSingleClick += OnCloseClick;
        
    }

    private void OnMenuClick(NGUIEventDelegate sender)
    {
		// Reads back the value stored under "PageNum" in SuperAwake.
		var pageGroup = (PageNumber)DataManagerShortcuts.GetUserData(sender.gameObject, "PageNum");

        // Depends on PageNumber order: every page at or below P006 is set up as a mini game.
        if (pageGroup <= PageNumber.P006)
        {
            Singleton<GameManager>.Instance.SetMiniGameNumber(pageGroup);
            // The int overload of Random.Range excludes its upper bound, so Candy itself is never
            // chosen.
            Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().npcName = (NpcBase.ModelName)UnityEngine.Random.Range((int)NpcBase.ModelName.Alien, (int)NpcBase.ModelName.Candy);
            // Random.Range(0, 2) gives 0 or 1, so about half of runs are birthdays.
            Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().isBirthDay = UnityEngine.Random.Range(0, 2) == 0 ? false : true;

            var tempPageNum = Singleton<GameManager>.Instance.GetNextModule();
            // The scene name comes from GetCurrentModuleScene, read after SetMiniGameNumber and
            // GetNextModule have run.
            var sceneName = Singleton<GameManager>.Instance.GetSceneName(Singleton<GameManager>.Instance.GetCurrentModuleScene());
            LoadingScene.GotoScene(sceneName, "P251_Loading", 1f);
        }
        else if(pageGroup == PageNumber.P103)
        {
            // P103 advances one day before loading the scene named on the button.
            Singleton<GameManager>.Instance.AddOneDay(true);
			LoadingScene.GotoScene(sender.name, "P251_Loading", 1f);
        }
		else
		{
			// Any other page loads test data, then its scene by button name.
			Singleton<GameManager>.Instance.SetTestData();
			LoadingScene.GotoScene(sender.name, "P251_Loading", 1f);
		}
    }

    private void OnCloseClick(NGUIEventDelegate sender)
    {
        gameObject.GetComponent<TestGameMenu>().Hide(null, true);
    }

    private void LateUpdate()
    {
        // Escape is ignored while a scene is loading, so the menu is not hidden mid-transition.
        if (Input.GetKeyUp(KeyCode.Escape) && LoadingScene.IsLoading == false)
        {
            gameObject.GetComponent<TestGameMenu>().Hide(null, true);
        }
    }
}
