/*
 * Each frame, projects two marker transforms through the source camera into screen pixels. It then
 * sets this camera's normalized viewport rect to the box between them. Orthographic size scales
 * with the box height so content keeps its on-screen scale.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it cover only the specified transform.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;


    void Start()
    {
        mCam = GetComponent<Camera>();

        if (sourceCamera == null)
            sourceCamera = Camera.main;
    }

	void LateUpdate ()
    {
		if (topLeft != null && bottomRight != null)
        {
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport origin is bottom-left, so the bottom-right marker's y gives the rect's
			// bottom; e.g. tl=(100,500) and br=(300,200) on a 1000x1000 screen give x=0.1, y=0.2,
			// width 0.2, height 0.3.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
