/*
 * Base component for Spine NPCs. Awake ensures a SpineChangeSlot component exists, and Start has
 * the subclass apply clothing through LoadCloth. A static list built once in the static
 * constructor maps the ModelName enum to lowercase resource names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class NpcBase : MonoBehaviour
{
	public enum ModelName
	{
		None,
		Alien,
		Boy,
		Dragon,
		Primitive,
		Vampire,
		Wolf,
		Zombie,
		Candy
	}

	/// <summary>
	/// This list is indexed by the ModelName integer value, so its order must match the enum. None
	/// maps to the empty entry at index 0.
	/// </summary>
	private static List<string> modelNameStrList;

	public ModelName modelName;

	private int preRenderQueue;

	public int renderQueue;

	protected string clothFileName;

	protected SpineChangeSlot changeScript;

	#region 初始化相关
	protected abstract void LoadCloth();

	protected virtual void Awake()
	{
		changeScript = GetComponent<SpineChangeSlot>();
		if (!changeScript)
		{
			changeScript = gameObject.AddComponent<SpineChangeSlot>();
		}
	}

	void Start()
	{
		LoadCloth();
		StartCoroutine(LateStart(1));
	}

	IEnumerator LateStart(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
	}
	#endregion

	#region  获取模型名
	public ModelName GetModelName()
	{
		return modelName;
	}

	public string GetModelNameStr()
	{
		return modelNameStrList[(int)modelName];
	}

	public static string GetModelNameStr(ModelName modelName)
	{
		return modelNameStrList[(int)modelName];
	}

	public string GetModelNameUpperStr()
	{
		// Capitalizes only the first letter. For example, Wolf looks up "wolf" and returns "Wolf".
		return modelNameStrList[(int)modelName].Substring(0, 1).ToUpper() + modelNameStrList[(int)modelName].Substring(1);
	}

	public static string GetModelNameUpperStr(ModelName modelName)
	{
		return modelNameStrList[(int)modelName].Substring(0, 1).ToUpper() + modelNameStrList[(int)modelName].Substring(1);
	}
	#endregion

	static NpcBase (){
		var list = new List<string> ();
		list.Add (string.Empty);
		list.Add ("alien");
		list.Add ("boy");
		list.Add ("dragon");
		list.Add ("primitive");
		list.Add ("vampire");
		list.Add ("wolf");
		list.Add ("zombie");
		list.Add ("candy");
		modelNameStrList = list;
	}
}
