/*
 * Spins dotParent clockwise each frame at waitSpeed degrees per second, scaled by Time.deltaTime,
 * so 360 gives one turn per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitCircleManager : MonoBehaviour {

	public GameObject waitCircle;
    public RectTransform dotParent;
    public float waitSpeed = 360;


    private void Start() {
	}
	
	// Update is called once per frame
	private void Update ()
	{
		dotParent.Rotate(new Vector3(0, 0, -waitSpeed * Time.deltaTime));
	}

    
}
