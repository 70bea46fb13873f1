using UnityEngine;

public class P924Event : MonoBehaviour
{
	/// <summary>
	/// Called by an animation event; PBase must hold a P924Suction.
	/// </summary>
	public void InjectInFinish()
	{
		GameObject gameObject = GameObject.Find("PBase");
		P924Suction component = gameObject.GetComponent<P924Suction>();
		component.PlaySuctionTip();
	}
}
