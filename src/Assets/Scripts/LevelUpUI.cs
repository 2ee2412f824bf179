/*
 * Animates a progress bar through the leveling steps queued in PlayerLevel. Show takes the first
 * step and activates the panel, which starts off-screen at x 2000 and slides to the centre. Once
 * centred, progress moves toward the step's right value; when it gets there, the next queued step
 * is loaded. When the queue is empty a timer runs out, the text changes and isDone is set. Setting
 * goAway slides the panel off to the left.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpUI : MonoBehaviour 
{
	private PlayerLevel.LevelingInfo levelingInfo;

	public Image progressBar;
	public Text levelText;

	private float progress;
	private float timer = 10f;
	private float targetProgress = 1f;

	public bool isLevelUp;
	public bool goAway;

	public bool isDone { get; set; }

	private void Start()
	{
		transform.localPosition = new Vector3 (2000f, 0f, 0f);
	}

	private void Update()
	{
		progressBar.fillAmount = progress;
		
		// The bar only animates once the panel has slid within 10 units of the centre.
		if(transform.localPosition.x < 10f)
		{
			// Moves 0.75 per unscaled second, so a full fill from 0 to 1 takes about 1.33 s.
			progress = Mathf.MoveTowards(progress, targetProgress, Time.unscaledDeltaTime * 0.75f);

			if(Mathf.Abs(progress - targetProgress) < 0.01f)
			{
				if(PlayerLevel.instance.levelingInfo.Count > 0)
				{
					this.levelingInfo = PlayerLevel.instance.levelingInfo.Dequeue();
					
					progress = this.levelingInfo.leftProgress;
					targetProgress = this.levelingInfo.rightProgress;
					progressBar.fillAmount = 0f;
					
					levelText.text = "PROGRESS TO LEVEL "+ this.levelingInfo.nextLevel;
				}
				else
				{
					// The timer counts down only after the queue is empty and the bar has reached
					// its target. Show sets it to 3 s.
					timer -= Time.unscaledDeltaTime;
					if(timer <= 0f)
					{
						levelText.text = "LEVEL UP!";
						isDone = true;
					}
				}
			}
		}
		

		if (goAway)
		{
			transform.localPosition = Vector3.Lerp (transform.localPosition, new Vector3 (-2000f, 0f, 0f), Time.unscaledDeltaTime * 4f);
		}
		else
		{
			transform.localPosition = Vector3.Lerp (transform.localPosition, Vector3.zero, Time.unscaledDeltaTime * 4f);
		}
	}

	public void Show()
	{
		// Show requires at least one queued leveling step.
		this.levelingInfo = PlayerLevel.instance.levelingInfo.Dequeue ();
		
		isDone = false;
		gameObject.SetActive (true);
		progress = levelingInfo.leftProgress;
		targetProgress = levelingInfo.rightProgress;
		timer = 3f;
		levelText.text = "PROGRESS TO LEVEL " + levelingInfo.nextLevel;
	}
}
