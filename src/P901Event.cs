/*
 * Animation event receivers for page 901 find the P901SepareteEgg component on the StepBase object
 * and start the matching finger tip, drop tip or next step. Several handlers first check that a
 * named state is current on layer 0 of the bgPanel animator. Some handlers also save object
 * positions through DataManagerShortcuts. Each handler does its lookups by object name on every
 * call, so these objects must exist under those names when the event fires.
 */
using UnityEngine;

public class P901Event : MonoBehaviour
{
    public void Blender1InFinish()
    {
        var animator = GameObject.Find("bgPanel").GetComponent<Animator>();
        // Acting only while Blender1In is the current state means a call made while another state
        // plays does nothing.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Blender1In"))
        {
            var go = GameObject.Find("bgPanel/blender1Layer").FindGameObjectByNameInAllChildren("blender1");
            // The blender's position is saved and the progress bar under Screen_Top is shown
            // before the finger tip starts.
            DataManagerShortcuts.SaveCurrentPosition(go);

            var progress = GameObject.Find("UI Root/Screen_Top").FindGameObjectByNameInAllChildren("BlenderPogress");
            progress.SetActive(true);

            var stepBase = GameObject.Find("StepBase");
            var separteEgg = stepBase.GetComponent<P901SepareteEgg>();
            separteEgg.PlayBlender1FingerTip();
        }
    }

    public void Blender2InFinish()
    {
        var animator = GameObject.Find("bgPanel").GetComponent<Animator>();
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Blender2In"))
        {
            var stepBase = GameObject.Find("StepBase");
            var separteEgg = stepBase.GetComponent<P901SepareteEgg>();
            separteEgg.PlayBlender2FingerClickTip();
        }
    }

    public void EggInFinish()
    {
        var stepBase = GameObject.Find("StepBase");
        var separteEgg = stepBase.GetComponent<P901SepareteEgg>();
        // Unlike the blender and flour handlers there is no state check here, so every call starts
        // the egg tip.
        separteEgg.PlayEggFingerTip();
    }

    public void FlourInFinish()
    {
        var animator = GameObject.Find("bgPanel").GetComponent<Animator>();
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("FlourDishIn"))
        {
            var stepBase = GameObject.Find("StepBase");
            var separteEgg = stepBase.GetComponent<P901SepareteEgg>();
            separteEgg.PlayDropFlourFingerTip();
            // Flour, egg cup and sugar positions are saved right after the drop-flour tip starts,
            // while the FlourDishIn state is current.
            DataManagerShortcuts.SaveCurrentPosition(separteEgg.mFlourGo);
            DataManagerShortcuts.SaveCurrentPosition(separteEgg.mEggCupGo);
            DataManagerShortcuts.SaveCurrentPosition(separteEgg.mSugarGo);
        }

    }

    public void ColorFlourInFinish()
    {
        var animator = GameObject.Find("bgPanel").GetComponent<Animator>();
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("ColorFlourIn"))
        {
            var stepBase = GameObject.Find("StepBase");
            var separteEgg = stepBase.GetComponent<P901SepareteEgg>();
            //展示动画部分
            separteEgg.PlayDropColorFlourTip();
        }
    }

    public void ColorFlourOutFinish()
    {
        var stepBase = GameObject.Find("StepBase");
        var separteEgg = stepBase.GetComponent<P901SepareteEgg>();
        // Once the colored flour has left, the step ends through the component's GoToNextStep.
        separteEgg.GoToNextStep();
    }

    public void FlourDishIn()
    {
        // This only plays the move-in sound and does not touch the step component.
        Common.PlaySoundEffect("Common:movein");
    }
}
