/*
 * Shows one-time gender and age surveys, sends the answer as an analytics event and records in
 * PlayerPrefs that it was given. ShowGender and ShowAge build the dialog, wire its buttons through
 * InitGender or InitAge, store the close callback and show the dialog. The age dialog works as a
 * small keypad that fills mInputLabel. Its OK handler sends the value and closes, and Close passes
 * mOnclosed to Hide so the caller can resume.
 */
using UnityEngine;
using System;
using GameBC;
using TORVILOR;

public class LBPlayerSurvey : PopupBoxBase
{
	public static void ShowGender(ED_Void onclosed = null)
	{
		// If the survey was already answered, the callback runs right away so a caller that chains
		// dialogs still continues.
		if (PlayerPrefs.GetInt("playerSurveyGender", 0) == (int)LQBoolean.LQTrue)
		{
			if(onclosed != null)
				onclosed();
			return;
		}
		GameObject resGo = Common.InstantiateDump("UI/Base/survey/prefabs/gender_survey", UnityEngine.GameObject.Find("UI Root/Screen_Center"), true);
		resGo.name = "genderDialog";
        LBPlayerSurvey comp = resGo.GetComponent<LBPlayerSurvey>();
        comp.InitGender();
		// This must be set before any click, because Close hands mOnclosed to Hide.
		comp.SetCloseEvent(onclosed);
        comp.Show(null, PopupBoxBase.PopupMode.ScaleOutback);
    }

	public static void ShowAge(ED_Void onclosed = null)
	{
		if (PlayerPrefs.GetInt("playerSurveyAge", 0) == (int)LQBoolean.LQTrue)
		{
			if(onclosed != null)
				onclosed();
			return;
		}
        GameObject resGo = Common.InstantiateDump("UI/Base/survey/prefabs/age_survey_green", UnityEngine.GameObject.Find("UI Root/Screen_Center"), true);
		resGo.name = "ageDialog";
		LBPlayerSurvey comp = resGo.GetComponent<LBPlayerSurvey>();
        comp.InitAge();
		comp.SetCloseEvent(onclosed);
        comp.Show(null, PopupBoxBase.PopupMode.ScaleOutback);
	}

	private void InitAge()
	{
		mInputLabel = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "ageLabel").GetComponent<UILabel>();
        // Buttons num0 to num9, the ok button and the delete button all share OnAgeClick, which
        // tells them apart by name.
        for (int i = 0; i <= 9;++i )
        {
            GameObject go = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "num" + i);
            go.AddComponent<NGUIEventDelegate>().OnSingleClick += OnAgeClick;
        }
		WJUtils.FindGameObjectByNameInAllChildren(gameObject, "ok").AddComponent<NGUIEventDelegate>().OnSingleClick += OnAgeClick;
		mDeleteGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "age_delete");
		mDeleteGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnAgeClick;
		// The delete button stays hidden until a digit has been typed.
		mDeleteGo.SetActive(false);
	}

	private void InitGender()
	{
		GameObject girl = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "girl");
		GameObject boy = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "boy");
		girl.AddComponent<NGUIEventDelegate>().OnSingleClick += OnGenderClick;
		boy.AddComponent<NGUIEventDelegate>().OnSingleClick += OnGenderClick;
	}

	void OnGenderClick(NGUIEventDelegate sender)
	{
		string eventId = string.Empty;
		if (IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower() == "chinese")
		{
			eventId = "genderCN";
		}else{
			eventId = "genderEN";
		}
		// The event id depends on the language, and the value sent is the name of the clicked
		// object.
		WJUtils.UmengEvent(eventId, new string[] { sender.name });
		PlayerPrefs.SetInt("playerSurveyGender", (int)LQBoolean.LQTrue);
		Close();
	}

	void OnAgeClick(NGUIEventDelegate sender)
	{
		string name = sender.name;
		if (name == "ok")
		{
			// An empty entry shows a hint and keeps the dialog open without recording anything.
			if ((mInputLabel.text.Length == 0))
			{
				WJUtils.ShowMessageBox(StringsTemplate.Tem("survey:ageHint").text);
				return;
			}
			
			string eventId = string.Empty;
			if (IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower() == "chinese")
			{
				eventId = "ageCN";
			}else{
				eventId = "ageEN";
			}
			WJUtils.UmengEvent(eventId, new string[] { mInputLabel.text });
			PlayerPrefs.SetInt("playerSurveyAge", (int)LQBoolean.LQTrue);
			
			Close();
		}
		else if (name == "age_delete")
		{
			// Delete clears the whole entry, not just one digit.
			mInputLabel.text = string.Empty;
			mDeleteGo.SetActive(false);
		}
		else if (name.StartsWith("num"))
		{
			// The age is at most two digits and cannot start with 0: num1 then num2 gives 12, a
			// third press is ignored, and num0 as the first press is ignored.
			if (mInputLabel.text.Length >= 2) return;
			if(mInputLabel.text.Length == 0 && name == "num0")return;
			mDeleteGo.SetActive(true);
			// This appends the last character of the button name, which is its digit.
			mInputLabel.text += name.Substring(name.Length-1);
			
		}
	}
	
    protected override void SuperAwake()
    {
       	base.SuperAwake();
    }

	private void Close()
	{
		Hide(mOnclosed, true);
	}

	public void SetCloseEvent(ED_Void onclosed)
	{
		mOnclosed = onclosed;
	}

	private ED_Void mOnclosed;
	private UILabel mInputLabel;
	private GameObject mDeleteGo;
}
