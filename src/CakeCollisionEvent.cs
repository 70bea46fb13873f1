/*
 * Reacts to a dropped cake's 2D collisions. Hitting edgeGround flags and fades out any cake whose
 * name does not end in 1. Touching another DropCreamCake only plays a sound. P907FoldCake reads
 * mIsDestory to stop tracking flagged cakes.
 */
using UnityEngine;

public class CakeCollisionEvent : MonoBehaviour {
[HideInInspector]
public bool mIsDestory;
bool mIsNeedDestory;
	void Start () {
    mIsNeedDestory = false;
    mIsDestory = false;
	}

  void OnCollisionEnter2D(Collision2D collision){
    Debug.Log(collision);
    if (collision.gameObject.name == "edgeGround") {
      if (gameObject.name.Substring(gameObject.name.Length-1) != "1") {
        mIsNeedDestory = true;
        mIsDestory = true;
        Common.PlaySoundEffect("P001:sfx_23");
      }else{
        Common.PlaySoundEffect("P001:sfx_28");
      }
    }else if (collision.gameObject.name.StartsWith("DropCreamCake")) {
      Common.PlaySoundEffect("P001:sfx_28");
    }
  }

  void LateUpdate(){
    if (mIsNeedDestory) {
      WJNGUITools.FadeOutChildren(gameObject,0.5f,true,true);
      mIsNeedDestory = false;
    }
  }
}
