/*
 * Scene controller for page P005. Each override defers to GameBase unchanged, so behavior comes
 * from the base plus the page number.
 */
using UnityEngine;

public class P005Scene : GameBase
{
	protected override void SuperAwake()
	{
		base.SuperAwake();
	}

	protected override void SuperStart()
	{
		base.SuperStart();
	}

	protected override void OnFinishLoading()
	{
		base.OnFinishLoading();
	}

	protected override void SuperDestroy()
	{
		base.SuperDestroy();
	}

	protected override PageNumber GetPageNum()
	{
		return PageNumber.P005;
	}
}
