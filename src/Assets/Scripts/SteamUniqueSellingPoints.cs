/*
 * Singleton that hands out its strings in order, wrapping around.
 */
using UnityEngine;

public class SteamUniqueSellingPoints : MonoBehaviour
{
	public static SteamUniqueSellingPoints instance { get; private set; }

	public string[] points;
	public string greenlightPageUrl = "http://steamcommunity.com/sharedfiles/filedetails/?id=870318762&requirelogin=true";

	private int id = -1;

	private void Awake ()
	{
		if ( instance )
		{
			Destroy( gameObject );
			return;
		}

		instance = this;
	}

	public static string GetPoint ()
	{
		// id starts at -1, so the first call gives entry 0; with 3 points successive calls give 0,
		// 1, 2, 0.
		instance.id = ( instance.id + 1 ) % instance.points.Length;
		return instance.points[instance.id];
	}
}
