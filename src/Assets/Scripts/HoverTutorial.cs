using UnityEngine;

public class HoverTutorial : MonoBehaviour
{
	public GameObject tutorialObject;

	private void Start()
	{
		var button = GetComponent<UnityEngine.UI.Button>();
	}

	public void OnTargetInteract()
	{
		Destroy(tutorialObject);
		Destroy(this);
	}
}
