/*
 * One day of the calendar: its date text, the icon shown when it has tournaments, and the colours
 * of its frame and background. A click on the day selects it in the calendar.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalendarDayManager : MonoBehaviour {
	public TournamentDayEntry 	tournamentData;
	public Text 				dateText;
	public Image 				icon;
	public Image 				dateFrame;
	public Image 				bgFrame;
	public Image 				bg;
	public CalendarManager 		calendarManager;
	public Color 				bgColor;
	public bool 				playerHasReversation;
	
	public void SetDateFrameColor(Color inColor) {
		dateFrame.color 		= inColor;
	}
	
	public void SetDateTextColor(Color inColor) {
		dateText.color 			= inColor;
	}
	
	public void SetBGFrameColor(Color inColor) {
		bgFrame.color 			= inColor;
	}
	
	public void SetBGColor(Color inColor) {
		bg.color 				= inColor;
	}
	
	public void SetIconAlpha(float inAlpha) {
		Color color 			= icon.color;
		color.a 				= inAlpha;
		icon.color 				= color;
	}
	
	public void SelectDay() {
		calendarManager.SetSelectedDay(this);
	}
}
