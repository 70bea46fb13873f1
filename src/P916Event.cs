/*
 * Receives animation events for the next page and forwards them to the P916StirMaterial on the
 * PBase object, looking both up again on every call. The two blender handlers act only when
 * bgPanel's layer-0 state has the matching name. The flour handler saves the four ingredients'
 * positions, and the blender-out handler advances the step.
 */
using UnityEngine;

public class P916Event : MonoBehaviour {

    public void Blender1InFinish() {
        Animator bgPanel = GameObject.Find ("bgPanel").GetComponent<Animator> ();
        // The first blender's world position is saved and the progress bar is shown before the
        // finger tip plays.
        if (bgPanel.GetCurrentAnimatorStateInfo (0).IsName ("Blender1In")) {
            GameObject blender = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("bgPanel/blender1Layer"), "blender1");
            DataManagerShortcuts.SaveCurrentPosition (blender);
            GameObject process = WJUtils.FindGameObjectByNameInAllChildren (GameObject.Find ("UI Root/Screen_Top"), "BlenderPogress");
            process.SetActive (true);
            GameObject p916Go = GameObject.Find ("PBase");
            P916StirMaterial p916Script = p916Go.GetComponent <P916StirMaterial> ();
            p916Script.PlayBlender1FingerTip ();
        }
    }

    public void Blender2InFinish()
    {
        Animator bgPanel = GameObject.Find ("bgPanel").GetComponent<Animator> ();
        // Only the Blender2In state triggers the click tip.
        if (bgPanel.GetCurrentAnimatorStateInfo (0).IsName ("Blender2In"))
        {
            GameObject p916Go = GameObject.Find ("PBase");
            P916StirMaterial p916Script = p916Go.GetComponent <P916StirMaterial> ();
            p916Script.PlayBlender2FingerClickTip ();
        }
    }

    public void FlourInFinish()
    {
        Animator bgPanel = GameObject.Find ("bgPanel").GetComponent<Animator> ();
        GameObject p916Go = GameObject.Find ("PBase");
        P916StirMaterial p916Script = p916Go.GetComponent <P916StirMaterial> ();
        p916Script.PlayDropFlourFingerTip ();

        // The egg, flour, milk and sugar positions are saved once their entry animation has
        // finished.
        DataManagerShortcuts.SaveCurrentPosition (p916Script.mEggGo);
        DataManagerShortcuts.SaveCurrentPosition (p916Script.mFlourGo);
        DataManagerShortcuts.SaveCurrentPosition (p916Script.mMilkGo);
        DataManagerShortcuts.SaveCurrentPosition (p916Script.mSugarGo);
    }

    public void ColorFlourInFinish()
    {
        Animator bgPanel = GameObject.Find ("bgPanel").GetComponent<Animator> ();
        GameObject p916Go = GameObject.Find ("PBase");
        P916StirMaterial p916Script = p916Go.GetComponent <P916StirMaterial> ();
        p916Script.PlayDropColorFlourTip ();
    }


    /// <summary>
    /// Moves on to the next step when the blender exit animation finishes.
    /// </summary>
    public void BlenderOutFinish()
    {
        GameObject p916Go = GameObject.Find ("PBase");
        P916StirMaterial p916Script = p916Go.GetComponent <P916StirMaterial> ();
        p916Script.GoToNextStep ();
    }

    public void ShelfInStart()
    {
        Common.PlaySoundEffect ("P005:sfx_05");
        Common.PlaySoundEffect ("Candy:p003_vo04");
    }

    public void ShelfOutStart()
    {
            
    }
}
