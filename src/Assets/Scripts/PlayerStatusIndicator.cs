/*
 * Each frame shows the assigned stats' health and clamped stamina as bar fills, and GameManager's
 * score string for stats.playerIndex; Hud assigns stats when it enables the indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusIndicator : MonoBehaviour 
{
	public Image healthBar;
	public Image staminaBar;
	public Text scoreView;
	public CharacterStats stats;

	private void Start()
	{

	}

	private void Update()
	{
		healthBar.fillAmount = stats.health;
		staminaBar.fillAmount = stats.clampedStamina;
		scoreView.text = GameManager.instance.GetScoreString(stats.playerIndex);
	}
}
