/*
 * Starts the drag hint on P926Forming, found on the PBase object.
 */
using UnityEngine;

public class P926Event : MonoBehaviour
{
    public void BowlInFinish()
    {
        P926Forming pP926Forming = GameObject.Find("PBase").GetComponent<P926Forming>();
        pP926Forming.PlayFingerMoveTip();
    }
}
