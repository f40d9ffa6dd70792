/*
 * Drives a purchase overlay: ShowProcessing activates it with the animation and processing label,
 * ShowIapMessage swaps those for an upper-cased message without activating the root, and
 * CloseMessage hides the whole object.
 */
using UnityEngine;

public class IapProcessing : MonoBehaviour {

	#region Cached Variables

	[SerializeField] private UILabel _purchaseMessage;
	[SerializeField] private UILabel _processingLabel;
	[SerializeField] private GameObject _processAnimation;

	#endregion

	#region Interface

	public void ShowProcessing() {
		gameObject.SetActive(true);
		_processAnimation.SetActive(true);
		_processingLabel.gameObject.SetActive(true);
		_purchaseMessage.gameObject.SetActive(false);
	}

	public void ShowIapMessage(string message) {
		_processAnimation.SetActive(false);
		_processingLabel.gameObject.SetActive(false);
		_purchaseMessage.gameObject.SetActive(true);
		_purchaseMessage.text = message.ToUpper();
	}

	public void CloseMessage() {
		gameObject.SetActive(false);
	}

	#endregion
}
