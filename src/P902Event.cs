/*
 * Starts the spoon and circle hints on the P902StirDown component of "PBase".
 */
using UnityEngine;
using DG.Tweening;


public class P902Event:MonoBehaviour
{
	public void FinishBowlIn()
	{
		GameObject go = GameObject.Find("PBase");
		P902StirDown step = go.GetComponent<P902StirDown>();
		step.PlaySpoonScaleTip();
		step.PlayCircleHintTip();
	}
}
