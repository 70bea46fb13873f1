/*
 * Animation event handlers for P925Jam. IntroFinish saves the positions of fruit1 to fruit8, shows
 * the NPC request and enables touch. JamFinish schedules the next step after the big particle and
 * stops two sounds.
 */
using UnityEngine;

public class P925Event : MonoBehaviour
{
	public void IntroFinish()
	{
		for (int i = 1; i <= 8; i++)
		{
			GameObject fruit = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("fruit" + i);
			DataManagerShortcuts.SaveCurrentPosition(fruit);
		}
		NpcWantLayer.ShowNpcWant();
		GameObject pbase = GameObject.Find("PBase");
		P925Jam jam = pbase.GetComponent<P925Jam>();
		jam.SetSceneTouchEnable(true);
	}

	public void JamFinish()
	{
		GameObject pbase = GameObject.Find("PBase");
		P925Jam jam = pbase.GetComponent<P925Jam>();
		float interval = jam.PlayCorrectBigParticle();
		jam.GoToNextStepDelay(interval);
		Common.StopSoundEffect("P006:sfx_10");
		Common.StopSoundEffect("P006:sfx_13");
	}
}
