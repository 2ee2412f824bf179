/*
 * Applies the stored graphics quality at Start, falling back to the current level when none is
 * saved. SetQuality applies a level and saves it to PlayerPrefs straight away. Toggle shows or
 * hides this object.
 */
using UnityEngine;

public class QualitySettingsSetter : MonoBehaviour 
{
	private void Start()
	{
		SetQuality(PlayerPrefs.GetInt("LANRATO_GRAPHICS_QUALITY", QualitySettings.GetQualityLevel()));
	}

	public void SetQuality(int level)
	{
		// Passing true also applies the changes Unity marks as expensive, such as anti-aliasing.
		QualitySettings.SetQualityLevel(level, true);
		PlayerPrefs.SetInt("LANRATO_GRAPHICS_QUALITY", level);
		PlayerPrefs.Save ();
	}

	public void Toggle()
	{
		gameObject.SetActive (!gameObject.activeSelf);
	}
}
