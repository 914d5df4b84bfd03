using UnityEngine;

/// <summary>
/// The layer of Android's system bar; on other platforms it shows nothing.
/// </summary>
public class AndroidBar : MonoBehaviour
{
}
