using UnityEngine;

/// <summary>
///   <para>This component is used to keep the target in the same place on the screen. It can do legacy FOV zooming with perspective shift, or can do true stretch and trim zooming.</para>
/// </summary>
[AddComponentMenu("Sample Games/Common/PanCamera")]
public class PanCamera : MonoBehaviour
{
	public float minZoom;

	/// <summary>
	///   <para>Indicates the bounds of the camera's world as if it was under control of orthographic camera. Camera perspective mode should configure itself to look like that.</para>
	/// </summary>
	public float						leftX = 5;
	public float						rightX = -6;
	public float						topY = -15;
	public float						bottomY = 15;

	/// <summary>
	///   <para>Indicates the maximum and minimum viewable screen space offsets for the target. The offsets are expressed in normalized screen space ([0..1], [0..1]).</para>
	/// </summary>
	public float						xMinOffset = -0.05f;
	public float						xMaxOffset = 0.05f;
	
	public float						yMinOffset = -0.05f;
	public float						yMaxOffset = 0.05f;
	
	/// <summary>
	///   <para>What object to center and zoom onto.</para>
	/// </summary>
	public GameObject					target;
	public float						targetXOffset;
	public float						targetYOffset;

	/// <summary>
	///   <para>The higher the zoomFactor, the tighter the framing on the target.</para>
	/// </summary>
	public float						zoomFactor = 2.0f;
	
	/// <summary>
	///   <para>The fovRatio at which to stop getting zoomed in further. This is a safety guard for FOV zooming, and should be high enough for the different target aspect ratios one might anticipate.</para>
	/// </summary>
	public float						maxZoom = 13.3f;

	/// <summary>
	///   <para>A controlling factor for how fast the camera tracks its target.</para>
	/// </summary>
	public float						speedMultiplier = 0.5f;
	
	/// <summary>
	///   <para>Minimum tracking speed.</para>
	/// </summary>
	public float						minSpeed = 0.005f;

	/// <summary>
	///   <para>Maximum tracking speed.</para>
	/// </summary>
	public float						maxSpeed = 0.05f;

	public float						dampPercentage;		// 1.0 = no movement, 0.0 is max movement, and the values between 1.0 and 0.8 work well for slow camera movement

	/// <summary>
	///   <para>Should the camera track the target horizontally?</para>
	/// </summary>
	public bool							trackHorizontally = true;
 
 
	/// <summary>
	///   <para>Should the camera track the target vertically?</para>
	/// </summary>
	public bool							trackVertically = false;

	public bool							manualControl;
	public bool							trackFOV;

	public Camera						cam;
	public bool							zoom;
	
	public float						fov;

	private float						fovRatio = 1.0f;
	public float						currentXOffset;
	public float						currentYOffset;

	[HideInInspector]
	public float						speedMultiplierDefault;
	[HideInInspector]
	public float						minSpeedDefault;
	[HideInInspector]
	public float						maxSpeedDefault;

	private float						originalFOV;

	// Gate things
	private bool						useGate;
	private GameObject					outerGate;
	private Vector2						outerGateDim;
	private GameObject					innerGate;
	private Vector2						innerGateDim;
	private Vector2						originalGatePosition;
	public float						gateMaxHeight = 0.00125f;
	public float						gateYMinOffset = -0.05f;
	public float						gateYMaxOffset = 0.05f;
	public bool							trackGateVertically;
	private Vector2						lastScreenDim;

	// Error reporting.
	private bool						warned = false;		// Whether a warning/error message has been logged already.

	public void Start()
	{
		if (cam == null)
		{
			cam = gameObject.GetComponent<Camera>();
		}
		
		if (cam == null)
		{
			cam = Camera.main;
		}
		
		fov = cam.fieldOfView;
		originalFOV = cam.fieldOfView;

		speedMultiplierDefault = speedMultiplier;
		minSpeedDefault = minSpeed;
		maxSpeedDefault = maxSpeed;

		// Look for gate
		Transform gatePivot = gameObject.transform.parent.FindChild("GatePivot");
		if(gatePivot != null)
		{
			Transform gateOffset = gatePivot.FindChild("GateOffset");
			if(gateOffset != null && PosUnityHelper.GetChildCount(gateOffset) == 2)
			{
				outerGate = gateOffset.GetChild(0).gameObject;
				outerGateDim = GetDim(outerGate);
				innerGate = gateOffset.GetChild(1).gameObject;
				innerGateDim = GetDim(innerGate);
				// Ensure outer gate is actually outer
				if ((outerGateDim.x / outerGateDim.y) > (innerGateDim.x / innerGateDim.y))
				{
					GameObject tempGate = outerGate;
					outerGate = innerGate;
					innerGate = tempGate;
					Vector2 tempDim = outerGateDim;
					outerGateDim = innerGateDim;
					innerGateDim = tempDim;
				}

				originalGatePosition = innerGate.transform.localPosition;
				
				useGate = true;

				UpdateGate();
			}
		}
	}

