/*
 * Lets two players choose outfits, stores each choice in PlayerPrefs, and moves a preview camera
 * around a level. Start loads both saved outfits into characterPrefabs. If a player has none, a
 * start outfit comes from OutfitManager and is saved. SetPreviewPositions hands over a level: its
 * cameras become drift anchors and, on the next Update, SetPositions spawns the characters at its
 * non-AI spawn points. Set saves a chosen part under the targetID player's key and applies it to
 * both the live character and its prefab. While isActive the camera follows the targeted
 * character; otherwise it drifts between anchors, so Update needs cameraAnchors set first.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class CharacterCustomizer : MonoBehaviour
{
	public Button skinsButton;

	public Button faceButton;

	public Button hatButton;

	public Button topButton;

	public Button bottomButton;

	public CharacterOutfit[] characters;

	public int targetID;

	public Camera viewCamera;

	public bool isActive;

	public GameObject[] itemLists;

	/// <summary>
	/// Index into cameraAnchors of the anchor the idle camera is drifting toward.
	/// </summary>
	private int targetAnchor;

	private Transform[] cameraAnchors;

	private Vector3 velocity;

	/// <summary>
	/// Lists are activated in Start and hidden on the first Update, so each stays active for
	/// exactly one frame.
	/// </summary>
	private bool _listsUpdated = false;

	private const string outfitKeyPrefix = "PLAYER_OUTFIT_";

	private Level previewLevel;

	/// <summary>
	/// Raised by SetPreviewPositions and cleared by SetPositions, so characters are spawned once
	/// per request rather than every frame.
	/// </summary>
	private bool setPositionsRequested;

	/// <summary>
	/// Outfit templates per player, indexed like characters; Load and Set write into them so a
	/// respawned character keeps its chosen parts.
	/// </summary>
	public CharacterOutfit[] characterPrefabs;

	public static CharacterCustomizer instance
	{
		get;
		private set;
	}

	public CharacterOutfit CurrentCharacter
	{
		get
		{
			return characters[targetID];
		}
	}

	private void Awake()
	{
		instance = this;
		// Two slots, one per player, left null until SetPositions fills them.
		characters = new CharacterOutfit[2];
	}

	private void Start()
	{
		Load();
		for (int i = 0; i < itemLists.Length; i++)
		{
			itemLists[i].gameObject.SetActive(true);
		}
	}

	private void Update()
	{
		if(!_listsUpdated)
		{
			_listsUpdated = true;
			this.HideAllLists();
		}

		if (isActive && characters[targetID].gameObject)
		{
			// Eases toward a point 5 units in front of the character and 2.2 up, while turning to
			// look at its head.
			viewCamera.transform.position = Vector3.Lerp(viewCamera.transform.position, characters[targetID].transform.position + characters[targetID].transform.forward * 5f + Vector3.up * 2.2f, Time.deltaTime * 2f);
			viewCamera.transform.rotation = Quaternion.Lerp(viewCamera.transform.rotation, Quaternion.LookRotation(characters[targetID].character.head.transform.position - viewCamera.transform.position, Vector3.up), Time.deltaTime * 2f);
		}
		else
		{
			// cameraAnchors may have been replaced by a shorter array in SetPreviewPositions, so a
			// stale index falls back to 0.
			if (targetAnchor > cameraAnchors.Length - 1)
			{
				targetAnchor = 0;
			}
			if (cameraAnchors[targetAnchor])
			{
				// Within 0.5 units of the anchor a new random anchor is picked, which may be the
				// same one again.
				if (Vector3.Distance(viewCamera.transform.position, cameraAnchors[targetAnchor].position) < 0.5f)
				{
					targetAnchor = UnityEngine.Random.Range(0, cameraAnchors.Length);
				}
				// Velocity builds toward the anchor and is multiplied by 0.69 each frame below,
				// giving a damped glide rather than a jump.
				velocity += (cameraAnchors[targetAnchor].position - viewCamera.transform.position).normalized * Time.deltaTime * 2f;
				viewCamera.transform.position += velocity * Time.deltaTime;
				viewCamera.transform.rotation = Quaternion.Slerp(viewCamera.transform.rotation, cameraAnchors[targetAnchor].rotation, Time.deltaTime * 0.02f);
				velocity *= 0.69f;
			}
		}
		SetPositions();
	}

	public void SetTarget(int id)
	{
		targetID = id;
	}

	public void Set(OutfitManager.OutfitPartType category, int index)
	{
		// The choice is persisted before it is applied, under the key for the current targetID.
		Save((int)category, index);
		switch (category)
		{
			case OutfitManager.OutfitPartType.Skin:
				CurrentCharacter.skinID = index;
				// The prefab gets the same value so the next SetPositions respawn keeps it.
				characterPrefabs[targetID].skinID = index;
				CurrentCharacter.UpdateTexture();
				skinsButton.Select();
				break;
			case OutfitManager.OutfitPartType.Head:
				CurrentCharacter.SetHeadPiece(index);
				characterPrefabs[targetID].SetHeadPiece(index);
				hatButton.Select();
				break;
			case OutfitManager.OutfitPartType.Face:
				CurrentCharacter.SetFaceProp(index);
				characterPrefabs[targetID].SetFaceProp(index);
				faceButton.Select();
				break;
			case OutfitManager.OutfitPartType.Torso:
				CurrentCharacter.upperID = index;
				characterPrefabs[targetID].upperID = index;
				CurrentCharacter.UpdateTexture();
				topButton.Select();
				break;
			case OutfitManager.OutfitPartType.Legs:
				CurrentCharacter.lowerID = index;
				characterPrefabs[targetID].lowerID = index;
				CurrentCharacter.UpdateTexture();
				bottomButton.Select();
				break;
		}
	}

	public void SetEnabled(bool state)
	{
		isActive = state;
	}

	public void ToggleItemList(int id)
	{
		// The state is read before HideAllLists, which would otherwise make every list look closed
		// and toggling could never close one.
		bool activeSelf = itemLists[id].activeSelf;
		HideAllLists();
		itemLists[id].SetActive(!activeSelf);
		if (!activeSelf)
		{
			Button[] buttons = itemLists[id].GetComponentsInChildren<Button>();
			// Opening a list selects its first Button, so each list needs at least one Button
			// child.
			buttons[0].Select();
		}
	}

	public void ShowItemList(int id)
	{
		HideAllLists();
		itemLists[id].SetActive(true);
		Button[] buttons = itemLists[id].GetComponentsInChildren<Button>();
		buttons[0].Select();
	}

	public void HideAllLists()
	{
		for (int i = 0; i < itemLists.Length; i++)
		{
			itemLists[i].SetActive(false);
		}
	}

	private void Save(int cat, int id)
	{
		// Key is prefix, player, "_CAT_", category; player 1, category 3 gives
		// "PLAYER_OUTFIT_1_CAT_3".
		PlayerPrefs.SetInt(outfitKeyPrefix + targetID + "_CAT_" + cat, id);
		PlayerPrefs.Save();
	}

	private void Save(int cat, int id, int playerID)
	{
		PlayerPrefs.SetInt(outfitKeyPrefix + playerID + "_CAT_" + cat, id);
		PlayerPrefs.Save();
	}

	private void Load()
	{
		for (int i = 0; i < 2; i++)
		{
			// Only the category-0 key is checked; if it exists, the other four categories are read
			// with 0 as default.
			if (!PlayerPrefs.HasKey(outfitKeyPrefix + i + "_CAT_0"))
			{
				Debug.Log("Player " + i + ": no outfit data found. Generating..");

				// Start outfit values are written into the prefab and then saved as categories 0
				// to 4 in skin, head, face, upper, lower order.
				OutfitManager.instance.GetPlayerStartOutfit(out characterPrefabs[i].skinID, out characterPrefabs[i].headPieceID, out characterPrefabs[i].facePropID, out characterPrefabs[i].upperID, out characterPrefabs[i].lowerID);
				Save(0, characterPrefabs[i].skinID, i);
				Save(1, characterPrefabs[i].headPieceID, i);
				Save(2, characterPrefabs[i].facePropID, i);
				Save(3, characterPrefabs[i].upperID, i);
				Save(4, characterPrefabs[i].lowerID, i);
			}
			else
			{
				characterPrefabs[i].skinID = PlayerPrefs.GetInt(outfitKeyPrefix + i + "_CAT_0", 0);
				characterPrefabs[i].headPieceID = PlayerPrefs.GetInt(outfitKeyPrefix + i + "_CAT_1", 0);
				characterPrefabs[i].facePropID = PlayerPrefs.GetInt(outfitKeyPrefix + i + "_CAT_2", 0);
				characterPrefabs[i].upperID = PlayerPrefs.GetInt(outfitKeyPrefix + i + "_CAT_3", 0);
				characterPrefabs[i].lowerID = PlayerPrefs.GetInt(outfitKeyPrefix + i + "_CAT_4", 0);
			}
		}
	}

	/// <summary>
	/// Same load-or-generate rule as the private Load, but for one player and returned through out
	/// parameters instead of written to prefabs.
	/// </summary>
	public void Load(int index, out int skin, out int head, out int face, out int shirt, out int pants)
	{
		if (!PlayerPrefs.HasKey(outfitKeyPrefix + index + "_CAT_0"))
		{
			OutfitManager.instance.GetPlayerStartOutfit(out skin, out head, out face, out shirt, out pants);
			Save(0, skin, index);
			Save(1, head, index);
			Save(2, face, index);
			Save(3, shirt, index);
			Save(4, pants, index);
		}
		else
		{
			skin = PlayerPrefs.GetInt(outfitKeyPrefix + index + "_CAT_0", 0);
			head = PlayerPrefs.GetInt(outfitKeyPrefix + index + "_CAT_1", 0);
			face = PlayerPrefs.GetInt(outfitKeyPrefix + index + "_CAT_2", 0);
			shirt = PlayerPrefs.GetInt(outfitKeyPrefix + index + "_CAT_3", 0);
			pants = PlayerPrefs.GetInt(outfitKeyPrefix + index + "_CAT_4", 0);
		}
	}

	private void SetPositions()
	{
		if (this.previewLevel)
		{
			if (!this.setPositionsRequested)
			{
				return;
			}
			this.setPositionsRequested = false;
			// Spawn points are walked in order; AI points are skipped and the first two others get
			// player 0 then player 1.
			Spawnpoint[] spawnpoints = this.previewLevel.GetComponentsInChildren<Spawnpoint>();
			int characterIndex = 0;
			for (int i = 0; i < spawnpoints.Length; i++)
			{
				if (spawnpoints[i].spawnType != Spawnpoint.SpawnType.AI)
				{
					// The new character is created before the old one is destroyed, and the loop
					// stops after two; with fewer than two player spawn points, the remaining
					// slots stay as they were.
					CharacterOutfit newChar = Instantiate(this.characterPrefabs[characterIndex], spawnpoints[i].transform.position, spawnpoints[i].transform.rotation);
					if (this.characters[characterIndex])
					{
						DestroyImmediate(this.characters[characterIndex].gameObject);
					}
					this.characters[characterIndex] = newChar;
					this.characters[characterIndex].gameObject.SetActive(true);
					characterIndex++;
					if (characterIndex > 1)
					{
						return;
					}
				}
			}
		}
	}

	public void SetPreviewPositions(Level level)
	{
		this.setPositionsRequested = true;
		this.previewLevel = level;
		// Every camera in the level becomes an anchor; the view camera snaps to the first, so the
		// level needs at least one camera.
		Camera[] cameras = level.GetComponentsInChildren<Camera>();
		this.cameraAnchors = new Transform[cameras.Length];
		for (int i = 0; i < cameras.Length; i++)
		{
			this.cameraAnchors[i] = cameras[i].transform;
		}
		if (this.viewCamera)
		{
			this.viewCamera.transform.position = this.cameraAnchors[0].position;
			this.viewCamera.transform.rotation = this.cameraAnchors[0].rotation;
		}
	}
}
