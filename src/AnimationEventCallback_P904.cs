/*
 * Reacts to animation event names: the two finish events turn touch back on for the bowl, and the
 * mold-out event swaps the mold, plays mold-in, then shows a finger hint between two scene
 * markers.
 */
using UnityEngine;

public class AnimationEventCallback_P904 : MonoBehaviour
{
    public GameObject m_Bowl;//用来开启盘子的触摸
    public P904 m_904;
    public Animator m_SceneAnimator;

    public void Callback(string eventName)
    {
        if (eventName == "StepInFinish")
        {
            m_Bowl.SaveUserData("CanTouch", true);
        }
        if (eventName == "MoldInFinish")
        {
            m_Bowl.SaveUserData("CanTouch", true);
        }
        if (eventName == "MoldOutFinish")
        {
            m_904.ChangeMold();
            m_SceneAnimator.PlayAnimatorAnimation("MoldIn", () =>
            {
                m_904.m_FingerSp.ShowMoveHint(GameObject.Find("hintStartPos").transform.position, GameObject.Find("hintEndPos").transform.position, 5f, true, 5f);
            });
            Common.PlaySoundEffect("P001:sfx_12");
        }
    }
}
