/*
 * Each call looks up the P921Inject component on the "PBase" object and forwards to it, or only
 * plays a sound.
 */
using UnityEngine;

public class P921Event : MonoBehaviour
{
    public void InjectInFinish()
    {
        P921Inject injectScript = GameObject.Find("PBase").GetComponent<P921Inject>();
        injectScript.CanTouch(true);
        injectScript.PlayFingerClickTip();
    }

    public void ResetInject()
    {
        P921Inject injectScript = GameObject.Find("PBase").GetComponent<P921Inject>();
        injectScript.ResetInjectStatus();
    }

    public void InjectInStart()
    {
        Common.PlaySoundEffect("P005:sfx_06");
    }
}
