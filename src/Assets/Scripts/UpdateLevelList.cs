/*
 * At Start, fills a scroll list with one entry per level from LevelManager, showing its name and
 * unlock level.
 */
using UnityEngine;

public class UpdateLevelList : MonoBehaviour
{
	public OutfitListEntry entryPrefab;
	public Transform contentList;

	private void Start ()
	{
		for (int i = 0; i < LevelManager.instance.levels.Length; i++)
		{
			var l = Instantiate( entryPrefab );
			l.text = LevelManager.instance.levels[i].friendlyName;
			l.entryType = OutfitListEntry.ListEntryType.Level;
			l.index = i;
			l.listIndex = i;
			l.transform.SetParent( contentList );
			l.SetInfo( LevelManager.instance.levels[i].unlockLevel );
		}
	}
}
