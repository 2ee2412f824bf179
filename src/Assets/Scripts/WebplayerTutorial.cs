/*
 * Shows a tutorial panel during one player's first game, then after timeToShow unscaled seconds
 * slides it 2000 units left and turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebplayerTutorial : MonoBehaviour
{
	public int playerIndex;

	private Vector3 viewPosition;
	private Vector3 hiddenPosition;

	public float timeToShow = 5f;

	private void Start ()
	{
		viewPosition = transform.position;
		hiddenPosition = viewPosition - new Vector3( 2000f, 0f, 0f );
		// Hidden at once when playerIndex has no player instance or that player is not on a first
		// game; any index other than 0 reads the second player's flag.
		if ( playerIndex >= GameManager.instance.playerInstances.Count || !( playerIndex == 0 ? GameServices.player1FirstGame : GameServices.player2FirstGame ) )
			gameObject.SetActive( false );
	}

	private void Update ()
	{
		timeToShow -= Time.unscaledDeltaTime;

		if ( timeToShow <= 0f )
		{
			transform.position = Vector3.Lerp( transform.position, hiddenPosition, Time.unscaledDeltaTime * 3f );
			// Lerp only approaches its target, so the panel turns off within 10 units of it.
			if ( Mathf.Abs ( transform.position.x - hiddenPosition.x ) < 10f ) 
				gameObject.SetActive( false );
		}
		else
		{
			transform.position = Vector3.Lerp( transform.position, viewPosition, Time.unscaledDeltaTime * 3f );
		}
	}
}
