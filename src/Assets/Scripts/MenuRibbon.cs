/*
 * Slides a UI element along x between closedPosition and openPosition according to state, easing
 * on unscaled time so it still moves while the game is paused. Show asks the owning
 * MenuRibbonGroup, which is assigned in that group's Start, to open this ribbon and close its
 * siblings.
 */
using UnityEngine;

public class MenuRibbon : MonoBehaviour 
{
	public enum RibbonState
	{
		Opened, Closed
	}

	[HideInInspector]
	public MenuRibbonGroup parent;
	public float openPosition;
	private RectTransform rect;
	public float closedPosition = -80f;
	public RibbonState state = RibbonState.Closed;

	private void Start()
	{
		rect = GetComponent<RectTransform> ();
	}

	private void Update()
	{
		rect.localPosition = Vector3.Lerp (rect.localPosition, new Vector3 (state == RibbonState.Closed?closedPosition:openPosition, rect.localPosition.y, rect.localPosition.z), Time.unscaledDeltaTime * 20f);
	}

	public void Show()
	{
		// parent stays null when the ribbon is not under a group, and then Show does nothing.
		if(parent)
		{
			parent.ShowRibbon(this);
		}
	}
}
