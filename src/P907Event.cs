/*
 * Handlers that sequence the drop line. When the line arrives, the current layer's move animation
 * starts and taps are enabled. When it leaves, the next cake loads and the line returns, stopping
 * after layer 3.
 */
using UnityEngine;

public class P907Event : MonoBehaviour {
  P907FoldCake p907Script;
  Animator bgAnimator;
	// Use this for initialization
	void Awake () {
    p907Script = GameObject.Find("PBase").GetComponent<P907FoldCake>();
    bgAnimator = GameObject.Find("bgPanel").GetComponent<Animator>();
	}

  public void LineInStart() {
     Common.PlaySoundEffect("P001:sfx_21",0.5f);
  }

  public void LineInFinish() {
    bgAnimator.Play("MoveLine"+p907Script.currentCakeLayerNo);
    p907Script.CanScreenTouch(true);
  }

  public void LineOutFinish() {
    if (p907Script.currentCakeLayerNo == 3) {
    }else{
      p907Script.currentCakeLayerNo++;
      p907Script.LoadCake(p907Script.currentCakeLayerNo);
      bgAnimator.Play("LineIn");
    }
  }
}
