/*
 * Attaches a rotate/scale box, loaded as a prefab from Resources, to a placed decoration and
 * raises the decoration's draw depth. When the box reports a move end with none of the target's
 * sprite corners over P909Deco's deco colliders, it calls the inherited Remove.
 */
using UnityEngine;

public class P909RotateAndScaleBox : RotateScaleBox
{
	P909Deco p909Script;
	/**
	 * 在这个方法里更改，以使正常的静态方法那里能够得到值
	 */
	public static P909RotateAndScaleBox CreateP909RotateScaleBox(GameObject targetGameObject)
	{
		// The box goes under the target's grandparent, next to the deco layer, rather than inside
		// it. RemoveRotateScaleBox searches that same level.
		GameObject boxObj = NGUITools.AddChild(targetGameObject.transform.parent.parent.
		                                       gameObject, 
		                                       Resources.Load("UI/Game/CakegameStep/P909_Deco/Prefabs/P909RotateScaleBox") as GameObject);
		P909RotateAndScaleBox scalePoint = boxObj.GetComponent<P909RotateAndScaleBox>();
		scalePoint.targetGo = targetGameObject;

		// Change parent gameobject depth after drag
		int depth = NGUITools.CalculateNextDepth(targetGameObject.transform.parent.gameObject);
		// CalculateNextDepth gives a depth above the widgets already under the parent, so the
		// decoration just handled draws on top.
		targetGameObject.GetComponent<UIWidget>().depth = depth;
		targetGameObject.GetComponent<UIWidget>().MarkAsChanged();

		return scalePoint;
	}

	protected override void Start()
	{
		base.Start();
		P909RotateAndScaleBox p909RotateBox = this.gameObject.GetComponent<P909RotateAndScaleBox>();
		// The box listens to its own OnMoveEnd event.
		p909RotateBox.OnMoveEnd += P909MoveEnd;
		p909Script = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "P909_DecoLayer").GetComponent<P909Deco>();
	}

	//出界处理
	private void P909MoveEnd(RotateScaleBox script)
	{
		// Uses the same four-corner test as the drop code; one corner inside any collider is
		// enough to keep the item.
		Vector3[] corners = this.targetGo.GetComponent<UISprite>().worldCorners;
		bool isInDecoPanel = false;
		foreach (Collider2D item in p909Script.mCanDecoColliderList)
		{
			if(item)
			{
				if (item.OverlapPoint(corners[0]) == true ||
					item.OverlapPoint(corners[1]) == true ||
					item.OverlapPoint(corners[2]) == true ||
					item.OverlapPoint(corners[3]) == true)
					isInDecoPanel = true;
			}
		}
		
		//不在里面的话就销毁掉。
		if (isInDecoPanel == false)
		{
			// Called only when all four corners are outside every non-null collider in the list.
			this.Remove();
		}
	}
}
