/*
 * Scene controller for page P001; it only reports that page number to GameBase.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class P001Scene : GameBase
{
	protected override PageNumber GetPageNum()
	{
		return PageNumber.P001;
	}
}
