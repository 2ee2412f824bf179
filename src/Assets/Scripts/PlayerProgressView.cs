/*
 * Each frame copies the player's level and the progress toward the next level from
 * PlayerLevel.instance into a label and a fill bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerProgressView : MonoBehaviour 
{
	public Text levelLabel;
	public Image progressBar;
	
	private void Start()
	{
	}
	
	private void Update()
	{
		levelLabel.text = PlayerLevel.instance.playerLevel.ToString();
		progressBar.fillAmount = PlayerLevel.instance.currentLevelProgress;
	}
}
