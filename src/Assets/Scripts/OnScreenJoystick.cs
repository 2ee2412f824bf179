/*
 * Turns pointer presses and drags on a UI element into a direction vector. Each event measures the
 * pointer's offset from the background's position, limits that offset to radius, moves the
 * foreground knob to it and updates direction. Releasing the pointer recentres the knob and zeroes
 * direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnScreenJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	private Vector2 origin;
	public Image background;
	public Image foreground;
	public float radius = 50f;
	private int touchID = -1;
	private Vector2 delta = new Vector2 (0f, 0f);

	public Vector2 direction { get; private set; }

	private void Start()
	{
		direction = Vector2.zero;
		origin = background.rectTransform.position;
	}

	private void Update()
	{

	}

	/// <summary>
	/// Vectors longer than 1 are normalised; shorter ones are returned unchanged.
	/// </summary>
	private Vector2 Clamp01(Vector2 d)
	{
		if (d.sqrMagnitude > 1) 
		{
			return d.normalized;
		}
		return d;
	}

	public void OnDrag(PointerEventData data)
	{
		UpdateDirection (data);
	}

	public void OnPointerDown(PointerEventData data)
	{
		UpdateDirection (data);
	}

	public void OnPointerUp(PointerEventData data)
	{
		foreground.transform.position = origin;
		direction = Vector2.zero;
	}

	private void UpdateDirection(PointerEventData data)
	{
		// Read on every event, so the current position of the background is used even if it has
		// moved.
		origin = background.rectTransform.position;
		delta.x = data.position.x - origin.x;
		delta.x = Mathf.Clamp(delta.x, -radius, radius);

		delta.y = data.position.y - origin.y;
		delta.y = Mathf.Clamp(delta.y, -radius, radius);

		// Clamping each axis bounds the offset to a square; this trims it to a circle, so (50,50)
		// with radius 50 becomes about (35.4,35.4).
		if (delta.magnitude > radius)
		{
			delta = delta.normalized * radius;
		}

		// The offset is negated, divided by half the radius and capped at length 1, so full
		// deflection is reached at half the radius. With radius 50, an offset of (25,0) gives
		// (-1,0) and (10,0) gives (-0.4,0).
		direction = Clamp01 (new Vector2 (-delta.x / (radius * 0.5f), -delta.y / (radius * 0.5f)));

		foreground.transform.localPosition = delta;
	}
}
