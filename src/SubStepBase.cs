/*
 * Base for sub-step behaviours: Start stores the GameBase found on PBase and then calls StepStart;
 * ShowNextButton forwards to that GameBase, so it needs Start to have run.
 */
using UnityEngine;
using DG.Tweening;

public abstract class SubStepBase : MonoBehaviour {
    protected GameBase pbaseScript;
    protected abstract PageNumber GetPageNum();

    protected virtual void Start(){
        pbaseScript = GameObject.Find("PBase").GetComponent<GameBase>();
        StepStart();
    }
	public virtual void StepStart(){}
    public virtual void StepFinishStart(){}
    protected virtual void StepFinishCallBack(){}

    public void ShowNextButton()
    {
        pbaseScript.ShowNextBtn();
    }
}
