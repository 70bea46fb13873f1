/*
 * Receives animation events and forwards them to the P915MakeDoll on the PBase object, which it
 * looks up again on every call.
 */
using UnityEngine;

public class P915Event : MonoBehaviour {

    public void ChangeTab() {        
        GameObject p915Go = GameObject.Find ("PBase");
        P915MakeDoll p915MakeDoll = p915Go.GetComponent <P915MakeDoll> ();
        p915MakeDoll.ChangeTab ();
    }
	
    public void UI2InStart() {
        GameObject p915Go = GameObject.Find ("PBase");
        P915MakeDoll p915MakeDoll = p915Go.GetComponent <P915MakeDoll> ();
        p915MakeDoll.UI2InStart ();
        p915MakeDoll.ShowNextBtn ();
    }
}
