/*
 * Shows an in-game bug report form and posts it to a web endpoint. The static ReportBug creates a
 * new GameObject, adds BugReportAction, and hands it the screenshot and console log, which opens
 * the form. OnGUI redraws the form on every GUI event, collecting a title, a priority, a
 * screenshot choice, an email and a description. Submit checks the input and runs the Trigger
 * coroutine, which builds and sends the post and then destroys the object. Cancel resets
 * isSendingBugReport and destroys the object at once.
 */
using UnityEngine;
using System.Collections;
using System;

public class PosBugReporter
{
    public static bool isSendingBugReport = false;

    public static void ReportBug(Texture2D Screenshot, string ConsoleLog)
    {
        GameObject BugReporter = new GameObject("Bug Report Thread");
        BugReportAction ReportAction = BugReporter.AddComponent<BugReportAction>();
        ReportAction.ReportBug(Screenshot, ConsoleLog);
    }
}

public class BugReportAction : MonoBehaviour
{
	/// <summary>
	/// Declaration order sets the order of the priority toggles, from Tweak to Critical. Normal is
	/// the default.
	/// </summary>
	private enum BugPriority { Tweak, Low, Normal, Urgent, Critical };

    private Texture2D Screenshot;
    private string ConsoleLog;
    private bool sendScreenshot;
    private bool initialized;
    private bool isOpen;
    private Texture2D backgroundTexture;
    private BugPriority[] priorities;
    private GUIStyle labelFontStyle;
    private GUIStyle textFieldFontStyle;
    private GUIStyle textAreaFontStyle;
    private GUIStyle buttonFontStyle;
    private GUIStyle toggleFontStyle;

    private string Title = string.Empty;
    private string Content = string.Empty;
    private BugPriority CurrentPriority = BugPriority.Normal;

	/// <summary>
	/// The form is posted here, and the response body is expected to read as a boolean.
	/// </summary>
	static private string bugReportURL = "http://bugtracker.example/redmine_reporter.php";

    private string userEmail = string.Empty;

    void Init()
    {
        // A single 80%-opaque black pixel, stretched over the box, makes a translucent backdrop.
        backgroundTexture = new Texture2D(1, 1);
        backgroundTexture.SetPixel(0, 0, new Color(0, 0, 0, 0.8f));
        backgroundTexture.Apply();
        backgroundTexture.wrapMode = TextureWrapMode.Clamp;

        // GetValues returns the values in order of their underlying value, so the toggles appear
        // in declaration order.
        priorities = (BugPriority[])Enum.GetValues(typeof(BugPriority));

        // The email is read back from PlayerPrefs, so it carries over from earlier reports.
        userEmail = PlayerPrefs.GetString("UserEmail", string.Empty);

        labelFontStyle = new GUIStyle();
        labelFontStyle.normal.textColor = Color.white;
        // These styles copy GUI.skin, which can only be read inside OnGUI, so Init runs lazily
        // from there on the first open frame.
        textFieldFontStyle = new GUIStyle(GUI.skin.textField);
        textAreaFontStyle = new GUIStyle(GUI.skin.textArea);
        textAreaFontStyle.normal.textColor = Color.white;
        textAreaFontStyle.wordWrap = true;
        buttonFontStyle = new GUIStyle(GUI.skin.button);
        toggleFontStyle = new GUIStyle(GUI.skin.toggle);
    }
    
