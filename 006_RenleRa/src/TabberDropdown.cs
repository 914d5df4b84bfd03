/*
 * Lets the keyboard drive a Dropdown in the tab chain. Keys are only handled while this object is
 * the current selection and enough time has passed since lastTabTime, a timestamp shared with the
 * base class. Opening the list stores the current value in previousIndex so Escape can restore it.
 * Tabbing away closes an open list before the base class moves focus.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabberDropdown : Tabber {
	public Dropdown dropdownObj;
	public int previousIndex;

	//Set up our reference to the dropdown list
	public override void Awake(){
		base.Awake();
		if(dropdownObj == null){
			dropdownObj = GetComponent<Dropdown>();
		}
	}

	//Do standard checks to decide if we should be selecting stuff on tab / arrow keys
	//Handle our custom input for arrow keys
	//Control the specified dropdown via keyboard
	public override void Update(){
		base.Update();
		if(Input.GetKeyUp(KeyCode.DownArrow)){
			// Up and Down need a 0.1 s gap since the last handled key, while the other keys need
			// only 0.0125 s. For example, with lastTabTime at 2.00, a Down release at 2.05 is
			// ignored but Enter passes.
			if(Time.realtimeSinceStartup-lastTabTime > 0.1f && currentSelectable == this.gameObject){
				if(!HasDropdownList()){
					dropdownObj.Show();
					previousIndex = dropdownObj.value;
				}else{
					dropdownObj.value++;
					dropdownObj.RefreshShownValue();
				}
				lastTabTime = Time.realtimeSinceStartup;
			}
		}
		if(Input.GetKeyUp(KeyCode.UpArrow)){
			if(Time.realtimeSinceStartup-lastTabTime > 0.1f && currentSelectable == this.gameObject){
				if(!HasDropdownList()){
					dropdownObj.Show();
					previousIndex = dropdownObj.value;
				}else{
					dropdownObj.value--;
					dropdownObj.RefreshShownValue();
				}
				lastTabTime = Time.realtimeSinceStartup;
			}
		}
		if(Input.GetKeyUp(KeyCode.RightArrow)){
			if(Time.realtimeSinceStartup-lastTabTime > 0.0125f && currentSelectable == this.gameObject){
				if(HasDropdownList()){
					dropdownObj.Hide();
				}
				lastTabTime = Time.realtimeSinceStartup;
			}
		}
		if(Input.GetKeyUp(KeyCode.LeftArrow)){
			if(Time.realtimeSinceStartup-lastTabTime > 0.0125f && currentSelectable == this.gameObject){
				if(HasDropdownList()){
					dropdownObj.Hide();
				}
				lastTabTime = Time.realtimeSinceStartup;
			}
		}
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)){
			if(Time.realtimeSinceStartup-lastTabTime > 0.0125f && currentSelectable == this.gameObject){
				if(HasDropdownList()){
					dropdownObj.Hide();
				}else{
					dropdownObj.Show();
					previousIndex = dropdownObj.value;
				}
				lastTabTime = Time.realtimeSinceStartup;
			}
		}
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(Time.realtimeSinceStartup-lastTabTime > 0.0125f && currentSelectable == this.gameObject){
				if(HasDropdownList()){
					dropdownObj.Hide();
					// Restores the value captured when a key opened the list. If the list was
					// opened another way, this uses whatever previousIndex last held.
					dropdownObj.value = previousIndex;
				}
				lastTabTime = Time.realtimeSinceStartup;
			}
		}
	}

	//Return true if we have the dropdown list being shown
	bool HasDropdownList(){
		bool has = false;
		// Only direct children are checked, by exact name, so a list placed elsewhere in the
		// hierarchy counts as closed.
		foreach(Transform t in this.transform){
			if(t.name.Equals("Dropdown List")){
				has = true;
			}
		}
		return has;
	}

	//Do ordinary Tabber stuff
	//We also need to hide the dropdown list if we have it and are tabbing away
	public override void TabBackward(){
		if(HasDropdownList()){
			dropdownObj.Hide();
		}
		base.TabBackward();
	}
	public override void TabForward(){
		if(HasDropdownList()){
			dropdownObj.Hide();
		}
		base.TabForward();
	}
}
