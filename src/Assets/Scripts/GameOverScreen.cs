/*
 * Staggers a game-over panel. While its MenuRibbonGroup is open, unscaled time accumulates: the
 * score ribbon opens after scoreDelay seconds and the buttons after buttonsDelay. Otherwise the
 * timer resets and both ribbons are forced closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverScreen : MonoBehaviour
{
	private MenuRibbonGroup group;

	public MenuRibbon scoreView;

	public MenuRibbon buttonsView;

	private float delayTimer;

	public float scoreDelay = 1f;

	public float buttonsDelay = 3f;
	
	private void Start()
	{
		group = GetComponent<MenuRibbonGroup>();
		delayTimer = 0f;
	}

	private void Update()
	{
		if(group.state == MenuRibbon.RibbonState.Opened)
		{
			delayTimer += Time.unscaledDeltaTime;
			
			scoreView.state = delayTimer > scoreDelay ? MenuRibbon.RibbonState.Opened : MenuRibbon.RibbonState.Closed;
			buttonsView.state = delayTimer > buttonsDelay ? MenuRibbon.RibbonState.Opened : MenuRibbon.RibbonState.Closed;
		}
		else
		{
			delayTimer = 0f;
			scoreView.state = MenuRibbon.RibbonState.Closed;
			buttonsView.state = MenuRibbon.RibbonState.Closed;
		}
	}
}
