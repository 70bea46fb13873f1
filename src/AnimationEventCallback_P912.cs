/*
 * Handles the scroll view's "MoldInFinish" animation event by springing the view to local (0, 12,
 * 0) and setting "CanTouch", which opens item input in P912.
 */
using UnityEngine;

public class AnimationEventCallback_P912 : MonoBehaviour
{
	public UIScrollView m_ScrollView;

	private void Callback(string eventName)
	{
		if (eventName == "MoldInFinish")
		{
			// The SpringPanel is reused if present, so repeated events do not stack components.
			SpringPanel springPanel = m_ScrollView.GetComponent<SpringPanel>();
			if (springPanel == null)
			{
				springPanel = m_ScrollView.gameObject.AddComponent<SpringPanel>();
			}
			springPanel.target = new Vector3(0f, 12f, 0f);
			springPanel.strength = 3f;
			DataManagerShortcuts.SaveUserData(m_ScrollView.gameObject, "CanTouch", true);
		}
	}
}
