/*
 * Each frame, moves this object in screen space so it sits a canvas-scaled offset above the face
 * list or pose list, whichever is higher, and never lets it drop below the world height it started
 * at. It converts positions with the main camera, adjusts only the screen y, then converts back.
 */
using UnityEngine;

public class BeautyBar : MonoBehaviour
{
    public Canvas canvas;
    public RectTransform faceListRectTransform    = null;
    public RectTransform poseListRectTransform    = null;

    /// <summary>
    /// World y captured in Start; it is the lowest height the object may take.
    /// </summary>
    private float initialY;
	private float OffsetY = 30f;

	// Use this for initialization
	void Start ()
    {
        initialY = transform.position.y;
    }
	
	// Update is called once per frame
	void Update ()
    {
        Vector3 faceScreenPos = Camera.main.WorldToScreenPoint(faceListRectTransform.transform.position);
        Vector3 poseScreenPos = Camera.main.WorldToScreenPoint(poseListRectTransform.transform.position);

            Vector3 scrScreenPos = Camera.main.WorldToScreenPoint(transform.position);
        if ( faceScreenPos.y + OffsetY * canvas.scaleFactor > scrScreenPos.y )
        {
            scrScreenPos.y = faceScreenPos.y + OffsetY * canvas.scaleFactor; 
        }

        if ( faceScreenPos.y + OffsetY * canvas.scaleFactor > scrScreenPos.y )
        {
            scrScreenPos.y = faceScreenPos.y + OffsetY * canvas.scaleFactor; 
        }

        // After the clamp above, the first test always holds, so this block sets y from the higher
        // list. Example: scaleFactor 2, face y 100, pose y 150 gives 150 + 60 = 210.
        if (faceScreenPos.y + OffsetY * canvas.scaleFactor <= scrScreenPos.y && faceScreenPos.y + 20f <= scrScreenPos.y)
        {
            float screenPosMax = Mathf.Max(faceScreenPos.y, poseScreenPos.y);
            scrScreenPos.y = screenPosMax + OffsetY * canvas.scaleFactor;
        }
        transform.position = Camera.main.ScreenToWorldPoint(scrScreenPos);

		// This floor is applied in world space after the conversion back.
		if (transform.position.y < initialY) {
			transform.position = new Vector3(transform.position.x, initialY, transform.position.z);
		}
    }
}
