/*
 * Backs one button in a list of either outfit parts or levels. Each frame it shows the entry's
 * text or an unlock message and colours the button by lock state and alternating row. Clicking an
 * unlocked entry either applies the outfit part through CharacterCustomizer and closes its lists,
 * or sets the preferred level through LevelManager, refreshes LevelSelection if that succeeded,
 * and closes the level list.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutfitListEntry : MonoBehaviour 
{
	public OutfitManager.OutfitPartType category;
	public OutfitManager.OutfitPartInfo itemInfo;
	public int index = -1;
	public int listIndex = -1;
	public string text;
	public Text textView;
	private Button button;
	public ListEntryType entryType;

	public Color idleColor0;
	public Color idleColor1;
	public Color lockedColor;

	public enum ListEntryType
	{
		Outfit, Level
	}

	private void Start()
	{
		button = GetComponent<Button>();
		transform.localScale = Vector3.one;
		transform.localPosition = transform.localPosition + new Vector3 (0f, 0f, 10f);
	}

	private void Update()
	{
		transform.localScale = Vector3.one;
		textView.text = (isLocked)?"UNLOCKS AT LEVEL "+itemInfo.unlockLevel:text;
		ColorBlock colors = button.colors;
		// Even listIndex uses idleColor0 and odd uses idleColor1; lockedColor overrides both.
		colors.normalColor = ((!isLocked)?((listIndex % 2 == 0)?idleColor0:idleColor1):lockedColor);
		button.colors = colors;
	}

	public void OnSelected()
	{
		if (isLocked)
			return;

		switch (entryType)
		{
		case ListEntryType.Outfit:
			CharacterCustomizer.instance.Set (category, index);
			CharacterCustomizer.instance.HideAllLists ();
			break;
		case ListEntryType.Level:
			if(LevelManager.instance.SetPreferredLevel(listIndex, false))
			{
				LevelSelection.instance.OnLevelChanged();
			}
			LevelSelection.instance.HideLevelList();
			break;
		}
	}

	/// <summary>
	/// Replaces itemInfo with one that has only unlockLevel set, so level entries can use the same
	/// lock check as outfit parts.
	/// </summary>
	public void SetInfo(int unlockLevel)
	{
		this.itemInfo = new OutfitManager.OutfitPartInfo
		{
			unlockLevel = unlockLevel
		};
	}

	/// <summary>
	/// An entry is locked while its unlock level exceeds the player's current level; unlock level 5
	/// at level 4 is locked, and at level 5 it is open.
	/// </summary>
	private bool isLocked
	{
		get
		{
			return itemInfo.unlockLevel > PlayerLevel.CurrentLevel;
		}
	}
}
