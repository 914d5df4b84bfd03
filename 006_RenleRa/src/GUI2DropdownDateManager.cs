/*
 * Fills date and time dropdowns with zero-padded numbers at Start, and each UpdateX method parses
 * the chosen option back into its int field and rebuilds date. Month and year changes also rebuild
 * the day list to the month's length. A blank option parses to 0, and date is rebuilt only when
 * year, month and day are all positive or, with no day dropdown, from the time alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GUI2DropdownDateManager : MonoBehaviour {
	
	[Space]
	public Dropdown monthDropdown;
	public bool isMonthName;
	
	public Dropdown dayDropdown;
	public Dropdown yearDropdown;
	
	public Dropdown hourDropdown;
	public Dropdown minuteDropdown;
	public Dropdown secondDropdown;
	
	[Space]
	public int year;
	public int month;
	public int day;
	public int hour;
	public int minute;
	public int second;
	public DateTime date;
	
	public bool isDefaultEmpty = true;
	
	public int yearCount = 2;
	
	private void Start() {
		if(dayDropdown != null) {
			// Start 1 with end 0 adds no numbers, so the day list holds only the blank option, or
			// nothing, until a month is chosen.
			SetDropdownRange( 1, 0, 1, 2, dayDropdown, isDefaultEmpty);
		}
		
		if(yearDropdown != null) {
			// Covers the current year and the next yearCount - 1 years, four digits each.
			SetDropdownRange( DateTime.Now.Year, DateTime.Now.Year + (yearCount - 1), 1, 4, yearDropdown, isDefaultEmpty);
		}
		
		if(hourDropdown != null) {
			SetDropdownRange( 0, 23, 1, 2, hourDropdown, isDefaultEmpty);
		}
		
		if(minuteDropdown != null) {
			SetDropdownRange( 0, 59, 15, 2, minuteDropdown, isDefaultEmpty);
		}
		
		if(secondDropdown != null) {
			SetDropdownRange( 0, 59, 1, 2, secondDropdown, isDefaultEmpty);
		}
	}
	
	private void Update() {
	}
	
	/// <summary>
	/// Left-pads with zeros to inPadding characters, e.g. 7 with padding 2 gives "07", while 123
	/// with padding 2 stays "123".
	/// </summary>
	private string FormatInt(int inNumber, int inPadding) {
		string				formattedString		= inNumber.ToString();
		for(int i = formattedString.Length; i < inPadding; i++) {
			formattedString 	= "0" + formattedString;
		}
		
		return formattedString;
	}
	
	public void SetDropdownRange(int inStart, int inEnd, int inIncrement, int inPadding, Dropdown inDropdown, bool inEmptyStart) {
		SetDropdownRange( inStart, inEnd, inIncrement, inPadding, inDropdown, inEmptyStart, null);
	}
	
	public void SetDropdownRange(int inStart, int inEnd, int inIncrement, int inPadding, Dropdown inDropdown, bool inEmptyStart, List <string> inAlternateList) {
		inDropdown.ClearOptions();
		List <string> options = new List <string>();
		if(inEmptyStart) {
			options.Add("");
		}
		
		
		int 						index 						= 0;
		for(int i = inStart; i <= inEnd; i += inIncrement) {
			// Alternate labels replace the numbers position by position; once that list runs out,
			// formatted numbers resume.
			if(inAlternateList != null && inAlternateList.Count > index) {
				options.Add(inAlternateList[index].ToString());
			} else {
				options.Add(FormatInt(i, inPadding));
			}
			
			index++;
		}
		
		inDropdown.AddOptions(options);
	}
	
	public void SetDayRange() {
		if(dayDropdown == null) {
			return;
		}
		if(month > 0) {
			int						selectedYear			= DateTime.Now.Year;
			if(year > 0) {
				// A positive year means one was picked, and its text is read again from the
				// dropdown for the month-length lookup.
				int.TryParse(yearDropdown.options[yearDropdown.value].text, out selectedYear);
			}
			int 					daysInMonth				= DateTime.DaysInMonth(selectedYear, month);
			
			int 					previouslySelectedDay		= dayDropdown.value;
			if(dayDropdown != null) {
				SetDropdownRange( 1, daysInMonth, 1, 2, dayDropdown, isDefaultEmpty);
			}
			
			// With a blank first option the index equals the day, so Min clamps, e.g. index 31 in
			// a 30-day month becomes 30, the last day.
			dayDropdown.value = Mathf.Min(previouslySelectedDay, daysInMonth);
		} else {
			dayDropdown.value = 0;
		}
		// With a blank first option the index is the day number, otherwise index + 1; index 0 with
		// a blank gives day 0, meaning unset.
		day = isDefaultEmpty ? dayDropdown.value : dayDropdown.value + 1;
	}
	
	public void UpdateDate() {
		if(year > 0 && month > 0 && day > 0) {
			date = new DateTime(year, month, day, hour, minute, second);
		} else if(dayDropdown == null) {
			date = new DateTime(1, 1, 1, hour, minute, second);
		}
	}
	
	public void UpdateDay() {
		int.TryParse(dayDropdown.options[dayDropdown.value].text, out day);
		UpdateDate();
	}
	
	public void UpdateHour() {
		int.TryParse(hourDropdown.options[hourDropdown.value].text, out hour);
		UpdateDate();
	}
	
	public void UpdateMinute() {
		int.TryParse(minuteDropdown.options[minuteDropdown.value].text, out minute);
		UpdateDate();
	}
	
	public void UpdateMonth() {
		if(isMonthName) {
			if(isDefaultEmpty) {
				month 			= monthDropdown.value;
			} else {
				month 			= monthDropdown.value + 1;
			}
		} else {
			int.TryParse(monthDropdown.options[monthDropdown.value].text, out month);
		}
		
		SetDayRange();
		UpdateDate();
	}
	
	public void UpdateSecond() {
		int.TryParse(secondDropdown.options[secondDropdown.value].text, out second);
		UpdateDate();
	}
	
	public void UpdateYear() {
		int.TryParse(yearDropdown.options[yearDropdown.value].text, out year);
		SetDayRange();
		UpdateDate();
	}
}
