using UnityEngine;

/// <summary>
/// Example script showing how to use a 2D UI with a 3D game.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{	
	/// <summary>
	/// The camera whose viewport will be used as a guide for the UI 2D.
	/// </summary>
	public Camera sourceCamera;
	
	/// <summary>
	/// If this value is specified, the camera will be cropped to the specified rectangle between these two transforms, and only that portion will be used for the UI 2D.
	/// </summary>
	public Transform topLeft, bottomRight;

	/// <summary>
	/// How many screen sizes will fit vertically within the 2D UI.
	/// The default value is 1.
	/// Lower values can be specified if you want smaller UI elements in the 2D setup,
	/// and higher values can be given if you want larger UI elements.
	/// </summary>

	public float fullSize = 1f;

	// Initial properties of the camera
	Camera mCam;
	
	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		// If either corner is unset, the camera is never touched.
		if (topLeft != null && bottomRight != null)
		{
			// Only topLeft's active state is checked. Hiding it turns this camera off.
			if (topLeft.gameObject.activeInHierarchy)
			{
				Vector3 topLeftPos = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 bottomRightPos = sourceCamera.WorldToScreenPoint(bottomRight.position);

                // Screen y grows upward, so the bottom edge comes from bottomRight. On a 1000x500
                // screen, with corners at (100,400) and (600,100), the rect is x 0.1, y 0.2, w
                // 0.5, h 0.6.
                Rect cameraViewport = new Rect(topLeftPos.x / Screen.width, bottomRightPos.y / Screen.height, (bottomRightPos.x - topLeftPos.x) / Screen.width, (topLeftPos.y - bottomRightPos.y) / Screen.height );
				// The size follows the cropped height, so UI scale matches the region. With
				// fullSize 1 and height 0.6 it is 0.6.
				float cameraSize = fullSize * cameraViewport.height;

				if (cameraViewport != mCam.rect) mCam.rect = cameraViewport;
				if (mCam.orthographicSize != cameraSize) mCam.orthographicSize = cameraSize;
				mCam.enabled = true;
			}
			else mCam.enabled = false;
		}
	}
}
