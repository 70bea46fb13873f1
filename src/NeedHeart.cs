/*
 * Spawns small notice popups under the centre screen anchor, one for missing hearts and one for
 * missing level, and names each instance. NeedHeartInFinish destroys the popup's own object.
 */
using UnityEngine;
using System;

public class NeedHeart : MonoBehaviour
{

    public static void LoadNeedHeartLayer()
    {
        GameObject go = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/SmallNotice_Needheart", GameObject.Find("UI Root/Screen_Center"), true);
        go.name = "SmallNotice_Needheart";

        Common.PlaySoundEffect("Candy:needheart");
    }

    public static void LoadNeedLevelLayer()
    {
        GameObject go = Common.InstantiateDump("UI/Game/P101_MainUI/Prefabs/SmallNotice_Needlevel", GameObject.Find("UI Root/Screen_Center"), true);
        go.name = "SmallNotice_Needlevel";
    }

    public void NeedHeartInFinish()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
