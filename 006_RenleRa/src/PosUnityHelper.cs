/*
 * Small wrappers over Transform and GameObject queries; IsActive treats null as inactive.
 */
using UnityEngine;

public static class PosUnityHelper
{
	public static int GetChildCount(Transform transform)
	{
		return transform.childCount;
	}

	public static bool IsActive(GameObject gameObject)
	{
		return gameObject != null && gameObject.activeInHierarchy;
	}
}
