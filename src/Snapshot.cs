/*
 * Handles clicks on the snapshot popup's buttons by the name of the button that fired. It shares,
 * emails or saves the last screenshot, or raises OnClickClose so a listener can dismiss the popup.
 */
using UnityEngine;

public class Snapshot : MonoBehaviour {
	public delegate void EventClose();
	public event EventClose OnClickClose;
	
	private void OnSnapshotButtonClick() {
		// The branch is chosen by the clicked button's name. A name that matches no branch is
		// ignored, so renaming a button in the prefab silently turns it off.
		string currentButtonName = UIButton.current.name;
		if(currentButtonName == "ButtonShare") {
			Common.PlaySoundEffect("Common:button");
			WJUtils.UmengEvent("photoshare", new string[] {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name});
			WJUtils.SharePhoto(WJUtils.SaveLastScreenshot(false), string.Empty, "YOUR_FACEBOOK_APP_ID");
		}
		else if(currentButtonName == "ButtonEmail") {
			Common.PlaySoundEffect("Common:button");
			WJUtils.UmengEvent("photoemail", new string[] {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name});
			WJUtils.SendEMail("|Candy's Cake Shop!|Look at the best app for you!\n\nIt's the funnest Kids game.\n\nHere is a link to Candy's Cake Shop in the App Store: https://play.google.com/store/apps/details?id=com.torvilor.CandyCakeShop|" + WJUtils.SaveLastScreenshot(false));
		}
		else if(currentButtonName == "ButtonPhotos") {
			Common.PlaySoundEffect("Common:button");
			WJUtils.UmengEvent("photosave", new string[] {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name});
			WJUtils.SaveLastScreenshotToSystemAlbum("CandyCakeShop");
		}
		else if(currentButtonName == "ButtonClose") {
			Common.PlaySoundEffect("Common:close");
		    // The close event is raised only when a listener is attached; with none, clicking
		    // close just plays the close sound.
		    if (OnClickClose != null) {
		        OnClickClose();
		    }
		}
	}
}
