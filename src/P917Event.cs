/*
 * CreamUiInFinish re-enables scene touch on the shared P917SpreadDollCake step and starts its
 * finger hint; Start must find that step first.
 */
using UnityEngine;

public class P917Event : MonoBehaviour
{
    private P917SpreadDollCake p917Script;
    private Animator uiAnimator;
    private Animator bgAnimator;

    private void Start()
    {
        p917Script = GameObject.Find("PBase").GetComponent<P917SpreadDollCake>();
    }

    public void CreamUiInFinish()
    {
        p917Script.SetSceneTouchEnable(true);
        p917Script.PlayFingerMoveTip();
    }
}
