/*
 * Relays an animation event to the P924Suction on PBase.
 */
using UnityEngine;

public class P924Event : MonoBehaviour
{
	public void InjectInFinish()
	{
		GameObject pbase = GameObject.Find("PBase");
		P924Suction suction = pbase.GetComponent<P924Suction>();
		suction.PlaySuctionTip();
	}
}