    public void OnGUI()
    {
        // A lower GUI.depth draws this form above other OnGUI scripts.
        GUI.depth = -9;

        if (!isOpen)
            return;

        if (!initialized)
        {
            Init();
            initialized = true;
        }

		// Everything scales from a 700 by 900 layout. A factor of 0.5 gives a 350 by 450 box and a
		// font size of 9.
		float scaleFactor = PosUiFitter.GetScaleFactor();

        float Width = 700 * scaleFactor;
        float Height = 900 * scaleFactor;

        // Centres the box on the screen.
        Rect MainBox = new Rect((Screen.width - Width) / 2, (Screen.height - Height) / 2, Width, Height);
        GUI.DrawTexture(MainBox, backgroundTexture);

        int fontSize = Mathf.CeilToInt(18 * scaleFactor);

        labelFontStyle.fontSize = fontSize;
        textFieldFontStyle.fontSize = fontSize;
        textAreaFontStyle.fontSize = fontSize;
        buttonFontStyle.fontSize = fontSize;
        toggleFontStyle.fontSize = fontSize;

        GUILayoutOption[] automatics = new GUILayoutOption[0];

        GUILayoutOption[] expanding = new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) };

        float bigPadding = 10 * scaleFactor;
        float smallPadding = 5 * scaleFactor;

        GUILayout.BeginArea(MainBox);

        // Horizontal Containers
        GUILayout.BeginHorizontal(automatics);

        GUILayout.Space(smallPadding);

        // Vertical Containers
        GUILayout.BeginVertical(automatics);

        GUILayout.Space(bigPadding);

        // TItle

        GUILayout.BeginHorizontal(automatics);

        GUILayout.FlexibleSpace();

        GUILayout.Label("Bug Report", labelFontStyle, automatics);

        GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();

        GUILayout.Space(bigPadding);

        // Bug Title
        GUILayout.Label("Title:", labelFontStyle, automatics);

        GUILayout.Space(smallPadding);

        Title = GUILayout.TextField(Title, textFieldFontStyle, automatics);

        GUILayout.Space(bigPadding);

        // Bug Priority

        GUILayout.BeginHorizontal(automatics);

        GUILayout.Label("Priority:", labelFontStyle, automatics);

        GUILayout.Space(smallPadding);

        foreach (BugPriority Priority in priorities)
        {
            // The toggles act as radio buttons. Only the current priority is drawn checked,
            // clicking another one makes it current, and clicking the checked one changes nothing.
            bool Changed = GUILayout.Toggle(Priority == CurrentPriority, Priority.ToString(), toggleFontStyle, automatics);
            if (Changed)
                CurrentPriority = Priority;
        }

        GUILayout.EndHorizontal();

        // Send Screenshot?
        GUILayout.Space(bigPadding);

        sendScreenshot = GUILayout.Toggle(sendScreenshot, "Send Screenshot? (Recommended)", toggleFontStyle, automatics);

        GUILayout.Space(bigPadding);

        // Your email
        GUILayout.Label("Email (REQUIRED):", labelFontStyle, automatics);

        GUILayout.Space(smallPadding);

        string newTextFieldValue = GUILayout.TextField(userEmail, textFieldFontStyle, automatics);

        // The email is saved to PlayerPrefs on every edit, not only on submit.
        if (newTextFieldValue != userEmail)
        {
            userEmail = newTextFieldValue;
            PlayerPrefs.SetString("UserEmail", userEmail);
        }

        // Bug Description
        GUILayout.Space(bigPadding);

        GUILayout.Label("Description:", labelFontStyle, automatics);

        GUILayout.Space(smallPadding);

        Content = GUILayout.TextArea(Content, textAreaFontStyle, expanding);
        
        GUILayout.Space(bigPadding);

        // Send Bug Report
        GUILayout.BeginHorizontal(automatics);

        GUILayout.FlexibleSpace();

        bool Triggered = GUILayout.Button("SUBMIT", buttonFontStyle, automatics);
		if (Triggered)
		{
			// A title or a description is required. Failures are only logged, and the form stays
			// open for correction.
			if(Title.Length == 0 && Content.Length == 0)
			{
				Debug.LogError("No bug report content to send!");
			}
			else if(!VerifyEmail())
			{
				Debug.LogError("Please enter a valid email!");
			}
			else
			{
				// Closing before the coroutine starts stops the form from being drawn while the
				// request is pending. The object lives until Trigger ends.
				isOpen = false;

				StartCoroutine(Trigger());
			}
		}

        GUILayout.Space(bigPadding * 8);

        bool CancelTriggered = GUILayout.Button("CANCEL", buttonFontStyle, automatics);
        if (CancelTriggered)
        {
            isOpen = false;
            PosBugReporter.isSendingBugReport = false;
            Destroy(gameObject);
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        GUILayout.Space(bigPadding);

        GUILayout.EndVertical();

        GUILayout.Space(smallPadding);
		
		GUILayout.EndHorizontal();

        GUILayout.EndArea();

		// Consuming mouse and key events keeps GUI drawn beneath from reacting while the form is
		// open. This is reached only while isOpen is true.
		if (Event.current.isMouse)
			Event.current.Use();

		if (Event.current.isKey)
			Event.current.Use();
    }

	bool VerifyEmail()
	{
		try 
		{
			// The MailAddress constructor throws on empty or badly formed input, so the starting
			// empty email fails the check.
			new System.Net.Mail.MailAddress(userEmail);
			return true;
		}
		catch
		{
			return false;
		}
	}

    public void ReportBug(Texture2D Screenshot, string ConsoleLog)
    {
        this.Screenshot = Screenshot;
        this.ConsoleLog = ConsoleLog;
        isOpen = true;
    }

    IEnumerator Trigger()
    {
        // An empty title is sent as "Unnamed".
        if (Title == null || Title == string.Empty)
            Title = "Unnamed";

        if (Content == null)
            Content = string.Empty;

        // The email and console log are appended to the description, because the post carries only
        // title, content, watcher and attachment fields.
        Content += "\n\nReporter Email: " + userEmail + "\n";
        Content += "\nLog Output:\n" + ConsoleLog + "\n";

        // Add version control ticket prefix to title
        System.Xml.XmlDocument xmlDoc = PosXml.LoadXmlDocument("Interfaces/BugReporter/BugReporter");
        if(xmlDoc != null)
        {
            string prefix = PosXml.ReadParameter(xmlDoc.DocumentElement, "TicketPrefix", string.Empty);
            if(prefix != string.Empty)
                Title = PosXml.ReadParameter(xmlDoc.DocumentElement, "TicketPrefix")+" - "+Title;

            Content += "\nProject: "+PosXml.ReadParameter(xmlDoc.DocumentElement, "ProjectName");
        }

        Content += "\nPriority: " + CurrentPriority.ToString();
        
		WWWForm postData = new WWWForm();
		postData.AddField("Title", Title);	
		postData.AddField("Content", Content);	
		postData.AddField("Watcher", userEmail);
		if (sendScreenshot)
		{
			// The screenshot is sent as base64 PNG text in an ordinary form field.
			byte[] image = Screenshot.EncodeToPNG();
			postData.AddField("Attachment", Convert.ToBase64String(image, 0, image.Length));
		}

		WWW postRequest = new WWW(bugReportURL, postData);
		// Yielding the request suspends the coroutine until the request completes.
		yield return postRequest;
		if (!(string.IsNullOrEmpty(postRequest.error)))
		{
			Debug.LogError(postRequest.error);
            Debug.LogError("Failed to send bug report.");
		}
		else
		{
            bool isSuccessful;
            // TryParse leaves isSuccessful false unless the body reads "true" (any case), so any
            // other response is reported as a failure.
            bool.TryParse(postRequest.text, out isSuccessful);
            if(isSuccessful)
			    Debug.Log("Sent bug report!");
            else
                Debug.LogError("Failed to send bug report.");
		}

		postRequest.Dispose();
		// On every outcome the shared flag is reset and the object destroyed, which triggers
		// OnDestroy.
		PosBugReporter.isSendingBugReport = false;

		Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Frees the texture built in Init, which is not released along with the GameObject.
        Destroy(backgroundTexture);
    }
}
