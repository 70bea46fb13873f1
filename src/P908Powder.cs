/*
 * A powder-decorating sub-step. The next button is offered one second after the step starts. On
 * finish, the bottles animate out before the next step shows, and every
 * PowderBottles.m_PowderInfoList entry is copied into p908_powderInfoList.
 */
using UnityEngine;
using DG.Tweening;
public class P908Powder : SubStepBase
{
  protected override void Start()
  {
    base.Start();
  }

  protected override PageNumber GetPageNum()
  {
    return PageNumber.P908;
  }

  public override void StepStart()
  {
    Invoke("ShowNextButton", 1);
  }


  public override void StepFinishStart(){
    PowderBottles powderBottlesScript = transform.GetComponent<PowderBottles>();
    powderBottlesScript.AnimationOut(() => {
      pbaseScript.ShowNextStep();
    });

    // This copy runs at once, before the out animation's callback fires.
    for (int i = 0; i < powderBottlesScript.m_PowderInfoList.Count; i++) {
      GameManager.PowderInfo info = new GameManager.PowderInfo()
      {
        spriteName = powderBottlesScript.m_PowderInfoList[i].spriteName,
        localPosition = powderBottlesScript.m_PowderInfoList[i].localPosition,
        localRotation = powderBottlesScript.m_PowderInfoList[i].localRotation,
        localScale = powderBottlesScript.m_PowderInfoList[i].localScale,
        depth = powderBottlesScript.m_PowderInfoList[i].depth
      };

      Singleton<GameManager>.Instance.GetCurrentMiniGameInfo().p908_powderInfoList.Add(info);
    }
  }
}
