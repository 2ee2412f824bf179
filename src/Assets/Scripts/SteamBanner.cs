/*
 * Cycles text lines across a banner using two Text slots. Every pause seconds the coroutine swaps
 * the current slot and fills it with the next line. Meanwhile Update slides the current slot from
 * the right to the centre and the previous one off to the left. All timing is unscaled, so the
 * banner keeps moving while the game is paused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SteamBanner : MonoBehaviour
{
	public Text[] texts;

	private int textID = 0;

	public Text voteNowText;
	public AnimationCurve textScaleCurve;

	public float offside = 2048.0f;
	public float transitionSpeed = 60.0f;
	public float pause = 3f;

	private int prevID = 1;

	private void Start ()
	{
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].transform.localPosition = new Vector3 ( offside, 32f, 0 );
		}

		textID = 0;
		prevID = 1;

		texts[textID].transform.localPosition = new Vector3 ( offside, 32f, 0 );
		texts[textID].text = SteamUniqueSellingPoints.GetPoint();

		StartCoroutine( ChangeLabel() );
	}

	private void Update ()
	{
		for (int i = 0; i < texts.Length; i++)
		{
			if ( i == textID )
			{
				texts[i].transform.localPosition = Vector3.MoveTowards( texts[i].transform.localPosition, new Vector3 ( 0f, 32f, 0 ), Time.unscaledDeltaTime * transitionSpeed );
			}
			else if ( i == prevID )
			{
				texts[i].transform.localPosition = Vector3.MoveTowards( texts[i].transform.localPosition, new Vector3 ( -offside, 32f, 0 ), Time.unscaledDeltaTime * transitionSpeed );
			}
		}

		if ( voteNowText )
		{
			voteNowText.transform.localRotation = Quaternion.Lerp( voteNowText.transform.localRotation, Quaternion.Euler ( 0f, 0f, 8f * Mathf.Sin( Time.unscaledTime * 5.0f ) ), Time.unscaledDeltaTime * 5.0f );
			// Scale follows the curve at |sin t|, repeating every π seconds, while rotation
			// wobbles up to 8 degrees.
			voteNowText.transform.localScale = Vector3.one * textScaleCurve.Evaluate( Mathf.Abs ( Mathf.Sin( Time.unscaledTime ) ) );
		}
	}

	public void OnBannerClick ()
	{
		Application.OpenURL( SteamUniqueSellingPoints.instance.greenlightPageUrl );
	}

	private IEnumerator ChangeLabel ()
	{
		yield return new WaitForSecondsRealtime( pause );

		while ( true )
		{
			prevID = textID;
			// Only slots 0 and 1 are used, so texts needs at least two entries; the new slot jumps
			// back to the right before its text changes.
			textID = textID == 0 ? 1 : 0;

			texts[textID].transform.localPosition = new Vector3 ( offside, 32f, 0 );
			texts[textID].text = SteamUniqueSellingPoints.GetPoint();

			yield return new WaitForSecondsRealtime( pause );
		}
	}
}
