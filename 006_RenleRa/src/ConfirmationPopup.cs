/*
 * Shows a message and keeps two callbacks from Init; the Confirm or Dismiss button runs the
 * matching callback and then hides the popup, so Init must run first to set both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopup : MonoBehaviour
{
	public Text messageText;

	private System.Action confirmAction;
	private System.Action cancelAction;

	public void Init(string message, System.Action confirmAction, System.Action cancelAction)
	{
		messageText.text = message;
		this.confirmAction = confirmAction;
		this.cancelAction = cancelAction;
		gameObject.SetActive(true);
	}

	// Hook up to Dismiss button
	public void Dismiss()
	{
		cancelAction();
		gameObject.SetActive(false);
	}

	// Hook up to Confirm button
	public void Confirm()
	{
		confirmAction();
		gameObject.SetActive(false);
	}
}
