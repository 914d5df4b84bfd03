/*
 * Runs the shared setup, fades in from black and shows the main menu. The scene must contain an
 * ETPGMainMenu2, or the Show call throws.
 */
using UnityEngine;

using Lanlavel.Base;
using Lanlavel.Net;

using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.PokerInterfaces;
using SYNETOR.Online2.Interfaces;

using UInt = System.UInt16;


public class SplashInit : MonoBehaviour
{
	public void OnEnable()
	{
		GlobalInit.InitGUI();

		PosUiScreenFader.Create().FadeIn(Color.black);

		FindObjectOfType<ETPGMainMenu2>().Show();
	}
}
