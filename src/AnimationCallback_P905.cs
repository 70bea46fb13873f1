/*
 * Maps two event names to touch flags: on "Popup1InFinish" or "Popup2InFinish" it saves true under
 * the matching popup's CanTouch key in its user data.
 */
using UnityEngine;


public class AnimationCallback_P905 : MonoBehaviour
{
    public GameObject m_Popup1;
    public GameObject m_Popup2;

    void Callback(string eventName)
    {
        if (eventName == "Popup1InFinish")
        {
            DataManagerShortcuts.SaveUserData(m_Popup1, "Popup1CanTouch", true);
        }

        if (eventName == "Popup2InFinish")
        {
            DataManagerShortcuts.SaveUserData(m_Popup2, "Popup2CanTouch", true);
        }
    }
}
