/*
 * Handlers that advance P906SpreadCake. After a cake enters, layer 1 first brings in the cream UI
 * before touch is enabled. After a cake leaves, the next layer is shown until layer 3, which ends
 * the step.
 */
using UnityEngine;

public class P906Event : MonoBehaviour {
  P906SpreadCake p906Script;
  Animator uiAnimator;
  Animator bgAnimator;

	void Start () {
    p906Script = GameObject.Find("PBase").GetComponent<P906SpreadCake>();
    GameObject uiLayer = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"),"creamUILayer");
    uiAnimator = uiLayer.GetComponent<Animator>();
    bgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();

  }

  public void CakeInFinish() {
    if (p906Script.mCurrentCakeLayer == 1) {
      uiAnimator.Play("creamUIIn");
    }else{
      p906Script.CanTouch(true);
      p906Script.PlayFingerMoveTip();
    }
  }

  public void CakeOutFinish() {
    if (p906Script.mCurrentCakeLayer != 3) {      
      p906Script.ShowCake();
    }else{
      p906Script.GoToNextStepDelay(0);
    }
  }

  public void CreamUiInFinish() {
    p906Script.CanTouch(true);
    p906Script.PlayFingerMoveTip();
  }
}
