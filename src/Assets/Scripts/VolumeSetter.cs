/*
 * Settings panel that shows the saved volumes when opened and passes slider changes straight to
 * AudioManager, which stores them.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSetter : MonoBehaviour
{
	public Slider sfxSlider;
	public Slider musicSlider;

	public void Toggle ()
	{
		gameObject.SetActive( !gameObject.activeSelf );
	}

	private void OnEnable ()
	{
		sfxSlider.value = AudioManager.instance.sfxVolume;
		musicSlider.value = AudioManager.instance.musicVolume;
	}

	public void OnSFXChanged ( float val )
	{
		AudioManager.instance.SetSfxVolume( val );
	}

	public void OnMusicChanged ( float val )
	{
		AudioManager.instance.SetMusicVolume( val );
	}
}
