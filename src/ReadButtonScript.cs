/*
 * Shows the attached object as a read button only for Chinese-language builds outside a few listed
 * store names; a click plays the button sound and opens a fixed web link.
 */
using UnityEngine;

public class ReadButtonScript : MonoBehaviour
{
    private GameObject mReadBtn;
    private bool m_isShowBtn = true;

    void Start()
    {
        mReadBtn = this.gameObject;
        mReadBtn.AddComponent<NGUIEventDelegate>().OnSingleClick += OnClickRead;

        // Any listed store name, or a non-Chinese language, hides the button for good.
        if (!CandyUtils.IsChinese()
            || WJUtils.GetPlatformStoreName() == "360"
            || WJUtils.GetPlatformStoreName() == "China_Telecom"
            || WJUtils.GetPlatformStoreName() == "review")
        {
            m_isShowBtn = false;
        }

        mReadBtn.SetActive(m_isShowBtn);
    }

    void OnClickRead(NGUIEventDelegate sender)
    {
        Debug.Log("clickRead");
        Common.PlaySoundEffect("Common:button");
        string url = "http://studio.example/t+album";
        WJUtils.OpenURL(url);
    }
}
