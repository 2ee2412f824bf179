/*
 * Plays one clip on a pooled object that AudioManager configures before activating it. With no
 * delay OnEnable plays at once; otherwise Update counts the delay down in scaled time and plays
 * when it runs out, then the object schedules its own return to the pool.
 */
using UnityEngine;
using gardador.Pooling;

// the object used to play one of the audio clips defined in audiomanager

[RequireComponent( typeof( AudioSource ) )]
[RequireComponent( typeof( PoolableObject ) )]
public class AudioObject : MonoBehaviour
{
	[HideInInspector]
	public AudioClip clip;
	public bool isStartedPlaying { get; private set; }

	private float delay;

	private PoolableObject poolableObject;

	private void Awake ()
	{
		poolableObject = GetComponent<PoolableObject>();
	}

	public void SetVolume ( float _volume )
	{
		GetComponent<AudioSource>().volume = _volume;
	}

	public void SetDelay ( float _delay )
	{
		delay = _delay;
	}


	public void SetPitch ( float _pitch )
	{
		GetComponent<AudioSource>().pitch = _pitch;
	}

	public void SetClip ( AudioClip _clip )
	{
		isStartedPlaying = false;
		clip = _clip;
	}

	private void OnEnable ()
	{
		isStartedPlaying = false;

		if ( delay <= 0f )
		{
			Play();
		}
	}

	private void Update ()
	{
		if ( delay > 0f )
		{
			delay -= Time.deltaTime;

			if ( delay <= 0f )
			{
				Play();
			}
		}
	}

	private void Play ()
	{
		if ( !clip )
			return;

		GetComponent<AudioSource>().PlayOneShot( clip );
		isStartedPlaying = true;
		// A 2-second clip returns the object after 2.1 seconds.
		poolableObject.ReturnToPool( clip.length + 0.1f );
	}
}
