/*
 * Shows the game screen when the scene starts. When no server is in use, it runs an endless local
 * card animation loop instead of live play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Lanlavel.Base;
using Lanlavel.Net;

using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.PokerInterfaces;
using SYNETOR.Online2.Interfaces;

using UInt = System.UInt16;

public class MainGameInit : MonoBehaviour
{
	public void OnEnable()
	{
		GlobalInit.InitGUI();

		PosUiScreenFader.Create().FadeIn(Color.black);
		ETPGGameScreen.Create().Show();

		if (!SYNETORGlobals.IsUsingServer())
		{
			StartCoroutine(CardTest());
		}
	}

	/// <summary>
	/// Each pass lasts 10 seconds (2+4+2+2), and the player count steps 10, 9, ..., 2. After 2, the
	/// decrement gives 1, which resets the count to 10.
	/// </summary>
	public IEnumerator CardTest()
	{
		int totalPlayers = 10;
		ETPGGameScreen gameScreen = ETPGGameScreen.Create();
		while (true)
		{
			gameScreen.HideCards();

			gameScreen.SetTotalPlayers(totalPlayers);
			yield return new WaitForSeconds(2f);
			gameScreen.ShuffleCards();
			gameScreen.ShowFlop();
			yield return new WaitForSeconds(4f);
			gameScreen.ShowCard(4);
			yield return new WaitForSeconds(2f);
			gameScreen.ShowCard(5);
			yield return new WaitForSeconds(2f);

			totalPlayers--;

			if (totalPlayers < 2)
			{
				totalPlayers = 10;
			}
		}
	}
}
