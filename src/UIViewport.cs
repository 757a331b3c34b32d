/*
 * In each LateUpdate, the two corner transforms are projected through sourceCamera. The results
 * set the attached camera's viewport rect and orthographic size, so it renders only into that
 * screen region.
 */
using UnityEngine;

/// <summary>
/// Helper class that turns the attached camera into a viewport that's defined by the two targets.
/// </summary>

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// The rect is in screen fractions from the bottom-left. On a 1000x500 screen, tl
			// (100,400) and br (300,100) give x 0.1, y 0.2, width 0.2 and height 0.6.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// fullSize 1 with a rect height of 0.6 gives an orthographic size of 0.6.
			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
