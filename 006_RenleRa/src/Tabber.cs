/*
 * Moves the keyboard selection along a chain of selectables: Tab goes forward, and TabBackward goes
 * back. Key handling waits a short time after the last handled key, a time all tabbers share.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tabber : MonoBehaviour {
	public Selectable 			nextSelectable;
	public Selectable 			previousSelectable;
	
	protected static float 		lastTabTime;
	protected GameObject 		currentSelectable;
	
	public virtual void Awake() {
	}
	
	public virtual void Update() {
		currentSelectable 		= EventSystem.current.currentSelectedGameObject;
		if(Input.GetKeyDown(KeyCode.Tab) && currentSelectable == gameObject
			&& Time.realtimeSinceStartup - lastTabTime > 0.0125f) {
			TabForward();
		}
	}
	
	public virtual void TabForward() {
		Move(nextSelectable);
	}
	
	public virtual void TabBackward() {
		Move(previousSelectable);
	}
	
	private void Move(Selectable inTarget) {
		if(inTarget != null) {
			inTarget.Select();
			lastTabTime 		= Time.realtimeSinceStartup;
		}
	}
}
