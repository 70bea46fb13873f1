/*
 * When called with "DishInFinish", saves a true "CanTouch" value on the molds layer object.
 */
using UnityEngine;

public class AnimationEventCallback_P903 : MonoBehaviour 
{
	public GameObject m_MoldsLayer;
	
	public void Callback(string eventName)
	{
		if (eventName == "DishInFinish")
		{
			DataManagerShortcuts.SaveUserData(m_MoldsLayer.transform.gameObject, "CanTouch", true);
		}
	}
}