	private void SyncGateToYOffset()
	{
		if(trackGateVertically)
		{
			float newGateOffset = (currentYOffset - gateYMinOffset) * (2 * gateMaxHeight) / (gateYMaxOffset - gateYMinOffset) - gateMaxHeight;
			newGateOffset = -Mathf.Clamp(newGateOffset, -gateMaxHeight, gateMaxHeight);
			innerGate.transform.localPosition = new Vector3(innerGate.transform.localPosition.x, 
			                                                newGateOffset, 
			                                                innerGate.transform.localPosition.z);
		}
	}

	private Vector2 GetDim(GameObject gate)
	{
		string[] nameParts = gate.name.Split('_');
		float width = int.Parse(nameParts[nameParts.Length - 2]) * 1.0f; // transform to float
		float height = int.Parse(nameParts[nameParts.Length - 1]) * 1.0f;
		return new Vector2(width, height);
	}
	
	public void LateUpdate()
	{
		if(useGate)
		{
			if((new Vector2(Screen.width, Screen.height)).Equals(lastScreenDim) == false)
			{
				UpdateGate();
			}
		}
		
		if(!manualControl) 
		{
			if(trackHorizontally || trackVertically)
			{
				// Ensure we have a valid target (the emergency brake)
				if(target == null || target.transform == null)
				{
					if(warned == false)
					{
						Debug.LogError("Missing target for camera: " + name);
						warned = true;
					}
					
					return;
				}
				
				Track();
			}
		}
		else					// Manual setting of all the zoom and tracking
			ManualControl();
	}

	private void UpdateGate()
	{
		fovRatio = (Screen.height * outerGateDim.x) / Screen.width / outerGateDim.y;
		cam.ResetProjectionMatrix();
		cam.fieldOfView = fovRatio * fov;
		SetVanishingPoint(cam, new Vector2(currentXOffset, currentYOffset));
		lastScreenDim = new Vector2(Screen.width, Screen.height);
	}

	public bool HasInnerGate()
	{
		return innerGate != null;
	}

	public Vector3 GetInnerGatePosition()
	{
		return innerGate.transform.localPosition;
	}

	public Vector3 GetOriginalGatePosition()
	{
		return originalGatePosition;
	}

	public void SetInnerGatePosition(Vector3 gatePosition)
	{
		innerGate.transform.localPosition = gatePosition;
		UpdateGate();
	}

	private void Track()
	{
		bool changed = false;
		
		// Initialize slew variables
		float speed = Time.deltaTime * speedMultiplier;
		float yOffset = getYOffset();
		float xOffset = getXOffset();

		// Calculate ratio out of Pythagorean theorem
		float xOffsetChange = 0;
		if(trackHorizontally)
			xOffsetChange = currentXOffset - xOffset;
		float yOffsetChange = 0;
		if(trackVertically)
			yOffsetChange = currentYOffset - yOffset;
		float linearDistance = Mathf.Sqrt(Mathf.Pow(xOffsetChange, 2) + Mathf.Pow(yOffsetChange, 2));
		if(linearDistance == 0)
			return;		// We're already up-to-date.

		// Don't allow the camera to move faster than the game logic, with a speed cap
		float framedSpeed = Mathf.Min(maxSpeed, Mathf.Max(minSpeed, linearDistance * speed));
		float normXOffset = Mathf.Abs(xOffsetChange / linearDistance * framedSpeed);
		float normYOffset = Mathf.Abs(yOffsetChange / linearDistance * framedSpeed);

		// Pan to the target (lerp)
		if(trackHorizontally && xOffsetChange != 0)
		{
			if (currentXOffset < xMaxOffset && xOffset > currentXOffset) 
			{
				currentXOffset = (1.0f - dampPercentage) * Mathf.Min(xOffset, Mathf.Min(xMaxOffset, currentXOffset + normXOffset));
				changed = true;
			}
			else if (currentXOffset > xMinOffset && xOffset < currentXOffset) 
			{
				currentXOffset = (1.0f - dampPercentage) * Mathf.Max(xOffset, Mathf.Max(xMinOffset, currentXOffset - normXOffset));
				changed = true;
			}
		}
		if(trackVertically && yOffsetChange != 0)
		{
			if (currentYOffset < yMaxOffset && yOffset > currentYOffset) 
			{
				currentYOffset = (1.0f - dampPercentage) * Mathf.Min(yOffset, Mathf.Min(yMaxOffset, currentYOffset + normYOffset));
				SyncGateToYOffset();
				changed = true;
			}
			else if (currentYOffset > yMinOffset && yOffset < currentYOffset) 
			{
				currentYOffset = (1.0f - dampPercentage) * Mathf.Max(yOffset, Mathf.Max(yMinOffset, currentYOffset - normYOffset));
				SyncGateToYOffset();
				changed = true;
			}
		}
		
		if(changed && PosUnityHelper.IsActive(cam.gameObject))
		{
			// speed gets baked into the currentOffset.
			SetVanishingPoint(cam, new Vector2(currentXOffset, currentYOffset));
		}
	}

