using UnityEngine;

public class P925Event : MonoBehaviour
{
	public void IntroFinish()
	{
		// The positions of fruit1 to fruit8 are saved once the intro ends, so they can be put back
		// later.
		for (int i = 1; i <= 8; i++)
		{
			GameObject gameObject = GameObject.Find("bgPanel").FindGameObjectByNameInAllChildren("fruit" + i);
			DataManagerShortcuts.SaveCurrentPosition(gameObject);
		}
		NpcWantLayer.ShowNpcWant();
		GameObject gameObject2 = GameObject.Find("PBase");
		P925Jam component = gameObject2.GetComponent<P925Jam>();
		// Touch is enabled only once the intro animation has finished.
		component.SetSceneTouchEnable(true);
	}

	public void JamFinish()
	{
		GameObject gameObject = GameObject.Find("PBase");
		P925Jam component = gameObject.GetComponent<P925Jam>();
		float interval = component.PlayCorrectBigParticle();
		component.GoToNextStepDelay(interval);
		Common.StopSoundEffect("P006:sfx_10");
		Common.StopSoundEffect("P006:sfx_13");
	}
}
