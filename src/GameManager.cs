/*
 * Central singleton that keeps the shop's calendar, the progress saved in PlayerPrefs, the seated
 * customers and the mini-game being played. Awake seeds first-run values, builds the tables that
 * map pages to scene names and each game to its ordered steps, fills placeholder mini-game data
 * and starts a new day. During play, SetMiniGameNumber copies a game's step list into a fresh
 * MiniGameInfo, GetNextModule pops steps from it, and GetCurrentModuleScene picks the scene that
 * hosts each step. CreateNewModel seats at most two customers, rotating through unlocked and
 * locked games and attaching a wish from GetWantDataByGameNumber. CheckIsGetWantData later
 * compares that wish with the choices recorded in MiniGameInfo, while FinishGame advances the time
 * of day and the dirty-seat state that CreateNewModel reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameManager: Singleton<GameManager> {

	/// <summary>
	/// Values 1 to 4 match the ints stored under the "Season" key; AddOneDay wraps from 4 back to
	/// 1, so the cast back to Season always lands on a member.
	/// </summary>
	public enum Season {
		Spring = 1,
		Summer = 2,
		Autumn = 3,
		Winter = 4
	}

	public enum Wheather {
		Rain = 0,
		NoRain = 1
	}

	/// <summary>
	/// FinishGame assigns Day, Night or Close from the count of cakes made; Evening is not assigned
	/// anywhere in this class.
	/// </summary>
	public enum DayTime {
		Day = 0,
		Evening = 1,
		Night = 2,
		Close = 3
	}

	public enum ModelState {
		New = 0,
		Sit = 1,
		Finish = 2,
		Out = 3
	}

	/// <summary>
	/// Rebuilt from scratch by each AddOneDay call. judgesName, judgesClothNo, matchGameNumber and
	/// wantData are filled only on match days and stay null otherwise.
	/// </summary>
	public class DayInfo {
		public Season	season;
		public int		day;
		public DayTime	dayTime;
		public Wheather	wheather;

		public bool	 isBounsDay;
		public bool	 isFirstInMain;
		public bool  isBirthDay;
		public bool  isMatchDay;
		public List<NpcBase.ModelName> judgesName;
		public List<int> judgesClothNo;
		public PageNumber matchGameNumber;
		public Dictionary<PageNumber,int> wantData;

		public int	 makeCakeCount;
		/// <summary>
		/// -1 means no seat is dirty; otherwise it holds seat 1 or 2. CreateNewModel skips that
		/// seat, and FinishGame clears it after two more finished games.
		/// </summary>
		public int   dirtySitNo;
		public int   dirtySitGameCount;
	}

	/// <summary>
	/// One seated customer, created by CreateNewModel and kept in mCurrentModelInfoList until
	/// RemoveModelByName drops it.
	/// </summary>
	public class ModelInfo {
		public NpcBase.ModelName modelName;
		public PageNumber 		 pageNumber;
		/// <summary>
		/// CreateNewModel overwrites this with 1 to 3, so 4 only remains on instances that were
		/// never seated, such as the empty one GetModelInfoByName returns.
		/// </summary>
		public int 				 modelCloth = 4;
		public int				 recipeNo;
		public int				 sitNo;
		public bool				 isBirthDay;
		public Dictionary<PageNumber,int> wantDataDic = new Dictionary<PageNumber, int>();

		public ModelState modelState;

		/// <summary>
		/// Two customers count as equal when they share a model name. This is an overload rather
		/// than an override, and the class does not implement IEquatable, so List lookups such as
		/// the Remove in RemoveModelByName still compare by reference.
		/// </summary>
		public bool Equals(ModelInfo other) {
			if (other == null)
				return false;
			if (this.modelName == other.modelName)
				return true;
			return false;
		}
	}

	/// <summary>
	/// Working data for the mini-game in progress. ResetGameInfo replaces the whole object, and
	/// each pNNN_ field holds the player's result from the step scene of that number.
	/// </summary>
	public class MiniGameInfo {
		public PageNumber							  gameNumber;
		/// <summary>
		/// Steps still to play, consumed from the front by GetNextModule.
		/// </summary>
		public List<PageNumber>				  leftModuleNumber;
		public PageNumber							  currentModuleNumber;
		public NpcBase.ModelName        npcName;
		public bool 						        isBirthDay;
		public bool							        isMatch;         // 是否在比赛
		/// <summary>
		/// Set to -1 by ResetGameInfo, meaning no cake is excluded.
		/// </summary>
		public int							        matchRemovedCakeNo; // 不能使用的蛋糕
		public int							        matchTime;

		public int									        p901_colorFlourNo;
		public List<int>							      p903_shapeNoList;
		public List<string>							    p903_spriteNameList;
		public List<string>							    p903_spriteUpNameList;
		public List<List<int>> 						  p906_creamInfo;

		public Dictionary<int, Vector3> 	  p907_cakeLocalPositionList;
		public Dictionary<int, Quaternion>  p907_cakeLocalRotationList;

		public List<PowderInfo>						  p908_powderInfoList;
		public List<string>							    p909_decoNoList;
		public List<DecoTransInfo>				  p909_decoInfoList;

		public List<int>							      p913_macaronCreamList;
		/// <summary>
		/// ResetGameInfo presets three zero slots so the slots can be assigned by index. Wish
		/// values start at 1, so an unfilled slot never matches in CheckIsGetWantData.
		/// </summary>
		public List<int>							      p914_macaronSugarList;

		public int									        p915_bodyNo;
		public int								        	p915_hairNo;
		public int									        p915_headDecoNo;
		public int									        p915_clothNo;
		public List<int>							      p917_creamInfo;

		public Texture									    p918_drawCreamTexture;
		public List<int> 							      p918_drawCreamNoList;

		public Texture									    p919_rollMeshTexture;
		public List<int>							      p919_fruitNoList;

		public List<int>							      p922_cupCakeCreamList;

		public int									        p925_jamNo;
	}

	public struct PowderInfo {
		public string spriteName;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;
		public int depth;
	}

	public class DecoTransInfo {
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;
		public int depth;
	}

	/// <summary>
	/// Null until AddOneDay runs in Awake; GetDayInfo and FinishGame rely on it being set.
	/// </summary>
	private DayInfo mCurrentDayInfo;
	private MiniGameInfo mCurrentMiniGameInfo;
	public ModelInfo mCurrentModelInfo;

	/// <summary>
	/// Marks the steps that run inside the game's own scene instead of loading a scene of their
	/// own. GetCurrentModuleScene reads it.
	/// </summary>
	private Dictionary<PageNumber, bool> mStepIsInMainDic;
	/// <summary>
	/// Game page to its ordered step list; SetMiniGameNumber copies entries from it and never edits
	/// them.
	/// </summary>
	private Dictionary<PageNumber, List<PageNumber>> mGameModuleInfo;
	public Dictionary<PageNumber, string> mPageNumberSceneDic;
	public List<ModelInfo> mCurrentModelInfoList;

	/// <summary>
	/// Both lists are built lazily by RefreshGameLockInfo. CreateNewModel takes the front entry and
	/// moves it to the back, so games come up in rotation.
	/// </summary>
	public List<PageNumber> mLockedGameList;
	public List<PageNumber> mUnlockGameList;

	/// <summary>
	/// Counts customers created this session; every third one may be offered a locked game.
	/// </summary>
	private int mGameTime;

	// ### Singleton
	protected GameManager () {}

	void Awake() {

		// The flag defaults to 1 when the key is absent, so this block runs only until the flag is
		// saved as 0. It unlocks the first floor, table and sign decorations and grants 8 hearts.
		if (PlayerPrefs.GetInt("isFirstInGameManager", 1) == 1) {
			P101DecoBoard.UnlockDeco ("floor", 1);
			P101DecoBoard.UnlockDeco ("table", 1);
			P101DecoBoard.UnlockDeco ("sign", 1);

			SetHeartNum (8);
			PlayerPrefs.SetInt ("isFirstInGameManager", 0);
		}

		#region Initialize

		// Only P908, P909 and P910 are true, so powder, decoration and the P910 step run in the
		// game's own scene. For example, P909 in game P001 resolves to the P001 scene.
		mStepIsInMainDic = new Dictionary<PageNumber, bool> () {
			{PageNumber.P901, false},
			{PageNumber.P902, false},
			{PageNumber.P903, false},
			{PageNumber.P904, false},
			{PageNumber.P905, false},
			{PageNumber.P906, false},
			{PageNumber.P907, false},
			{PageNumber.P908, true },
			{PageNumber.P909, true },
			{PageNumber.P910, true },
			{PageNumber.P911, false},
			{PageNumber.P912, false},
			{PageNumber.P913, false},
			{PageNumber.P914, false},
			{PageNumber.P915, false},
			{PageNumber.P916, false},
			{PageNumber.P917, false},
			{PageNumber.P918, false},
			{PageNumber.P919, false},
			{PageNumber.P920, false},
			{PageNumber.P921, false},
			{PageNumber.P922, false},
			{PageNumber.P923, false},
			{PageNumber.P924, false},
			{PageNumber.P925, false},
			{PageNumber.P926, false}
		};

		mGameModuleInfo = new Dictionary<PageNumber, List<PageNumber>> ();

		#endregion
		#region Scene Info

		// P910 has no scene of its own here. It is flagged as an in-game step, so
		// GetCurrentModuleScene resolves it to the game's page and never to P910.
		mPageNumberSceneDic = new Dictionary<PageNumber, string> () {
			{PageNumber.P001, "P001_Creamcake"},
			{PageNumber.P002, "P002_Macaron"},
			{PageNumber.P003, "P003_Dollcake"},
			{PageNumber.P004, "P004_Cakeroll"},
			{PageNumber.P005, "P005_Cupcake"},
			{PageNumber.P006, "P006_Tart"},

			{PageNumber.P008, "P008_ClearUp"},
			{PageNumber.P009, "P009_Poster"},
			{PageNumber.P010, "P010_Windows"},

			{PageNumber.P031, "P031_Custom"},

			{PageNumber.P101, "P101_Main"},
			{PageNumber.P102, "P102_Main_Recipe"},
			{PageNumber.P103, "P103_Main_Match1"},
			{PageNumber.P105, "P105_Main_Match2"},
			{PageNumber.P106, "P106_Main_Match3"},
			{PageNumber.P107, "P107_Main_Poster"},

			{PageNumber.P201, "P201_Home"},

			{PageNumber.P901, "P901_SeparateEgg"},
			{PageNumber.P902, "P902_StirDown"},
			{PageNumber.P903, "P903_SelecetMolds"},
			{PageNumber.P904, "P904_Pour"},
			{PageNumber.P905, "P905_Bake"},
			{PageNumber.P906, "P906_SpreadCake"},
			{PageNumber.P907, "P907_FoldCake"},
			{PageNumber.P908, "P908_Powder"},
			{PageNumber.P909, "P909_Deco"},
			{PageNumber.P911, "P911_Eating"},
			{PageNumber.P912, "P912_MacaronMolds"},
			{PageNumber.P913, "P913_MacaronCream"},
			{PageNumber.P914, "P914_MacaronSugar"},
			{PageNumber.P915, "P915_MakeDoll"},
			{PageNumber.P916, "P916_StirMaterial"},
			{PageNumber.P917, "P917_SpreadDollCake"},
			{PageNumber.P918, "P918_CreamDraw"},
			{PageNumber.P919, "P919_PowderFruit"},
			{PageNumber.P920, "P920_CutCake"},
			{PageNumber.P921, "P921_Inject"},
			{PageNumber.P922, "P922_AddCream"},
			{PageNumber.P923, "P923_RollingPin"},
			{PageNumber.P924, "P924_Suction"},
			{PageNumber.P925, "P925_Jam"},
			{PageNumber.P926, "P926_Forming"},
		};

		#endregion

		// 蛋糕・小游戏模块集合
		List<PageNumber> cakeList;   // 蛋糕流程
		List<PageNumber> macaronList;  // 马卡龙流程
		List<PageNumber> dollCakeList; // DollCake流程
		List<PageNumber> drawAndRollKeyList; // Draw&Roll
		List<PageNumber> cupCakeList; // CupCake流程
		List<PageNumber> tartList;     // Tart流程

		// Step order for game P001; the list is played from first to last.
		cakeList = new List<PageNumber>() {
			PageNumber.P901,
			PageNumber.P902,
			PageNumber.P903,
			PageNumber.P904,
			PageNumber.P905,
			PageNumber.P906,
			PageNumber.P907,
			PageNumber.P908,
			PageNumber.P909,
			PageNumber.P910,
			PageNumber.P911
		};
		mGameModuleInfo.Add (PageNumber.P001, cakeList);

		macaronList = new List<PageNumber> () {
			PageNumber.P901,
			PageNumber.P902,
			PageNumber.P912,
			PageNumber.P905,
			PageNumber.P913,
			PageNumber.P914,
			PageNumber.P909,
			PageNumber.P910,
			PageNumber.P911
		};
		mGameModuleInfo.Add (PageNumber.P002, macaronList);

		dollCakeList = new List<PageNumber> () {
			PageNumber.P915,
			PageNumber.P916,
			PageNumber.P903,
			PageNumber.P904,
			PageNumber.P905,
			PageNumber.P917,
			PageNumber.P908,
			PageNumber.P909,
			PageNumber.P910,
			PageNumber.P911
		};
		mGameModuleInfo.Add (PageNumber.P003, dollCakeList);


		drawAndRollKeyList = new List<PageNumber> () {
			PageNumber.P916,
			PageNumber.P918,
			PageNumber.P905,
			PageNumber.P919,
			PageNumber.P920,
			PageNumber.P909,
			PageNumber.P910,
			PageNumber.P911
		};
		mGameModuleInfo.Add (PageNumber.P004, drawAndRollKeyList);

		cupCakeList = new List<PageNumber> () {
			PageNumber.P916,
			PageNumber.P924,
			PageNumber.P903,
			PageNumber.P921,
			PageNumber.P905,
			PageNumber.P922,
			PageNumber.P908,
			PageNumber.P909,
			PageNumber.P910,
			PageNumber.P911
		};
		mGameModuleInfo.Add (PageNumber.P005, cupCakeList);

		tartList = new List<PageNumber> () {
			PageNumber.P916,
			PageNumber.P923,
			PageNumber.P903,
			PageNumber.P926,
			PageNumber.P905,
			PageNumber.P925,
			PageNumber.P908,
			PageNumber.P909,
			PageNumber.P910,
			PageNumber.P911
		};
		mGameModuleInfo.Add (PageNumber.P006, tartList);

		// This must follow the mGameModuleInfo setup, because it calls SetMiniGameNumber(P003),
		// which reads that table. It also ensures a MiniGameInfo exists before any scene asks for
		// one.
		SetTestData ();

		// The list must exist before AddOneDay, which clears it. Because AddOneDay runs here,
		// every start of the app advances the saved calendar by one day.
		mCurrentModelInfoList = new List<ModelInfo> ();
		AddOneDay ();

		mGameTime = 0;
	}
		
	#region Game Function

	public MiniGameInfo GetCurrentMiniGameInfo() {
		return this.mCurrentMiniGameInfo;
	}

	// 重置小游戏编号，并生成MiniGameInfo
	public void SetMiniGameNumber(PageNumber gameNumber) {
		// Starting a game discards all results from the previous game.
		ResetGameInfo ();

		this.mCurrentMiniGameInfo.gameNumber = gameNumber;

		List<PageNumber> list;
		bool isIn = mGameModuleInfo.TryGetValue (gameNumber, out list);
		// Copied so that GetNextModule's removals do not shrink the shared template in
		// mGameModuleInfo.
		this.mCurrentMiniGameInfo.leftModuleNumber = new List<PageNumber>(list);
	}

	/// <summary>
	/// Sets every list and dictionary to a new empty instance so steps can Add without null checks.
	/// Number fields use 0, or -1 for matchRemovedCakeNo, as "not chosen".
	/// </summary>
	public void ResetGameInfo() {
		this.mCurrentMiniGameInfo = new MiniGameInfo () {
			gameNumber = PageNumber.None,
			leftModuleNumber = new List<PageNumber> (),
			currentModuleNumber = PageNumber.None,
			npcName = NpcBase.ModelName.None,
			isBirthDay = false,
			isMatch = false,
			matchRemovedCakeNo = -1,
			matchTime = 0,
			p901_colorFlourNo = 0,
			p903_shapeNoList = new List<int> (),
			p903_spriteNameList = new List<string> (),
			p903_spriteUpNameList  = new List<string> (),
			p906_creamInfo  = new List<List<int>> (),
			p907_cakeLocalPositionList  = new Dictionary<int, Vector3> (),
			p907_cakeLocalRotationList = new Dictionary<int, Quaternion> (),
			p908_powderInfoList = new List<PowderInfo> (),
			p909_decoNoList = new List<string> (),
			p909_decoInfoList = new List<DecoTransInfo> (),
			p913_macaronCreamList = new List<int> (),
			p914_macaronSugarList = new List<int> () { 0, 0, 0 },
			p915_bodyNo = 0,
			p915_headDecoNo = 0,
			p915_clothNo = 0,
			p915_hairNo = 0,
			p917_creamInfo = new List<int> (),
			p918_drawCreamNoList = new List<int> (),
			p918_drawCreamTexture = null,
			p919_fruitNoList = new List<int> (),
			p919_rollMeshTexture = null,
			p922_cupCakeCreamList = new List<int> (),
			p925_jamNo = 0
		};
	}


	#region 小游戏中的模块查找

	// 根据小游戏模块获取模块集合的下一个模块
	public PageNumber GetNextModule() {
		// Works as a queue. It returns and removes the first remaining step, or None once the list
		// is empty, and records the result as the current step.
		List<PageNumber> modulesList = this.mCurrentMiniGameInfo.leftModuleNumber;
		PageNumber moduleNumber;

		if (modulesList.Count > 0) {
			moduleNumber = modulesList [0];
			modulesList.RemoveAt (0);
		} else {
			moduleNumber = PageNumber.None;
		}

		this.mCurrentMiniGameInfo.currentModuleNumber = moduleNumber;
		return moduleNumber;
	}


	// 根据need进入的模块，找到所在的模块的场景编号
	public PageNumber GetCurrentModuleScene() {
		bool isInMainModule = false;
		// A step missing from the table leaves isInMainModule false, so that step is treated as a
		// scene of its own.
		mStepIsInMainDic.TryGetValue (this.mCurrentMiniGameInfo.currentModuleNumber, out isInMainModule);

		if (isInMainModule) {
			return this.mCurrentMiniGameInfo.gameNumber;
		} else {
			return this.mCurrentMiniGameInfo.currentModuleNumber;
		}
	}


	public string GetSceneName(PageNumber pageNumber) {
		string scene = string.Empty;
		// Returns an empty string and logs an error for pages with no scene, for example P910.
		if(mPageNumberSceneDic.TryGetValue(pageNumber, out scene)) {
			return scene;
		}
		Debug.LogError ("No Scene With PageNumber" + pageNumber);
		return string.Empty;
	}
	#endregion

	#region 店铺升级

	public int GetHouseLevel() {
		return PlayerPrefs.GetInt ("CakeHouseLevel", 1);
	}

	public void SetHouseLevel(int level) {
		PlayerPrefs.SetInt ("CakeHouseLevel", level);
	}

	public int GetLevelUpNum() {
		return PlayerPrefs.GetInt ("LevelUpNum", 0);
	}

	public void SetLevelUpNum(int levelUpNum) {
		PlayerPrefs.SetInt ("LevelUpNum", levelUpNum);
	}

	// 根据升级信息，获得下一次升级需要orange个数
	public int GetNeedLevelUpNum() {
		// From house level 5 onward, the next level is above 5 and the method returns 1 without a
		// template lookup. At level 2, it reads the template keyed "3".
		int nextLevel = GetHouseLevel () + 1;
		if (nextLevel > 5) {
			return 1;
		} else {
			return LevelTemplate.Tem (nextLevel.ToString ()).value;
		}
	}
	#endregion

	#region 爱心

	public void SetHeartNum(int num) {
		// Caps the value at 999; there is no lower bound, so callers must avoid going below 0.
		if (num > 999)
			num = 999;
		
		PlayerPrefs.SetInt ("HeartNum", num);
	}

	public int GetHeartNum() {
		return PlayerPrefs.GetInt ("HeartNum", 0);
	}

	public bool IsNewPaster() {
		// Stored as an int because PlayerPrefs has no bool; only 1 counts as true.
		int isnew = PlayerPrefs.GetInt ("IsNewPaster", 0);

		if (isnew == 1)
			return true;
		else
			return false;
	}

	public void SetNewPaster(bool isNewPaster) {
		PlayerPrefs.SetInt ("IsNewPaster", isNewPaster ? 1 : 0);
	}

	#endregion

	#region 天数

	public int GetCurrentSeason() {
		return PlayerPrefs.GetInt ("Season", (int)Season.Spring);
	}

	public int GetCurrentDay() {
		// The default 0 means the first AddOneDay on a fresh save produces day 1 of Spring.
		return PlayerPrefs.GetInt ("Day", 0);
	}

	// 创建新的一天
	public void AddOneDay(bool isMatch = false) {
		int season = GetCurrentSeason ();
		int day = GetCurrentDay ();

		// Days run from 1 to 9 per season. For example, Spring day 9 becomes Summer day 1, and
		// Winter day 9 becomes Spring day 1.
		day ++;
		if (day > 9) {
			season ++;
			if (season > 4)
				season = 1;

			day = 1;
		}

		PlayerPrefs.SetInt ("Season", season);
		PlayerPrefs.SetInt ("Day", day);
		WJUtils.UmengEvent ("calendarDay", day.ToString());

		// Calendar key is "season:day", for example "2:5" for Summer day 5.
		CalendarTemplate tem = CalendarTemplate.Tem (string.Format ("{0}:{1}", season, day));

		this.mCurrentDayInfo = new DayInfo () {
			season = (Season)season,
			day = day,
			dayTime = DayTime.Day,
			wheather = UnityEngine.Random.Range (0, 100) <= 9 ? Wheather.Rain : Wheather.NoRain,
			isBounsDay = tem.bonusDay,
			isFirstInMain = true,
			isBirthDay = tem.birthName != string.Empty ? true : false,
			isMatchDay = tem.matchDay || isMatch,
			makeCakeCount = 0,
			dirtySitNo = -1,
			dirtySitGameCount = 0
		};


		if (this.mCurrentDayInfo.isMatchDay) {
			this.mCurrentDayInfo.judgesName = new List<NpcBase.ModelName> ();
			List<NpcBase.ModelName> modelNames = new List<NpcBase.ModelName> (){
				NpcBase.ModelName.Alien,
				NpcBase.ModelName.Boy,
				NpcBase.ModelName.Dragon,
				NpcBase.ModelName.Primitive,
				NpcBase.ModelName.Vampire,
				NpcBase.ModelName.Wolf,
				NpcBase.ModelName.Zombie
			};
			// Shuffling and then taking the first three gives three different judges out of the
			// seven models.
			modelNames.Reshuffle<NpcBase.ModelName> ();
			this.mCurrentDayInfo.judgesName.Add (modelNames [0]);
			this.mCurrentDayInfo.judgesName.Add (modelNames [1]);
			this.mCurrentDayInfo.judgesName.Add (modelNames [2]);

			this.mCurrentDayInfo.judgesClothNo = new List<int> ();
			// The int Random.Range excludes its upper bound, so each judge wears cloth 1, 2 or 3.
			this.mCurrentDayInfo.judgesClothNo.Add (Random.Range (1, 4));
			this.mCurrentDayInfo.judgesClothNo.Add (Random.Range (1, 4));
			this.mCurrentDayInfo.judgesClothNo.Add (Random.Range (1, 4));

			List<PageNumber> allGameNumberList = new List<PageNumber> () {
				PageNumber.P001,
				PageNumber.P002,
				PageNumber.P004
			};
			// The else-if chain adds at most one extra game, the first purchased one in the order
			// P003, P005, P006.
			if (Common.IsDollCakePurchased ()) {
				allGameNumberList.Add (PageNumber.P003);
			} else if (Common.IsCupCakePurchased ()) {
				allGameNumberList.Add (PageNumber.P005);
			} else if (Common.IsTartPurchased ()) {
				allGameNumberList.Add (PageNumber.P006);
			}

			this.mCurrentDayInfo.matchGameNumber = allGameNumberList.RandomList<PageNumber> ();
			// wantAll is true here, so the match wish covers all three of the game's options, with
			// one of them possibly taken from locked content.
			this.mCurrentDayInfo.wantData = GetWantDataByGameNumber (this.mCurrentDayInfo.matchGameNumber, true);
		}

		// A new day starts with no seated customers.
		this.mCurrentModelInfoList.Clear ();
	}


	public void FinishGame() {
		// After one cake the shop stays at Day, after two it is Night, and from three on it is
		// Close.
		this.mCurrentDayInfo.makeCakeCount ++;

		if (this.mCurrentDayInfo.makeCakeCount >= 3) {
			this.mCurrentDayInfo.dayTime = DayTime.Close;
		} else if (this.mCurrentDayInfo.makeCakeCount >= 2) {
			this.mCurrentDayInfo.dayTime = DayTime.Night;
		} else {
			this.mCurrentDayInfo.dayTime = DayTime.Day;
		}

		// 脏座位信息
		if (this.mCurrentDayInfo.dirtySitNo != -1) {
			this.mCurrentDayInfo.dirtySitGameCount ++;
			if (this.mCurrentDayInfo.dirtySitGameCount >= 2) {
				this.mCurrentDayInfo.dirtySitNo = -1;
				this.mCurrentDayInfo.dirtySitGameCount = 0;
			}
		} else {
			// The range 81 to 99 gives 19 of 100 values, about a 19% chance that the current
			// customer's seat becomes dirty. It is skipped when no customer is set.
			if(UnityEngine.Random.Range(0, 100) > 80 && mCurrentModelInfo != null) {
				this.mCurrentDayInfo.dirtySitNo = mCurrentModelInfo.sitNo;
			}
		}
	}

	public DayInfo GetDayInfo() {
		return this.mCurrentDayInfo;
	}

	/// <summary>
	/// Gives lower-case season names and an empty string for any value outside 1 to 4.
	/// </summary>
	public string GetSeasonString(Season season) {
		switch (season)
		{
		case Season.Spring:
			return "spring";
					
		case Season.Summer:
			return "summer";

		case Season.Autumn:
			return "autumn";

		case Season.Winter:
			return "winter";
							
		default:
			return string.Empty;
		}
	}

	#endregion

	#region 测试数据
	/// <summary>
	/// Fills the current MiniGameInfo with game P003 and random picks so every step scene has data
	/// to show. Ranges use int Random.Range, so (1, 9) yields 1 to 8.
	/// </summary>
	public void SetTestData() {
		SetMiniGameNumber (PageNumber.P003);
		mCurrentMiniGameInfo.npcName = (NpcBase.ModelName)UnityEngine.Random.Range (1, 8);
		mCurrentMiniGameInfo.isBirthDay = UnityEngine.Random.Range (0, 2) == 0 ? false : true;

		mCurrentMiniGameInfo.p901_colorFlourNo = UnityEngine.Random.Range (1, 9);
		// Shape 6 is always first, followed by two random shapes from 1 to 6.
		mCurrentMiniGameInfo.p903_shapeNoList.Add (6); 
		mCurrentMiniGameInfo.p903_shapeNoList.Add (UnityEngine.Random.Range (1, 7)); 
		mCurrentMiniGameInfo.p903_shapeNoList.Add (UnityEngine.Random.Range (1, 7)); 

		mCurrentMiniGameInfo.p906_creamInfo.Add(new List<int>() {
			UnityEngine.Random.Range(1, 9)
		});
		mCurrentMiniGameInfo.p906_creamInfo.Add(new List<int>() {
			UnityEngine.Random.Range(1, 9)
		});
		mCurrentMiniGameInfo.p906_creamInfo.Add(new List<int>() {
			UnityEngine.Random.Range(1, 9)
		});

		mCurrentMiniGameInfo.p907_cakeLocalPositionList.Add (1, new Vector3 (-9f, 29f, 0f));
		mCurrentMiniGameInfo.p907_cakeLocalPositionList.Add (2, new Vector3 (-28f, 200f, 0f));
		mCurrentMiniGameInfo.p907_cakeLocalPositionList.Add (3, new Vector3 (-60f, 333f, 0f));

		mCurrentMiniGameInfo.p909_decoNoList.Add ("decoCandle" + UnityEngine.Random.Range(1, 16));
		mCurrentMiniGameInfo.p909_decoInfoList.Add (new DecoTransInfo(){
			localPosition = new Vector3(-24.5f, 172 , 0f),
			localRotation = new Quaternion(0f, 0f, 0f, 1f),
			localScale = new Vector3(.9f, .9f, .9f),
			depth = 50
		});
		mCurrentMiniGameInfo.p913_macaronCreamList.Add (UnityEngine.Random.Range (1, 9));
		mCurrentMiniGameInfo.p913_macaronCreamList.Add (UnityEngine.Random.Range (1, 9));
		mCurrentMiniGameInfo.p913_macaronCreamList.Add (UnityEngine.Random.Range (1, 9));

		// Index assignment works only because ResetGameInfo created this list with three slots.
		mCurrentMiniGameInfo.p914_macaronSugarList [0] = UnityEngine.Random.Range (1, 13);
		mCurrentMiniGameInfo.p914_macaronSugarList [1] = UnityEngine.Random.Range (1, 13);
		mCurrentMiniGameInfo.p914_macaronSugarList [2] = UnityEngine.Random.Range (1, 13);

		mCurrentMiniGameInfo.p915_bodyNo = UnityEngine.Random.Range (1, 7);
		mCurrentMiniGameInfo.p915_headDecoNo = UnityEngine.Random.Range (1, 9);
		mCurrentMiniGameInfo.p915_clothNo = 8;
		mCurrentMiniGameInfo.p915_hairNo = UnityEngine.Random.Range (1, 9);

		mCurrentMiniGameInfo.p917_creamInfo.Add (UnityEngine.Random.Range (1, 9));
		mCurrentMiniGameInfo.p917_creamInfo.Add (UnityEngine.Random.Range (1, 9));
		mCurrentMiniGameInfo.p917_creamInfo.Add (UnityEngine.Random.Range (1, 9));

		mCurrentMiniGameInfo.p918_drawCreamNoList.Add (2);

		mCurrentMiniGameInfo.p919_fruitNoList.Add (2);
		mCurrentMiniGameInfo.p919_fruitNoList.Add (2);

		mCurrentMiniGameInfo.p922_cupCakeCreamList.Add (5);
		mCurrentMiniGameInfo.p922_cupCakeCreamList.Add (5);
		mCurrentMiniGameInfo.p922_cupCakeCreamList.Add (5);

		mCurrentMiniGameInfo.p925_jamNo = UnityEngine.Random.Range (1, 9);
	}
	#endregion
	#endregion


	#region New NPC Func
	// 刷新小游戏解锁信息
	public void RefreshGameLockInfo() {
		// On the first call, it sorts each purchasable game into unlocked or locked and shuffles
		// both lists. P001, P002 and P004 are always unlocked.
		if (this.mUnlockGameList == null || this.mLockedGameList == null) {
			this.mUnlockGameList = new List<PageNumber>();
			this.mLockedGameList = new List<PageNumber>();

			this.mUnlockGameList.Add(PageNumber.P001);
			this.mUnlockGameList.Add(PageNumber.P002);
			this.mUnlockGameList.Add(PageNumber.P004);

			if (Common.IsDollCakePurchased()) {
				this.mUnlockGameList.Add(PageNumber.P003);
			} else {
				this.mLockedGameList.Add(PageNumber.P003);
			}

			if (Common.IsCupCakePurchased ()) {
				this.mUnlockGameList.Add (PageNumber.P005);
			} else {
				this.mLockedGameList.Add (PageNumber.P005);
			}

			if (Common.IsTartPurchased()) {
				this.mUnlockGameList.Add (PageNumber.P006);
			} else {
				this.mLockedGameList.Add (PageNumber.P006);
			}

			// The shuffle only happens at creation, so the starting rotation order differs between
			// sessions.
			mUnlockGameList.Reshuffle<PageNumber> ();
			mLockedGameList.Reshuffle<PageNumber>();

		} else {
			// Later calls only move newly purchased games from locked to unlocked, appending them
			// at the back. This keeps the existing rotation order.
			if (Common.IsDollCakePurchased() && this.mLockedGameList.Contains(PageNumber.P003)) {
				this.mLockedGameList.Remove(PageNumber.P003);
				this.mUnlockGameList.Add(PageNumber.P003);
			}

			if (Common.IsCupCakePurchased () && this.mLockedGameList.Contains (PageNumber.P005)) {
				this.mLockedGameList.Remove (PageNumber.P005);
				this.mUnlockGameList.Add (PageNumber.P005);
			}

			if (Common.IsTartPurchased () && this.mLockedGameList.Contains (PageNumber.P006)) {
				this.mLockedGameList.Remove (PageNumber.P006);
				this.mUnlockGameList.Add (PageNumber.P006);
			}
		}
	}

	// 根据当前场景产生NPC，位置是1或者2，如果在1号已经产生了NPC，则在2号产生NPC
	public ModelInfo CreateNewModel() {
		var modelInfo = new ModelInfo ();

		// 最大创造2个新客人
		if (this.mCurrentModelInfoList.Count > 1) {
			return modelInfo;
		}


		List<NpcBase.ModelName> modelNameList = new List<NpcBase.ModelName> () {
			NpcBase.ModelName.Alien,
			NpcBase.ModelName.Boy,
			NpcBase.ModelName.Dragon,
			NpcBase.ModelName.Primitive,
			NpcBase.ModelName.Vampire,
			NpcBase.ModelName.Wolf,
			NpcBase.ModelName.Zombie
		};

		RefreshGameLockInfo ();


		List<int> sitNoList = new List<int> () {
			1,
			2
		};

		// These working copies exclude the seated customer's game so the two customers get
		// different games. The real lists are still rotated below.
		List<PageNumber> tmpLockList = new List<PageNumber>(mLockedGameList);
		List<PageNumber> tmpUnlockList = new List<PageNumber>(mUnlockGameList);

		// With one customer seated, their seat, model and game are excluded so the new customer
		// differs in all three.
		if (this.mCurrentModelInfoList.Count == 1) {
			sitNoList.Remove (this.mCurrentModelInfoList [0].sitNo);
			modelNameList.Remove (this.mCurrentModelInfoList [0].modelName);

			tmpLockList.Remove (this.mCurrentModelInfoList [0].pageNumber);
			tmpUnlockList.Remove (this.mCurrentModelInfoList [0].pageNumber);
		}

		// Removing -1 when no seat is dirty changes nothing.
		sitNoList.Remove(GetDayInfo().dirtySitNo);

		// Both seats are unavailable, either occupied or dirty, so a blank ModelInfo is returned.
		if (sitNoList.Count == 0) {
			return modelInfo;
		}

		CalendarTemplate tem = CalendarTemplate.Tem (string.Format ("{0}:{1}", GetCurrentSeason(), GetCurrentDay()));

		NpcBase.ModelName needName = NpcBase.ModelName.None;
		// The birthday guest is matched by the model's name string. If that model is already
		// seated, it was removed from modelNameList and a random guest is chosen instead.
		if (GetDayInfo().isBirthDay == true && tem.birthName != string.Empty) {
			foreach (var item in modelNameList) {
				if (NpcBase.GetModelNameStr (item).Equals (tem.birthName)) {
					needName = item;
					modelInfo.isBirthDay = true;
					modelInfo.pageNumber = PageNumber.P001;

					// Moving P001 to the back keeps the rotation consistent, as though it had been
					// picked normally.
					mUnlockGameList.Remove (PageNumber.P001);
					mUnlockGameList.Add (PageNumber.P001);

					// Clearing the day flag means only one birthday guest appears per day.
					GetDayInfo().isBirthDay = false;
					break;
				}				
			}
		}

		if (needName == NpcBase.ModelName.None) {
			// Random pick from the models still available after the seated customer was excluded.
			needName = modelNameList.RandomList<NpcBase.ModelName>();
		} 


		modelInfo.modelName = needName;
		modelInfo.modelCloth = UnityEngine.Random.Range(1, 4);
		modelInfo.sitNo = sitNoList.RandomList<int>();

		// The counter rises for every created customer, including birthday guests. On counts 3, 6,
		// 9 and so on, a locked game is offered if one remains.
		mGameTime ++;
		// 如果不是生日才可以继续往下
		if (modelInfo.isBirthDay == false) {
			// 每隔3次，有一次是未解锁的游戏
			if (mGameTime % 3 == 0 && tmpLockList.Count != 0) {
				modelInfo.pageNumber = tmpLockList [0];
				mLockedGameList.Remove (modelInfo.pageNumber);
				mLockedGameList.Add (modelInfo.pageNumber);
			} else {
				// RefreshGameLockInfo always adds three base games here, so at least two remain
				// after excluding the seated customer's game.
				modelInfo.pageNumber = tmpUnlockList [0];
				mUnlockGameList.Remove (modelInfo.pageNumber);
				mUnlockGameList.Add (modelInfo.pageNumber);
			}
		}

		// wantAll is false, so the customer wants a single option of their game, taken only from
		// playable content.
		modelInfo.wantDataDic = GetWantDataByGameNumber(modelInfo.pageNumber, false);
		modelInfo.modelState = ModelState.New;

		this.mCurrentModelInfoList.Add (modelInfo);
		return modelInfo;
	}

	/// <summary>
	/// Returns a new blank ModelInfo rather than null when no customer matches.
	/// </summary>
	public ModelInfo GetModelInfoByName(NpcBase.ModelName modelName) {
		foreach (var item in mCurrentModelInfoList) {
			if (item.modelName == modelName) {
				return item;
			}
		}

		return new ModelInfo ();
	}

	public void RemoveModelByName(NpcBase.ModelName modelName) {
		// The break is needed because continuing a foreach after removing from the list would
		// throw.
		foreach (var item in mCurrentModelInfoList) {
			if (item.modelName == modelName) {
				this.mCurrentModelInfoList.Remove (item);
				break;
			}
		}
	}

	// 根据文件中的信息解锁内容
	// 需要Key的头部目录
	private int GetOneWantData(string getFreeKeyHead, int dataCount, bool needLockData = false) {
		// Builds keys prefix+i for i from 1 to dataCount, for example "903:mold:1" to
		// "903:mold:6". Each option is sorted as playable or locked by its lock type, and option
		// numbers therefore start at 1.
		bool isIAPPurchased = Common.IsDecoPurchased ();
		List<int> playValueList = new List<int>();
		List<int> lockValueList = new List<int>();

		// 根据每项需要的个数，循环遍历	
		for (int i = 1; i <= dataCount; i++) {
			string getFreeKey = getFreeKeyHead + i;

			switch (CandyUtils.GetLockType(getFreeKey)) {
			case CandyUtils.LockType.NONE:
			case CandyUtils.LockType.GETFREE:
				playValueList.Add(i);
				break;

			// IAP options count as playable once the decoration purchase is made, and as locked
			// otherwise. Lock types not listed here are left out of both lists.
			case CandyUtils.LockType.IAP:
				if (isIAPPurchased) {
					playValueList.Add(i);
					break;
				} else {
					lockValueList.Add(i);
					break;
				}

			default:
				break;
			}
		}

		// A locked option is returned only when one is asked for and one exists; otherwise a
		// playable option is used.
		if (needLockData == true && lockValueList.Count > 0) {
			return lockValueList.RandomList<int>();
		} else {
			return playValueList.RandomList<int>();
		}
	}

	// 根据need进入的模块传入的值，返回对应的数据值
	private int GetWantData(PageNumber moduleNumber, bool needLockData = false) {
		// Maps a step to its option table. Steps that share a table share choices: P916 uses the
		// P901 color flour table, and P903, P904 and P912 use the mold table. Other steps log a
		// warning and return 0.
		switch (moduleNumber) {
		case PageNumber.P916:  // 搅拌
		case PageNumber.P901:  // 双色调料
			return GetOneWantData ("901:colorFlour:", 8, needLockData);

		case PageNumber.P912: // 模具
		case PageNumber.P903:  // 模具
		case PageNumber.P904:  // 模具
			return GetOneWantData ("903:mold:", 6, needLockData);

		case PageNumber.P906:  // 三奶油
			return GetOneWantData ("906:cream:", 6, needLockData);

		case PageNumber.P914:  // 马卡龙糖粉
			return GetOneWantData ("914:macaronSugar:", 12, needLockData);

		case PageNumber.P917:  // 玩偶
			return GetOneWantData ("917:cream:", 8, needLockData);

		case PageNumber.P918: // Draw&&Roll
			return GetOneWantData ("918:cream:", 8, needLockData);

		case PageNumber.P919: // Draw&&Roll
			return GetOneWantData ("919:fruit:", 8, needLockData);

		case PageNumber.P922:  // 装饰
			return GetOneWantData ("922:cream:", 12, needLockData);
		case PageNumber.P925:  // 夹层&&装饰
			return GetOneWantData ("925:jamFruit:", 8, needLockData);


		default:
			Debug.LogWarning ("PLEASE CHECK YOUR DATA");
			return 0;
		}

	}

	/// <summary>
	/// For each game, it picks three steps and draws both a playable and a locked option for each.
	/// Unknown games return an empty dictionary.
	/// </summary>
	public Dictionary<PageNumber, int> GetWantDataByGameNumber(PageNumber gamenumber, bool wantAll) {
		Dictionary<PageNumber, int> possibleDataList = new Dictionary<PageNumber, int> ();
		Dictionary<PageNumber, int> lockDataList = new Dictionary<PageNumber, int> ();

		switch (gamenumber) {
		case PageNumber.P001:
			possibleDataList.Add (PageNumber.P901, GetWantData (PageNumber.P901, false));
			possibleDataList.Add (PageNumber.P903, GetWantData (PageNumber.P903, false));
			possibleDataList.Add (PageNumber.P906, GetWantData (PageNumber.P906, false));
			lockDataList.Add (PageNumber.P901, GetWantData (PageNumber.P901, true));
			lockDataList.Add (PageNumber.P903, GetWantData (PageNumber.P903, true));
			lockDataList.Add (PageNumber.P906, GetWantData (PageNumber.P906, true));
			break;
		case PageNumber.P002:
			possibleDataList.Add (PageNumber.P901, GetWantData (PageNumber.P901, false));
			possibleDataList.Add(PageNumber.P912, GetWantData(PageNumber.P912, false));
			possibleDataList.Add (PageNumber.P914, GetWantData (PageNumber.P914, false));
			lockDataList.Add (PageNumber.P901, GetWantData (PageNumber.P901, true));
			lockDataList.Add (PageNumber.P912, GetWantData (PageNumber.P912, true));
			lockDataList.Add (PageNumber.P914, GetWantData (PageNumber.P914, true));
			break;
		case PageNumber.P003:
			possibleDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, false));
			possibleDataList.Add (PageNumber.P903, GetWantData (PageNumber.P903, false));
			possibleDataList.Add (PageNumber.P917, GetWantData (PageNumber.P917, false));
			lockDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, true));
			lockDataList.Add (PageNumber.P903, GetWantData (PageNumber.P903, true));
			lockDataList.Add (PageNumber.P917, GetWantData (PageNumber.P917, true));
			break;
		case PageNumber.P004:
			possibleDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, false));  
			possibleDataList.Add (PageNumber.P918, GetWantData (PageNumber.P918, false));
			possibleDataList.Add (PageNumber.P919, GetWantData (PageNumber.P919, false));
			lockDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, true));  
			lockDataList.Add (PageNumber.P918, GetWantData (PageNumber.P918, true));
			lockDataList.Add (PageNumber.P919, GetWantData (PageNumber.P919, true));
			break;
		case PageNumber.P005:
			possibleDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, false));
			possibleDataList.Add (PageNumber.P904, GetWantData (PageNumber.P904, false));
			possibleDataList.Add (PageNumber.P922, GetWantData (PageNumber.P922, false));
			lockDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, true));
			lockDataList.Add (PageNumber.P904, GetWantData (PageNumber.P904, true));
			lockDataList.Add (PageNumber.P922, GetWantData (PageNumber.P922, true));
			break;
		case PageNumber.P006:
			possibleDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, false));
			possibleDataList.Add (PageNumber.P903, GetWantData (PageNumber.P903, false));
			possibleDataList.Add (PageNumber.P925, GetWantData (PageNumber.P925, false));
			lockDataList.Add (PageNumber.P916, GetWantData (PageNumber.P916, true));
			lockDataList.Add (PageNumber.P903, GetWantData (PageNumber.P903, true));
			lockDataList.Add (PageNumber.P925, GetWantData (PageNumber.P925, true));
			break;

		default:
			return possibleDataList;
		}

		// lockIndex is 1 to 3. For example, with 2 in game P001, P901 and P906 get playable values
		// while P903 gets the locked one, which is itself playable when nothing was locked.
		if (wantAll) {
			Dictionary<PageNumber, int> randomWantDataDic = new Dictionary<PageNumber, int> ();
			int lockIndex = UnityEngine.Random.Range (1, 4);
			int j = 1;
			foreach (var item in possibleDataList.Keys) {
				if (j == lockIndex) {
					int lockValue = 0;
					lockDataList.TryGetValue (item, out lockValue);

					randomWantDataDic.Add (item, lockValue);
				} else {
					int playValue = 0;
					possibleDataList.TryGetValue (item, out playValue);

					randomWantDataDic.Add (item, playValue);
				}
				j++;
			}

			return randomWantDataDic;
		} else {
			// Keeps only the entry at position lockIndex, using its playable value, so the result
			// holds exactly one wish.
			Dictionary<PageNumber, int> randomWantDataDic = new Dictionary<PageNumber, int> ();
			int lockIndex = UnityEngine.Random.Range (1, 4);
			int j = 1;
			foreach (var item in possibleDataList) {
				if (j == lockIndex) {
					randomWantDataDic.Add (item.Key, item.Value);
					break;
				}
				j++;
			}

			return randomWantDataDic;
		}

	}

	// 根据小游戏编号和模块编号生成图片文件名字
	public string GetWantSpriteName(PageNumber gamenumber, PageNumber moduleNumber, int no) {
		// Builds the icon name for a wish value; for example, step P914 with 5 gives "sugar5".
		// Both P919 and P925 use the "fruit" prefix.
		switch (moduleNumber) {
		case PageNumber.P916:  // 搅拌
		case PageNumber.P901:  // 双色调料
			return "colorpour" + no;

		case PageNumber.P912: // 模具
		case PageNumber.P903:  // 模具
		case PageNumber.P904:  // 模具
			// Mold icons also depend on the game, because the game page is cast to
			// CakeBase.CakeType to get the cake name.
			return "mold_" + CakeBase.GetCakeName ((CakeBase.CakeType)gamenumber).ToLower () + no;

		case PageNumber.P906:  // 三奶油
			return "creamcake_tool" + no;

		case PageNumber.P914:  // 马卡龙糖粉
			return "sugar" + no;

		case PageNumber.P917:  // 玩偶
			return "dollcake_tool" + no;

		case PageNumber.P918: // Draw&&Roll
			return "cakeroll_tool" + no;

		case PageNumber.P919: // Draw&&Roll
			return "fruit" + no;

		case PageNumber.P922:  // 装饰
			return "cupcake_cream" + no;

		case PageNumber.P925:  // 夹层&&装饰
			return "fruit" + no;

		default:
			return string.Empty;
		}
	}
	#endregion

	#region 要求判断
	// 检查是否达成要望
	public bool CheckIsGetWantData(Dictionary<PageNumber, int> wantData) {
		foreach (var item in wantData) {
			return CheckIsGetWantData(item.Key, item.Value);
		}

		return false;
	}

	//  检查是否达成要望
	public bool CheckIsGetWantData(PageNumber moduleNumber, int wantDataValue) {
		MiniGameInfo miniGameInfo = GetCurrentMiniGameInfo ();

		switch (moduleNumber) {
		case PageNumber.P916:  // 搅拌
		case PageNumber.P901:  // 双色调料
			return miniGameInfo.p901_colorFlourNo == wantDataValue;

		case PageNumber.P912: // 模具
		case PageNumber.P903:  // 模具
		case PageNumber.P904:  // 模具
			// The wish is met if any selected mold matches, not only the first one.
			return miniGameInfo.p903_shapeNoList.Contains (wantDataValue);

		case PageNumber.P906:  // 三奶油
			// p906_creamInfo holds one list per layer, and a match in any layer counts.
			foreach (var item in miniGameInfo.p906_creamInfo) {
				if (item.Contains (wantDataValue)) {
					return true;
				}
			}

			return false;
			
		case PageNumber.P914:  // 马卡龙糖粉
			return miniGameInfo.p914_macaronSugarList.Contains (wantDataValue);

		case PageNumber.P917:  // 玩偶
			return miniGameInfo.p917_creamInfo.Contains(wantDataValue);

		case PageNumber.P918: // Draw&&Roll
			return miniGameInfo.p918_drawCreamNoList.Contains(wantDataValue);

		case PageNumber.P919: // Draw&&Roll
			return miniGameInfo.p919_fruitNoList.Contains(wantDataValue);

		case PageNumber.P922:  // 装饰
			return miniGameInfo.p922_cupCakeCreamList.Contains(wantDataValue);

		case PageNumber.P925:  // 夹层&&装饰
			return miniGameInfo.p925_jamNo == wantDataValue;

		default:
			Debug.LogWarning ("PLEASE CHECK YOUR DATA");
			return false;
		}
	}
	#endregion
}
