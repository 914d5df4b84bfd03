/*
 * Holds inspector-set curves, durations and sizes for card flips, stack and pot slides, finger,
 * sticker and timer-chip animations.
 */
using UnityEngine;

public class ETPGAnimations : MonoBehaviour
{
	public AnimationCurve cardFlipCurve;
	public AnimationCurve cardFlipHeightCurve;
	public float cardFlipTime;
	
	public AnimationCurve stackSlideCurve;
	public float stackSlideTime;
	public float stackSlideServerTime;
	
	public float potSlideTime;
	public float potSlideServerTime;

	public AnimationCurve fingerCurve;
	public float fingerTime;
	
	public AnimationCurve stickerCurve;
	public float stickerTime;
	public Vector2 stickerStartOffset;
	public Vector2 stickerEndOffset;
	public Vector2 stickerStartScale;
	public Vector2 stickerEndScale;
	public Vector2 stickerAlphaRange;
	
	public AnimationCurve timerChipCurve;
	public float timerChipTime;
	public float timerChipScaleChange;
	
	public float showCardScale = 1.3f;
	public float smallCardMargin = 15f;
	public float bigCardMargin = 10f;


	/// <summary>
	/// Server slide times begin equal to the local ones, so the minimum stays local until they are
	/// changed.
	/// </summary>
	public void Start(){
		stackSlideServerTime = stackSlideTime;
		potSlideServerTime = potSlideTime;
	}

	/// <summary>
	/// Uses the shorter slide time; for example, local 0.5 and server 0.3 gives 0.3.
	/// </summary>
	public float GetActualStackSlideTime(){
		return Mathf.Min(stackSlideTime, stackSlideServerTime);
	}
}
