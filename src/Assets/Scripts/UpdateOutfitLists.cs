/*
 * At Start, builds the outfit lists from OutfitManager. Skins get one colored entry each, while
 * hats, face props, tops and pants get a leading NONE entry followed by one named entry per item.
 * The buttons in each list are then linked into a vertical loop for directional navigation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateOutfitLists : MonoBehaviour
{
	public Transform skinList;
	public Transform hatList;
	public Transform faceList;
	public Transform topList;
	public Transform pantsList;

	public OutfitListEntry entryPrefab;

	bool listsUpdated = false;

	private void Start ()
	{
		UpdateLists();
	}

	private void UpdateLists ()
	{
		OutfitListEntry l;
		for (int i = 0; i < OutfitManager.instance.skins.Length; i++)
		{
			l = Instantiate( entryPrefab );
			l.text = string.Empty;
			l.category = OutfitManager.OutfitPartType.Skin;
			// Skin entries carry no text; the Image shows the preview color, and the normal tint
			// and both idle colors are 0.9 grey, which multiplies that color.
			l.GetComponent<Image>().color = OutfitManager.instance.skins[i].previewColor;
			ColorBlock cb = l.GetComponent<Button>().colors;
			cb.normalColor = new Color ( 0.9f, 0.9f, 0.9f, 1f );
			cb.highlightedColor = Color.white;
			l.GetComponent<Button>().colors = cb;
			l.idleColor0 = new Color ( 0.9f, 0.9f, 0.9f, 1f );
			l.idleColor1 = new Color ( 0.9f, 0.9f, 0.9f, 1f );
			// For skins index and listIndex are both the array position.
			l.index = i;
			l.listIndex = i;
			l.itemInfo = OutfitManager.instance.skins[i];
			l.transform.SetParent( skinList );
		}

		l = Instantiate( entryPrefab );
		l.text = "NONE";
		l.category = OutfitManager.OutfitPartType.Head;
		// Index -1 with text NONE stands for no item in this slot; no listIndex or itemInfo is
		// set.
		l.index = -1;
		l.GetComponent<RectTransform>().SetParent( hatList );

		for (int i = 0; i < OutfitManager.instance.hats.Length; i++)
		{
			l = Instantiate( entryPrefab );
			l.text = OutfitManager.instance.hats[i].name;
			l.category = OutfitManager.OutfitPartType.Head;
			// index comes from the item itself, so it can differ from listIndex, which is the
			// position.
			l.index = OutfitManager.instance.hats[i].index;
			l.listIndex = i;
			l.itemInfo = OutfitManager.instance.hats[i];
			l.GetComponent<RectTransform>().SetParent( hatList );
		}

		l = Instantiate( entryPrefab );
		l.text = "NONE";
		l.category = OutfitManager.OutfitPartType.Face;
		l.index = -1;
		l.GetComponent<RectTransform>().SetParent( faceList );

		for (int i = 0; i < OutfitManager.instance.faceProps.Length; i++)
		{
			l = Instantiate( entryPrefab );
			l.text = OutfitManager.instance.faceProps[i].name;
			l.category = OutfitManager.OutfitPartType.Face;
			l.index = OutfitManager.instance.faceProps[i].index;
			l.listIndex = i;
			l.itemInfo = OutfitManager.instance.faceProps[i];
			l.GetComponent<RectTransform>().SetParent( faceList );
		}

		l = Instantiate( entryPrefab );
		l.text = "NONE";
		l.category = OutfitManager.OutfitPartType.Torso;
		l.index = -1;
		l.GetComponent<RectTransform>().SetParent( topList );

		for (int i = 0; i < OutfitManager.instance.shirts.Length; i++)
		{
			l = Instantiate( entryPrefab );
			l.text = OutfitManager.instance.shirts[i].name;
			l.category = OutfitManager.OutfitPartType.Torso;
			l.index = OutfitManager.instance.shirts[i].index;
			l.listIndex = i;
			l.itemInfo = OutfitManager.instance.shirts[i];
			l.GetComponent<RectTransform>().SetParent( topList );
		}

		l = Instantiate( entryPrefab );
		l.text = "NONE";
		l.category = OutfitManager.OutfitPartType.Legs;
		l.index = -1;
		l.GetComponent<RectTransform>().SetParent( pantsList );

		for (int i = 0; i < OutfitManager.instance.pants.Length; i++)
		{
			l = Instantiate( entryPrefab );
			l.text = OutfitManager.instance.pants[i].name;
			l.category = OutfitManager.OutfitPartType.Legs;
			l.index = OutfitManager.instance.pants[i].index;
			l.listIndex = i;
			l.itemInfo = OutfitManager.instance.pants[i];
			l.GetComponent<RectTransform>().SetParent( pantsList );
		}

		Debug.Log( "Updating UInav" );

		Transform[] lists = new Transform[] { skinList, hatList, faceList, topList, pantsList };

		for (int j = 0; j < lists.Length; j++)
		{
			Transform list = lists[j];

			// Buttons are collected in hierarchy order, including any nested ones.
			Button[] buttons = list.GetComponentsInChildren<Button>();

			Debug.Log( "Category " + lists[j].name + " has " + buttons.Length + " buttons" );

			for (int i = 0; i < buttons.Length; i++)
			{
				// Wraps at both ends: with 4 buttons, button 3 goes down to 0 and button 0 goes up
				// to 3.
				int next = ( i + 1 ) % buttons.Length;
				int prev = i - 1 < 0 ? buttons.Length - 1 : i - 1;

				Navigation n = buttons[i].navigation;
				// Explicit mode uses only these links, so left and right lead nowhere.
				n.mode = Navigation.Mode.Explicit;
				n.selectOnDown = buttons[next];
				n.selectOnUp = buttons[prev];

				buttons[i].navigation = n;
			}
		}
	}
}
