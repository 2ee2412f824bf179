using UnityEngine;
using UnityEngine.UI;

public class ScrollToFollowSelection : MonoBehaviour 
{
	public GameObject contentRoot;
	private Button[] buttons;

	private void Start()
	{
		buttons = contentRoot.GetComponentsInChildren<Button> ();
	}

	private void Update()
	{
	}
}
