/*
 * Fits the interface, designed for 1920x1080, to the screen: the largest 16:9 rect centred on the
 * screen, and the factors that scale design sizes to it.
 */
using UnityEngine;

public class PosUiFitter : MonoBehaviour
{
	private const float DesignWidth = 1920f;
	private const float DesignHeight = 1080f;

	public static PosUiFitter Create()
	{
		PosUiFitter fitter = FindObjectOfType<PosUiFitter>();
		return fitter != null ? fitter : PosGuiLayers.CreateGUILayer<PosUiFitter>("UI Fitter", true);
	}

	public static float GetScaleFactor()
	{
		return Mathf.Min(Screen.width / DesignWidth, Screen.height / DesignHeight);
	}

	public static float GetXScaleFactor()
	{
		return GetScaleFactor();
	}

	public static Rect GetGUIRect()
	{
		float width = DesignWidth * GetScaleFactor();
		float height = DesignHeight * GetScaleFactor();
		return new Rect((Screen.width - width) / 2f, (Screen.height - height) / 2f, width, height);
	}
}
