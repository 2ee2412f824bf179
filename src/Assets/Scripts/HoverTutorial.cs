/*
 * On target interaction, destroys the tutorial object and this component.
 */
using UnityEngine;

public class HoverTutorial : MonoBehaviour
{
	public GameObject tutorialObject;

	public void OnTargetInteract()
	{
		Destroy(tutorialObject);
		Destroy(this);
	}
}
