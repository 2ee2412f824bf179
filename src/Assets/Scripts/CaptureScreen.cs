/*
 * Saves a screenshot into a Screenshots folder beside the data folder whenever Space is pressed.
 */
using UnityEngine;
using System.IO;

public class CaptureScreen : MonoBehaviour
{
	public string screenshotName = "Screen_";
	
	// Use this for initialization
	void Start ()
	{
		if ( !Directory.Exists( Application.dataPath + "/../Screenshots" ) )
			Directory.CreateDirectory( Application.dataPath + "/../Screenshots" );
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( Input.GetKeyDown( KeyCode.Space ) )
		{
			ScreenShot();
		}
	}
	
	private void ScreenShot ()
	{
		// The file count numbers each image, and supersize 4 saves a 1920×1080 view at 7680×4320.
		Application.CaptureScreenshot( Application.dataPath + "/../Screenshots/" + screenshotName + ( Directory.GetFiles ( Application.dataPath + "/../Screenshots/" ).Length ).ToString() + ".png", 4 );
	}
}
