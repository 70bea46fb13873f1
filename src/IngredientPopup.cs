/*
 * A recipe ingredient popup. SuperAwake wires the child named close to a close handler. InitRecipe
 * blacks out the cake sprite and masks a recipe label when the recipe is locked. ShowDialog plays
 * a sound before showing the popup.
 */
using UnityEngine;

public class IngredientPopup : PopupBoxBase
{
	protected override void SuperAwake()
	{
		base.SuperAwake();

		GameObject closeGo = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "close");
		closeGo.AddComponent<NGUIEventDelegate>().OnSingleClick += OnCloseClick;
  }

  public void InitRecipe(bool isUnlock) {
		// An unlocked recipe leaves the prefab's sprite and labels untouched.
		if (!isUnlock) {
      UISprite cake = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "cake").GetComponent<UISprite>();
      cake.color = Color.black;
      UILabel[] labels = gameObject.transform.GetComponentsInChildren<UILabel>();
      foreach (var label in labels) {
        if (label.name.StartsWith("@recipe")) {
          label.text = "???";
          // Only the first label whose name starts with @recipe is masked; the break stops any
          // later matches.
          break;
        }
      }
    }
  }

  public void ShowDialog() {
    Common.PlaySoundEffect("P101:sfx_26");
    Show();
  }

	private void OnCloseClick(NGUIEventDelegate sender)
	{
		GameObject layerObj = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "layer");

		layerObj.GetComponent<Animator>().Play("IngredientOut");
		Common.PlaySoundEffect("P101:sfx_26");

    Hide(null, true);
	}
}
