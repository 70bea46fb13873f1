/*
 * Runs a test page that wires two buttons found by name under "UI Root". One replaces the shown
 * NPC with a random prefab from Resources. The other asks that NPC's NpcModel to change clothes at
 * random. Either button is skipped if it is missing.
 */
using UnityEngine;

public class TestNpc : PBase {

    public GameObject currentModel;

	// Use this for initialization
	void Start () {
        var goChange = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "changeNpc");
        if (goChange)
        {
            var goChangeSelect = goChange.AddComponent<NGUIEventDelegate>();
            goChangeSelect.OnSingleClick += OnSingleClickChangeNpc;
        }

		goChange = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("UI Root"), "changeCloth");
		if (goChange)
		{
			var goChangeSelect = goChange.AddComponent<NGUIEventDelegate>();
			goChangeSelect.OnSingleClick += OnSingleClickChangeCloth;
		}

        SetSceneTouchEnable(true);
	}

    private void OnSingleClickChangeCloth(NGUIEventDelegate sender)
    {
        if (currentModel)
        {
            // Needs an NpcModel on the spawned prefab; with no model shown, the click does
            // nothing.
            currentModel.GetComponent<NpcModel>().TestRandomChange();
        }
    }



    private void OnSingleClickChangeNpc(NGUIEventDelegate sender)
    {
        if (currentModel != null)
        {
            Destroy(currentModel);
        }

        // The upper bound Candy is exclusive, so that model never appears here.
        var str = NpcBase.GetModelNameStr((NpcBase.ModelName)Random.Range((int)NpcBase.ModelName.Alien, (int)NpcBase.ModelName.Candy));
        // For example, a name "X" loads Resources "Spine/npc/Perfabs/X" and adds it under the
        // object named "Panel".
        currentModel = NGUITools.AddChild(GameObject.Find("Panel"), Resources.Load("Spine/npc/Perfabs/" + str) as GameObject);
        currentModel.transform.localScale = Vector3.one * 100f;
        currentModel.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    // Update is called once per frame
    void Update () {
	
	}

    protected override PageNumber GetPageNum()
    {
        // Always reports P001 as this page's number.
        return PageNumber.P001;
    }
}
