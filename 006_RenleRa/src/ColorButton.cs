/*
 * While the button is held, invokes onClick each time a countdown from waitTime seconds reaches
 * zero, then restarts the countdown; releasing resets it to waitTime.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ColorButton : Button
{
	private float elapsedTime;
	public float waitTime=0.1f;
	
	public void Update()
	{
		
		if (IsPressed())
		{
			if(elapsedTime==0)
			{
				onClick.Invoke();
				elapsedTime=waitTime;
			}
			else
				elapsedTime=Mathf.Max(elapsedTime-Time.deltaTime,0);
		}
		else
		{
			elapsedTime=waitTime;
		}	
	}
}
