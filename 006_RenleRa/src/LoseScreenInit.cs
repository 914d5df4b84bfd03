/*
 * Drives a screen that leads either back to the Splash scene or into spectating a tournament
 * table. The spectate button shows only while watchable tables exist, and it is rechecked about
 * every ten seconds. Spectate picks the first watchable table, then Update waits until a spectator
 * table is set before fading out and loading MainGame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using Lanlavel.Base;
using Lanlavel.Net;

using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.PokerInterfaces;
using SYNETOR.Online2.Interfaces;

using UInt = System.UInt16;

public class LoseScreenInit : MonoBehaviour
{
	public GameObject spectateButton;

	private float totalTime;
	private bool spectateBackIn;

	public void OnEnable()
	{
		GlobalInit.InitGUI();

		PosUiScreenFader.Create().FadeIn(Color.black);

		UpdateSpectateButton();
	}

	public void MainMenu()
	{
		// The fade starts now, and the scene change runs one second later by method name, so the
		// string must match DelayedLoadMainMenu.
		Invoke("DelayedLoadMainMenu", 1);
		PosUiScreenFader.Create().FadeOut(Color.black);
	}

	private void DelayedLoadMainMenu()
	{
		SYNETORGlobals.SetTournament(null);
		ETPGMenuBar.Create().StopFade();
		SceneManager.LoadScene("Splash");
	}

	public void Spectate()
	{
		IList<InstanceID<ITournamentTable>> idList = SYNETORGlobals.GetWatchableTournamentTables();
		// With nothing to watch, it falls back to the main-menu path instead.
		if (idList.Count == 0)
		{
			MainMenu();
			return;
		}

		SYNETORGlobals.SetSpectatorTable(idList[0]);
		SYNETORGlobals.SetTournamentSpectatorMode(true);
		spectateBackIn = true;
	}

	private void DelayedLoadGameScreen()
	{
		ETPGMenuBar.Create().StopFade();
		SceneManager.LoadScene("MainGame");
	}

	public void Update()
	{
		totalTime += Time.deltaTime;
		// Frame time is accumulated; once it passes 10 seconds the button is refreshed and the
		// timer restarts from 0, dropping any overshoot.
		if (totalTime > 10)
		{
			UpdateSpectateButton();
			totalTime = 0;
		}

		// spectateBackIn is cleared in the same pass, so the game-scene load is scheduled only
		// once per Spectate call.
		if (spectateBackIn && SYNETORGlobals.HasSpectatorTable())
		{
			SYNETORGlobals.SetUsingServer(true);
			SYNETORGlobals.SetSpectatorModeForTournament();
			Invoke("DelayedLoadGameScreen", 1);
			PosUiScreenFader.Create().FadeOut(Color.black);
			spectateBackIn = false;
		}
	}

	private void UpdateSpectateButton()
	{
		spectateButton.SetActive(SYNETORGlobals.GetWatchableTournamentTables().Count > 0);
	}
}
