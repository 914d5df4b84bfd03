/*
 * Shows a status message with an optional OK button and defers every on-screen change to Update.
 * The Init variants and Change only store the message, flags and callback; Update applies a
 * pending message once, reveals the pane when not connecting, and on Dismiss hides everything
 * before running the callback. A connecting popup keeps the pane hidden while the wait circle
 * runs, until Change or an Init clears isConnecting.
 */
using System; 
using UnityEngine; 
using UnityEngine.UI;

public class ServerStatusPopup : MonoBehaviour {

    public Text               statusText;
    public Text               okText;
    public GameObject         buttonRow;
    public GameObject         popupPane;
    public GUI2TransitionManager             waitCircle;
    
    private string   newMessage;
    private bool     canDismiss;
    private bool     dismiss;
    private Action   dismissAction;
    private bool     isConnecting;
    
    public void InitConnecting()
    {
        newMessage      = PosTranslator.GetValue("GUI_MainMenu_Connecting");
        canDismiss      = false;
        okText.text     = PosTranslator.GetValue("GUI_MainMenu_OK");
        dismissAction   = null;
        isConnecting    = true;
        dismiss         = false;
        
        waitCircle.SetTransition("", true);
        // canDismiss is false here, so only the wait circle shows. isConnecting stops Update from
        // revealing the pane.
        popupPane.SetActive(canDismiss);
        gameObject.SetActive(true);
    }
    
    public void Init(string message, bool canDismiss)
    {
        newMessage      = message;
        this.canDismiss = canDismiss;
        okText.text     = PosTranslator.GetValue("GUI_MainMenu_OK");
        dismissAction   = null;
        isConnecting    = false;
        dismiss         = false;
        
        waitCircle.SetTransition("", false);
        // When canDismiss is false the pane starts hidden, but the next Update shows it because
        // isConnecting is false. canDismiss then only controls the button row.
        popupPane.SetActive(canDismiss);
        gameObject.SetActive(true);
    }

    public void Init(string message, bool canDismiss, string customOKText, Action dismissAction)
    {
        newMessage      = message;
        this.canDismiss = canDismiss;
        okText.text     = customOKText;
        this.dismissAction = dismissAction;
        isConnecting    = false;
        dismiss         = false;
        
        waitCircle.SetTransition("", false);
        popupPane.SetActive(canDismiss);
        gameObject.SetActive(true);
    }

	public void Change(string message, bool canDismiss)
    {
        // Change keeps the OK text and dismiss callback from the last Init. Clearing isConnecting
        // lets the next Update replace the wait circle with the pane.
        this.canDismiss = canDismiss;
        isConnecting    = false;
        newMessage      = message;
    }
    
    public void Dismiss()
    {
        dismiss = true;
    }

    public void Update ()
    {
        if(!popupPane.activeSelf && !isConnecting)
        {
            popupPane.SetActive(true);
            waitCircle.SetTransition("", false);            
        }
            
		if(newMessage != null)
        {
            statusText.text = newMessage;
            buttonRow.SetActive(canDismiss);
            newMessage = null;
        }

        if(dismiss)
        {
            dismiss = false;
            waitCircle.SetTransition("", false);
            popupPane.SetActive(false);
            gameObject.SetActive(false);
            if(dismissAction != null)
                dismissAction();
        }
	}
}
