/*
 * Completes a category switch on the costume page by committing tempCurrentType as currentType,
 * refreshing icons and ticks, and playing the open sound.
 */
using UnityEngine;
using DG.Tweening;

public class P031Event : MonoBehaviour
{
    public void OnFrameCloseEnd()
    {
        GameObject pbase = GameObject.Find("PBase");
        P031Costume p031Script = pbase.GetComponent<P031Costume>();
        p031Script.currentType = p031Script.tempCurrentType;
        p031Script.ChangeIconSprite(p031Script.tempCurrentType);
        p031Script.tempCurrentType = string.Empty;
        p031Script.SetCorrect();

        Common.PlaySoundEffect("Common:menuin_02");
    }
}
