/*
 * Slides a panel horizontally between closed and open positions in the same way MenuRibbon does,
 * and owns the MenuRibbon children it finds at Start, registering itself as their parent.
 * ShowRibbon leaves only the given ribbon open, and HideRibbons closes them all.
 */
using UnityEngine;

public class MenuRibbonGroup : MonoBehaviour 
{
	private MenuRibbon[] ribbons;
	public float openPosition;
	private RectTransform rect;
	public MenuRibbon.RibbonState state = MenuRibbon.RibbonState.Closed;
	public float closedPosition = -200f;

	private void Start()
	{
		rect = GetComponent<RectTransform>();
		// GetComponentsInChildren skips inactive objects by default, so ribbons that are inactive
		// at Start get no parent.
		ribbons = GetComponentsInChildren<MenuRibbon>();
		for(int i=0; i < ribbons.Length;i++)
		{
			ribbons[i].parent = this;
		}
	}
	
	private void Update()
	{
		// Each frame covers 20 times unscaled deltaTime of the remaining x distance, keeping y and
		// z.
		rect.localPosition = Vector3.Lerp (rect.localPosition, new Vector3 (state == MenuRibbon.RibbonState.Closed?closedPosition:openPosition, rect.localPosition.y, rect.localPosition.z), Time.unscaledDeltaTime * 20f);
	}

	public void ShowRibbon(MenuRibbon ribbon)
	{
		for(int i=0; i < ribbons.Length;i++)
		{
			// If the given ribbon is not in this group, every ribbon closes.
			ribbons[i].state = (ribbons[i] == ribbon?MenuRibbon.RibbonState.Opened:MenuRibbon.RibbonState.Closed);
		}
	}

	public void HideRibbons()
	{
		for(int i=0; i < ribbons.Length;i++)
		{
			ribbons[i].state = MenuRibbon.RibbonState.Closed;
		}
	}
}
