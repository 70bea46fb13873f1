/*
 * Chains the bowl sequence through animation events: "BowlInFinish" plays the bowl's Spine
 * animation once, then starts "BowlPour1" with that animation looping; "Pour1Finish" starts
 * "BowlPour2"; "Pour2Finish" plays "CoverIn"; "CoverInFinish" calls P912.GotoNextScene. Spine
 * names take the color then the variant, so color 1 with variant 2 gives "aniIdle12".
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

public class AnimationEventCallback_P912_Scene : MonoBehaviour
{
	public Animator m_SceneAnimator;

	public Animator m_ScrollViewAnimator;

	public P912 m_P912;

	private void Callback(string eventName)
	{
		if (eventName == "BowlInFinish")
		{
			TrackEntry trackEntry = m_P912.m_BowlSkAnimation.state.SetAnimation(0, string.Format("aniIdle{0}{1}", m_P912.m_CakeColorNumber, 2), false);
			// Pouring waits for the one-shot animation to complete instead of starting at once.
			trackEntry.Complete += delegate
			{
				m_SceneAnimator.Play("BowlPour1", 0, 0f);
				m_P912.m_BowlSkAnimation.state.SetAnimation(0, string.Format("aniIdle{0}{1}", m_P912.m_CakeColorNumber, 2), true);
			};
		}
		else if (eventName == "Pour1Finish")
		{
			m_SceneAnimator.Play("BowlPour2", 0, 0f);
		}
		else if (eventName == "Pour2Finish")
		{
			HfAnimationUtils.PlayAnimatorAnimation(m_SceneAnimator, "CoverIn", delegate
			{
				Common.PlaySoundEffect("P002:sfx_03");
			});
		}
		else if (eventName == "BowlRecover")
		{
			// Variant 3 is the same pose that P912 sets up at start.
			m_P912.m_BowlSkAnimation.state.SetAnimation(0, string.Format("aniIdle{0}{1}", m_P912.m_CakeColorNumber, 3), false);
		}
		else if (eventName == "CoverInFinish")
		{
			m_P912.GotoNextScene();
		}
		else if (eventName == "Voice")
		{
			Common.PlaySoundEffect("P002:sfx_02");
		}
	}
}
