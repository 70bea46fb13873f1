/*
 * Builds a rotate/scale handle around a target item on the poster page, under "bgPanel". When a
 * drag ends with the target's position outside the "photobg" collider, the handle removes itself.
 * What Remove then does to the target depends on the page's current step. In the Cake step it
 * hides the cake, clears the selection markers and hides Next. In the Paste step it destroys the
 * paster, and in the other steps only the handle goes.
 */
using UnityEngine;

public class P009RotateAndScaleBox : RotateScaleBox
{
    P009Paster p009Script;
    /// <summary>
    /// Loads the box prefab under bgPanel and points it at the target. With manageDepth, the
    /// target's widget gets the next depth among its siblings.
    /// </summary>
    public static P009RotateAndScaleBox CreateP009RotateScaleBox(GameObject targetGameObject, bool manageDepth = false)
    {
        GameObject go = NGUITools.AddChild(GameObject.Find("bgPanel"), Resources.Load("UI/Game/P009_Poster/Perfabs/P009RotateScaleBox") as GameObject);
        P009RotateAndScaleBox rotateBox = go.GetComponent<P009RotateAndScaleBox>();
        rotateBox.targetGo = targetGameObject;
        if (manageDepth)
        {
            int nextDepth = NGUITools.CalculateNextDepth(targetGameObject.transform.parent.gameObject);
            targetGameObject.GetComponent<UIWidget>().depth = nextDepth;
            targetGameObject.GetComponent<UIWidget>().MarkAsChanged();
        }
        return rotateBox;
    }

    protected override void Start()
    {
        base.Start();
        P009RotateAndScaleBox script = gameObject.GetComponent<P009RotateAndScaleBox>();
        script.OnMoveEnd += P009MoveEnd;
        // Gets the page controller from the object named "PBase". Remove reads its current step.
        p009Script = GameObject.Find("PBase").GetComponent<P009Paster>();
    }
    private void P009MoveEnd(RotateScaleBox script)
    {
        bool bRemove = false;
        BoxCollider2D photoCollide = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel"), "photobg").GetComponent<BoxCollider2D>(); 
        if (photoCollide && photoCollide.OverlapPoint(targetGo.transform.position))
        {
            bRemove = true;
        }
        if (!bRemove)
        {
            Remove();
        }
    }
    /// <summary>
    /// The handle is destroyed first, and then the target is handled according to the page's
    /// current step.
    /// </summary>
    public override void Remove()
    {
        UISprite curSp = targetGo.GetComponent<UISprite>();
        Destroy(gameObject);

        switch (p009Script.mCurrentStep)
        {
            case P009Paster.P009Step.Bg:
                break;
            case P009Paster.P009Step.Cake:
                targetGo.SetActive(false);
                p009Script.SetCorrect(WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("bgPanel/Screen_Right/cakeLayer"), "scroll"), null);
                p009Script.HideNextBtn();
                break;
            case P009Paster.P009Step.Frame:
                break;
            case P009Paster.P009Step.Paste:
                Destroy(targetGo);
                break;
            case P009Paster.P009Step.Particle:
                break;
        }
    }
}
