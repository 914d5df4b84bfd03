using UnityEngine;
using UnityEngine.UI;
using SampleClassLibrary;

public class FPSDisplayerUI : MonoBehaviour
{
	public float updateInterval;
	
	private float accumulatedTime;
	private float accumulatedFrames;
	private float timeLeft;
	private Text textObject;
	
	public void Start()
	{
		 textObject = GetComponent<Text>();
 
		if (!textObject) 
		{
		    Debug.Log("FramesPerSecond needs a GUIText component!");
		    enabled = false;
		    return;
		}
		updateInterval = 0.5F;
		accumulatedTime = 0;
		accumulatedFrames = 0;
		timeLeft = updateInterval;
	}
	
	public void Update()
	{
		// Make sure the displayer is visable
		textObject.enabled = PosPrefsManager.GetDisplayFPS();
		
		timeLeft -= Time.deltaTime; 
		accumulatedTime += Time.timeScale / Time.deltaTime;
		++accumulatedFrames;
		
		// Interval ended - update GUI text and start new interval
		if( timeLeft <= 0.0f )
		{
			// display two fractional digits (f2 format)
			textObject.text = "" + ( accumulatedTime / accumulatedFrames ).ToString("f2");

			timeLeft = updateInterval;
			accumulatedTime = 0.0f;
			accumulatedFrames = 0;
		}
	}
}