	private float getXOffset()
	{
		// calculations for percentage
		float xOffset = (target.transform.position.x - rightX) * (xMaxOffset - xMinOffset) / (leftX - rightX) + xMinOffset;
		xOffset += targetXOffset;

		return xOffset;
	}

	private float getYOffset()
	{
		// calculations for percentage
		float yOffset = ( target.transform.position.z - topY ) * ( yMaxOffset - yMinOffset ) / ( bottomY - topY ) + yMinOffset;
		yOffset += targetYOffset;
		
		return yOffset;
	}

	private void ManualControl()
	{
		cam.ResetProjectionMatrix();
		if (zoom && zoomFactor >= 1.0f)
		{
			float tempFov = fovRatio * fov / zoomFactor;
			// guard against too aggressive zooming.
			if (tempFov < minZoom)
				tempFov = minZoom;
			if (tempFov > maxZoom)
				tempFov = maxZoom;
			cam.fieldOfView = tempFov;
		}
		else
		{
			if(!trackFOV)
			{
				cam.fieldOfView = fovRatio * fov;
			}
			else
			{
				// causes the zoom level to change. we now dont pan/tilt
				cam.fieldOfView = fov - (1.0f * (target.transform.position.x*1.0f)) - (0.65f*(target.transform.position.z*-1.0f));
				if(cam.fieldOfView < 11.75)
				{
					cam.fieldOfView = 11.75f;
				}
			
			}
		}

		// No matter what we do, we need to pan the camera.
		SetVanishingPoint(cam, new Vector2(currentXOffset, currentYOffset));
	}
	
	//0,0 is center
	private void SetVanishingPoint(Camera cam, Vector2 perspectiveOffset)
	{
		Matrix4x4 frustrum = cam.projectionMatrix;

		float width = 2.0f * cam.nearClipPlane / frustrum.m00;
		float height= 2.0f * cam.nearClipPlane / frustrum.m11;

		float left = -width / 2.0f - perspectiveOffset.x;
		float right = left + width;
		float bottom = -height / 2.0f - perspectiveOffset.y;
		if(useGate)
		{
			float hiddenHeight = height / fovRatio - height;
			float gateOffset = (hiddenHeight / 2) * (innerGate.transform.localPosition.y / gateMaxHeight);
			bottom += gateOffset;
		}
		float top = bottom + height;
		
		cam.projectionMatrix = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);

	}
 
	private Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
	{
		float x = 2.0f * near / (right - left);
		float y = 2.0f * near / (top - bottom);
 
		float a = (right + left) / (right - left);
		float b = (top + bottom) / (top - bottom);
		float c = -(far + near) / (far - near);
		float d = -(2.0f * far * near) / (far - near);
		float e = -1.0f;
 
	    Matrix4x4 m = new Matrix4x4();
	    m[0, 0] = x;  m[0,1] = 0;  m[0,2] = a;  m[0,3] = 0;
	    m[1, 0] = 0;  m[1,1] = y;  m[1,2] = b;  m[1,3] = 0;
	    m[2, 0] = 0;  m[2,1] = 0;  m[2,2] = c;  m[2,3] = d;
	    m[3, 0] = 0;  m[3,1] = 0;  m[3,2] = e;  m[3,3] = 0;
	    return m;
	}

	public void setFOV(float arg1)
	{
		fov = arg1;
	}

	public float getOriginalFOV()
	{
		return originalFOV;
	}

	public void setManualControl(bool arg1)
	{
		manualControl = arg1;
	}

	public bool getManualControl()
	{
		return manualControl;
	}

	public void setOffset(float arg1, float arg2)
	{
		currentXOffset = arg1;
		currentYOffset = arg2;
	}
}
