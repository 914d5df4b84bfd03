/*
 * On enable, sets up the GUI and fades in from black over one second. MainMenu fades out over one
 * second and, after the same delay, stops the menu bar fade and loads the Splash scene.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class WinScreenInit : MonoBehaviour
{
	// Use this for initialization
	
	public void OnEnable()
	{
		GlobalInit.InitGUI();
		
		
		PosUiScreenFader fader = PosUiScreenFader.Create();
		fader.FadeIn(Color.black, 1f);
	}
	
	public void MainMenu()
	{
		Invoke("DelayedLoadMainMenu",1.0f);
		
		PosUiScreenFader fader = PosUiScreenFader.Create();
		fader.FadeOut(Color.black, 1f);
	}
	private void DelayedLoadMainMenu()
	{
		ETPGMenuBar menuBar = ETPGMenuBar.Create();
		
		menuBar.StopFade();
		SceneManager.LoadScene("Splash");
	}
}
