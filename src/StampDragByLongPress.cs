/*
 * Times how long a pointer stays pressed on this object; once held past 1.5 seconds it logs a
 * message every frame until the pointer is released or leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StampDragByLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	private const float StartDragTime = 1.5f;
	private float pressedTime;
	private bool isPressed;

	private void Update()
	{
		if(isPressed)
		{
			pressedTime += Time.deltaTime;
			if(pressedTime > StartDragTime)
			{
				Debug.Log("StartDrag");
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		isPressed = true;
		pressedTime = 0f;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isPressed = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isPressed = false;
	}
}
