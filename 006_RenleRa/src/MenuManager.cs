/*
 * Slides, fades and resizes a menu panel over time. Each animation has a timer that counts up
 * toward its total while its target flag is true and down toward zero while it is false. Update
 * turns the timer into a ratio, passes it through an AnimationCurve and applies the result.
 * SetMove, SetVisibility, SetOpen and SetOpenVisbility set the target flags and start the
 * animations. Showing reactivates the GameObject, and a move or fade that finishes in the hidden
 * direction deactivates it. Start must record the resting position before any move.
 */
using UnityEngine;
using UnityEngine.UI;
public class MenuManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Moves interpolate from this recorded position toward positionExpanded, so the slide in
		// Update needs menuObj assigned.
		if(menuObj != null)
		{
			startPosition = menuObj.anchoredPosition3D;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isMoving)
		{
			if (isSelected)
			{
				// The timer counts up or down from where it is, so reversing mid-slide continues
				// from the current point without a jump.
				currentMoveTime += Time.deltaTime;
			}
			else
			{
				currentMoveTime -= Time.deltaTime;
			}
			
			// With totalMoveTime 1 and 0.25 s frames, the ratio goes 0.25, 0.5, 0.75, 1.0, 1.25,
			// and the slide stops on the first frame past 1.
			float ratio = currentMoveTime/totalMoveTime;
			
			// A curve value of 0 places the menu at startPosition, and 1 places it at
			// positionExpanded.
			menuObj.anchoredPosition3D = (positionExpanded.anchoredPosition3D - startPosition)*moveCurve.Evaluate(ratio)+startPosition;
			
			if ((isSelected && currentMoveTime > totalMoveTime) ||  (!isSelected && currentMoveTime <0))
			{
				isMoving = false;
				if(!isSelected)
				{
					// Deactivating also stops Update, so the menu stays hidden until SetMove(true)
					// or SetVisibility(true) reactivates it.
					gameObject.SetActive (false);
				}
			}
		}
		if(isFading)
		{
			float multiplier = 1;
			
			if(!isVisible)
			{
				// Only fading out is sped up. For example, a multiplier of 2 with totalFadeTime 2
				// hides the menu in 1 s.
				multiplier = fadeOutSpeedMultiplier;
			}
			if (isVisible)
			{
				currentFadeTime += Time.deltaTime*multiplier;
			}
			else
			{
				currentFadeTime -= Time.deltaTime*multiplier;
			}
			
			float ratio = currentFadeTime/totalFadeTime;
			
			canvasGroup.alpha = fadeCurve.Evaluate(ratio);
			
			if ((isVisible && currentFadeTime > totalFadeTime) ||  (!isVisible && currentFadeTime <0))
			{
				isFading = false;
				if(!isVisible)
				{
					gameObject.SetActive (false);
				}
			}
		}
		
		if(isResizing)
		{
			float multiplier = 1;
			
			if(!isOpen)
			{
				// With the defaults (closeSpeedMultiplier 2, totalResizeTime 2), opening takes 2 s
				// and closing takes 1 s.
				multiplier = closeSpeedMultiplier;
			}
			
			if (isOpen)
			{
				currentResizeTime += Time.deltaTime*multiplier;
			}
			else
			{
				currentResizeTime -= Time.deltaTime*multiplier;
			}
			
			float ratio = currentResizeTime/totalResizeTime;
			
			// The curve value scales menuHeight, so 0.5 gives 500 with the default of 1000.
			float newHeight = resizeCurve.Evaluate(ratio)*menuHeight;
			
			
			Vector2 newSize = lineObj.sizeDelta;
			newSize.y = newHeight;
			lineObj.sizeDelta = newSize;
			
			// The same height can drive the LayoutElement, so the surrounding layout reflows with
			// the line.
			if(useMinHeight)
			{
				panelObj.minHeight = resizeCurve.Evaluate(ratio)*menuHeight;
			}
			
			if(usePreferedHeight)
			{
				panelObj.preferredHeight = resizeCurve.Evaluate(ratio)*menuHeight;
			}
			
			if ((isOpen && currentResizeTime > totalResizeTime) ||  (!isOpen && currentResizeTime <0))
			{
				// Unlike moving and fading, finishing a close does not deactivate the object.
				isResizing = false;
			}
		}
	}
	
	public void SetMove(bool inState)
	{
		if (inState && !isSelected)
		{
			gameObject.SetActive (true);
		}
		
		if(canvasGroup != null)
		{
			// Raycast blocking switches at once, so a hiding menu stops taking clicks from the
			// start of its animation.
			canvasGroup.blocksRaycasts = inState;  
		}
		isSelected = inState;
		isMoving = true;
	}
	
	public void SetOpen(bool inState)
	{
		isOpen = inState;
		
		isResizing = true;
	}
	
	public void SetOpenVisbility(bool inState)
	{
		if (inState && !isVisible)
		{
			gameObject.SetActive (true);
		}
		
		if(canvasGroup != null)
		{
			canvasGroup.blocksRaycasts = inState;  
		}
		
		isOpen = inState;
		isResizing = true;
		
		isVisible = inState;
		isFading = true;
	}
	
	public void SetVisibility(bool inState)
	{
		if (inState && !isVisible)
		{
			gameObject.SetActive (true);
		}
		
		if(canvasGroup != null)
		{
			canvasGroup.blocksRaycasts = inState;  
		}
		// This also sets isSelected, which keeps it in step for a later SetMove.
		isSelected = inState;
		isVisible = inState;
		isFading = true;
	}
	
	public bool isSelected = false;
	public bool isMoving = false;
	
	public AnimationCurve moveCurve;
	public float totalMoveTime = 1.0f; 
	public float currentMoveTime = 0;
	public RectTransform menuObj;
	public Vector3 startPosition ;
	public RectTransform positionExpanded;
	
	public bool isVisible = true;
	
	public bool isFading = false;
	public AnimationCurve fadeCurve;
	/// <summary>
	/// The fade and resize timers start at their totals, so the menu begins fully visible and open.
	/// </summary>
	public float currentFadeTime = 2.0f; 
	public float totalFadeTime = 2.0f;
	public CanvasGroup  canvasGroup;
	public float fadeOutSpeedMultiplier = 1.0f;
	
	public bool isOpen = true;
	public bool isResizing = false;
	public AnimationCurve resizeCurve;
	public float currentResizeTime = 2.0f; 
	public float totalResizeTime = 2.0f;
	public float menuHeight = 1000;
	public float closeSpeedMultiplier = 2.0f;
	
	public RectTransform lineObj;
	public LayoutElement panelObj;
	
	public bool useMinHeight = false;
	public bool usePreferedHeight = true;
}
