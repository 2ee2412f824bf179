/*
 * Rotates a set of result labels while its ribbon is open. The first label gets statistics text on
 * init. Every changeRate seconds, or as soon as the level-up panel finishes, the current label is
 * nudged left and the next one in the cycle takes over. If PlayerLevel asks for the leveling UI,
 * the next swap shows LevelUpUI with an empty label; later swaps send the panel away and show a
 * single "LEVEL UP!" label if a level-up occurred. MoveLabels eases the current label to the
 * centre and the previous one off to the left, then parks it at the right edge.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultViewer : MonoBehaviour 
{
	public MenuRibbon ribbon;
	public Text[] labels;

	public float changeRate = 4f;
	private int currentLabelIndex;
	private int previousLabelIndex = -1;

	private float changeTimer;

	public float fontScaleMultiplier = 0.5f;
	public int minFontSize = 16;
	public int maxFontSize = 32;

	private bool showLevelupUI;
	public LevelUpUI levelUpUI;
	
	private bool showLevelupLabel;

	private bool isInitialized;

	private void Start()
	{
		
	}

	private void Update()
	{
		if (ribbon.state == MenuRibbon.RibbonState.Opened)
		{
			// Latched while the ribbon is open and cleared by the swap that shows LevelUpUI.
			if(PlayerLevel.instance.showLevelingUI)
			{
				showLevelupUI = true;
			}

			if(!isInitialized)
			{
				Init();
			}

			changeTimer += Time.unscaledDeltaTime;
			// The finished level-up panel forces an early swap; that swap sets goAway, so this
			// condition fires once.
			if(changeTimer > changeRate || (levelUpUI.isDone && !levelUpUI.goAway))
			{
				// The incoming label eases toward 0 from 2000 and never quite reaches it, so this
				// nudge puts it at x <= 0 and MoveLabels will slide it out.
				labels[currentLabelIndex].transform.localPosition = new Vector3(-0.01f, 0f, 0f);
				changeTimer = 0f;
				SwapLabels();
			}
			
			MoveLabels();
		}
	}

	private void Init()
	{
		if(!isInitialized)
		{
			labels[currentLabelIndex].text = StatisticsManager.instance.GetStatisticsInfo();
		}
		isInitialized = true;
	}

	private void SwapLabels()
	{
		if (showLevelupUI)
		{
			levelUpUI.Show();
			//check if level up was encountered in this set of menus
			showLevelupLabel = PlayerLevel.instance.levelUpEncountered;
			showLevelupUI = false;

			previousLabelIndex = currentLabelIndex;
			currentLabelIndex++;
			// Wraps the index, so with 3 labels the order is 0, 1, 2, 0.
			if (currentLabelIndex > labels.Length - 1)
				currentLabelIndex = 0;
			labels[currentLabelIndex].text = string.Empty;
		}
		else if(!showLevelupUI || levelUpUI.isDone)
		{
			levelUpUI.goAway = true;
			previousLabelIndex = currentLabelIndex;
			currentLabelIndex++;
			if (currentLabelIndex > labels.Length - 1) 
				currentLabelIndex = 0;

			if (showLevelupLabel)
			{
				labels[currentLabelIndex].text = "LEVEL UP!";
				// Longer text gets a smaller font. With max 32 and multiplier 0.5, "LEVEL UP!" (9
				// characters) gives 27, and a 40-character text gives 12, which is clamped to 16.
				labels[currentLabelIndex].fontSize = (int)Mathf.Clamp (maxFontSize - labels[currentLabelIndex].text.Length * fontScaleMultiplier, minFontSize, maxFontSize);
				showLevelupLabel = false;
			}
			else
			{
				labels[currentLabelIndex].text = StatisticsManager.instance.GetStatisticsInfo ();
				labels[currentLabelIndex].fontSize = (int)Mathf.Clamp (maxFontSize - labels[currentLabelIndex].text.Length * fontScaleMultiplier, minFontSize, maxFontSize);
			}
		}
	}

	private void MoveLabels()
	{
		for (int i = 0; i < labels.Length; i++) 
		{
			if (i == currentLabelIndex)
			{
				labels[i].transform.localPosition = Vector3.Lerp (labels[i].transform.localPosition, Vector3.zero, Time.unscaledDeltaTime * 4f);
			}
			else if (i == previousLabelIndex)
			{
				// Only labels at or left of the centre slide out; a label parked at 2000 stays
				// there.
				if (labels[i].transform.localPosition.x <= 0f)
				{
					labels[i].transform.localPosition = Vector3.Lerp (labels[i].transform.localPosition, new Vector3 (-2000f, 0f, 0f), Time.unscaledDeltaTime * 4f);

					// Once almost off the left edge, the label jumps to the right edge and waits
					// there until it becomes current again.
					if (labels[i].transform.localPosition.x < -1990f)
					{
						labels[i].transform.localPosition = new Vector3 (2000f, 0f, 0f);
					}
				}
			}
		}
	}
}
