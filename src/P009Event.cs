/*
 * Animation event handlers: an intro's end restores scene touch, and its start resets the scroll
 * view and plays sounds chosen by the playing state.
 */
using UnityEngine;

public class P009Event : MonoBehaviour
{
    private P009Paster p009Script;

    void Awake()
    {
        p009Script = GameObject.Find("PBase").GetComponent<P009Paster>();
    }

    void AniInFinish()
    {
        p009Script.SetSceneTouchEnable(true);
    }

    void AniInStart()
    {
        p009Script.ScrollViewToBegin();
        Common.PlaySoundEffect("P009:sfx_01");
        Animator animator = GetComponent<Animator>();
        // The voice line depends on the name of layer 0's current state.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("frameOut"))
        {
            Common.PlaySoundEffect("Candy:p009_vo02");
        }
        else if (animator.GetCurrentAnimatorStateInfo(0).IsName("cakeOut"))
        {
            Common.PlaySoundEffect("Candy:p009_vo03");
        }
    }

    void AniOutStart()
    {
    }
}
