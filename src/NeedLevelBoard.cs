/*
 * Shows a notice that a given level is needed, filling the level into the label's own text as a
 * format string, and closes on OK.
 */
using UnityEngine;

public class NeedLevelBoard : PopupBoxBase 
{
	public static NeedLevelBoard ShowNextLevelLayer(int level)
	{
		GameObject board = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/NoticeBoard_needLevel", GameObject.Find("UI Root"), true);
		NeedLevelBoard comp = board.GetComponent<NeedLevelBoard>();
		comp.InitWithLevel(level);
		comp.Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);

		return comp;
    }

    protected override void SuperAwake()
    {
		base.SuperAwake();

        GameObject okBtn = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "OK");
        okBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += (NGUIEventDelegate sender)=>{
            
			// Disabling the collider stops a second tap from hiding the board again while it
			// closes.
			okBtn.GetComponent<BoxCollider2D>().enabled = false;
            Hide(null, true);
        };
    }

	public void InitWithLevel(int level)
	{
		UILabel label = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "@notice:needlevel").GetComponent<UILabel>();
		// The label text holds the format, so a {0} placeholder becomes 5 for level 5; a second
		// call would format text that is already filled in.
		label.text = string.Format(label.text, level);
	}
}
