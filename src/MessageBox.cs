/*
 * Shows a message popup with any mix of Yes, No and OK buttons and reports which one was pressed
 * through a callback. Popup builds and shows the box, then sets the flag, callback and text.
 * SuperStart shows the buttons whose bits are set in MsgBoxFlag and fills the label, so those
 * fields must hold their values by the time it runs.
 */
using UnityEngine;

public class MessageBox : PopupBoxBase
{
	public delegate void EventMessageBoxCallback(Result result);
	/// <summary>
	/// The bit values combine: Yes|No is 3, which is the Popup default, and All is 7.
	/// </summary>
	public enum Result : int
	{
		Yes = 1,
		No = 2,
		OK = 4,
		All = 7
	}

	public int MsgBoxFlag = 1;
	public string Text = string.Empty;
	protected UILabel mLabelText;
	protected UIButton mButtonYes;
	protected UIButton mButtonNo;
	protected UIButton mButtonOK;
	public     EventMessageBoxCallback OnCallback;
	
	public static MessageBox Popup(string text, int msgboxFlag = 3, EventMessageBoxCallback callback = null, string prefabPath = "UI/MessageBox")
	{
		MessageBox msgBox = WJUtils.InstantiatePrefab(prefabPath, GameObject.Find("UI Root")).AddComponent<MessageBox>();
		CandyUtils.ResetTransform(msgBox.gameObject);
		msgBox.Show(null, PopupBoxBase.PopupMode.ScaleOutbackWithAlpha);
		msgBox.MsgBoxFlag = msgboxFlag;
		msgBox.OnCallback = callback;
		msgBox.Text = text;
		return msgBox;
	}

	protected override void SuperStart()
	{
		base.SuperStart();

		mLabelText = WJUtils.FindComponent<UILabel>(gameObject, "Description");
		mButtonYes = WJUtils.FindComponent<UIButton>(gameObject, "Yes");
		mButtonNo  = WJUtils.FindComponent<UIButton>(gameObject, "No");
		mButtonOK  = WJUtils.FindComponent<UIButton>(gameObject, "Ok");

		mButtonOK.onClick.Add(new EventDelegate(this, "OnClickOk"));
		mButtonNo.onClick.Add(new EventDelegate(this, "OnClickNo"));
		mButtonYes.onClick.Add(new EventDelegate(this, "OnClickYes"));

		// Each button shows when its bit is set, so flag 4 shows only OK and flag 5 shows Yes and
		// OK.
		mButtonNo.gameObject.SetActive((MsgBoxFlag & (int)Result.No) != 0);
		mButtonOK.gameObject.SetActive((MsgBoxFlag & (int)Result.OK) != 0);
		mButtonYes.gameObject.SetActive((MsgBoxFlag & (int)Result.Yes) != 0);

		mLabelText.text = Text;
	}

	void OnClickOk()
	{
		// The box hides before the callback runs, and the callback is checked for null because it
		// is optional.
		Hide(null, true);
		if (OnCallback != null)
		{
			OnCallback(Result.OK);
		}
	}

	void OnClickYes()
	{
		Hide(null, true);
		if (OnCallback != null)
		{
			OnCallback(Result.Yes);
		}
	}

	void OnClickNo()
	{
		Hide(null, true);
		if (OnCallback != null)
		{
			OnCallback(Result.No);
		}
	}
}
