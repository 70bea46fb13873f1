/*
 * Builds and shows the level-up popup. ShowNextLevelLayer instantiates the prefab under UI Root
 * and opens it with a scale-out-back animation. SuperAwake then fills it from GameManager's house
 * level and level-up counters. Level 5 counts as the top level and gets a full-level notice
 * instead of a progress bar, and the OK button closes the popup.
 */
using DG.Tweening;
using UnityEngine;


/// <summary>
/// 升级模块
/// </summary>
public class BoardNextLevel : PopupBoxBase
{
    public static BoardNextLevel ShowNextLevelLayer()
    {
        GameObject go = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/NoticeBoardNextLevel", GameObject.Find("UI Root"), true);
        BoardNextLevel board = go.GetComponent<BoardNextLevel>();
        board.Show(null, PopupMode.ScaleOutback);

        return board;
    }

    protected override void SuperAwake()
    {
        base.SuperAwake();

        // Example: at level 2 with 3 of 10 level-ups, the icon sprite becomes "levelicon2", the
        // bar fill is 0.3, the label reads "3/10" and the child "level3" is switched on.
        int level = Singleton<GameManager>.Instance.GetHouseLevel();
        int nextLevel = level + 1;
        int levelUpNum = Singleton<GameManager>.Instance.GetLevelUpNum();
        int needLevelUpNum = Singleton<GameManager>.Instance.GetNeedLevelUpNum();
        float progressValue = 0;

        GameObject barObject = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "bar");
        UISprite levelSprite = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "levelicon").GetComponent<UISprite>();
        levelSprite.spriteName = "levelicon" + level;
        levelSprite.MakePixelPerfect();

        var levelIconLabel = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "num").GetComponent<UILabel>();
        var progress = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "progress").GetComponent<UISprite>();

        // At level 5 the fill is fixed at 1 and no division by the needed count happens.
        if (level == 5)
        {
            progressValue = 1;
        }
        else
        {
            progressValue = ((float)Singleton<GameManager>.Instance.GetLevelUpNum() / Singleton<GameManager>.Instance.GetNeedLevelUpNum());
        }

        if (level == 5)
        {
            barObject.SetActive(false);
            // fullLevel
            var prName = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "fullLevel");
            CandyUtils.AutoSetLabel(prName);
            prName.SetActive(true);
            // nextLevel
            var nextlevel = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "@notice:nextlevel");
            nextlevel.SetActive(false);
        }
        else
        {
            barObject.SetActive(true);

            progress.fillAmount = progressValue;
            levelIconLabel.text = string.Format("{0}/{1}", levelUpNum, needLevelUpNum);

            // The object is picked by name from the next level, so level 3 activates "level4".
            GameObject nextLevelObject = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "level" + nextLevel);
            nextLevelObject.SetActive(true);
        }

        GameObject buttonObject = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "OK");

        // The close handler is attached at runtime when the popup wakes.
        buttonObject.AddComponent<NGUIEventDelegate>().OnSingleClick += OnCloseClick;

    }

    private void OnCloseClick(NGUIEventDelegate sender)
    {

        Hide(null, true);
    }

}
