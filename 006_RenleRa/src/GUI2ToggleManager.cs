using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A toggle cell of a table row.
/// </summary>
public class GUI2ToggleManager : MonoBehaviour {
	public Toggle 			toggle;
	
	public void SetValue(bool inValue) {
		toggle.isOn 		= inValue;
	}
}
