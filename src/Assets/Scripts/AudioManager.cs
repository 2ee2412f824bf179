/*
 * Keeps one persistent sound hub whose named clip categories serve both background music and
 * pooled, positioned sound effects. Awake keeps only the first instance, loads saved volumes (0.5
 * when none are saved) and survives scene loads. Start resolves the pool index and builds the name
 * lookup that Play and PlayMusic read, so both depend on Start having run. Update starts a new
 * music clip whenever the source has stopped. The volume setters write to PlayerPrefs at once.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0219

public class AudioManager : MonoBehaviour
{
	private const string sfxVolumeKey = "LANRATO_SETTINGS_SFX_VOLUME";
	private const string musicVolumeKey = "LANRATO_SETTINGS_MUSIC_VOLUME";

	// id of pooled audio objects
	public string audioObjectPoolName;
	private int audioObjectID;

	[HideInInspector, SerializeField]
	private AudioSource musicSource;

	[SerializeField]
	public AudioCategory[] audioCategories;

	private Dictionary<string,AudioCategory> sortedCategories;

	private int musicTrack = 0;

	[Range( 0f, 1f )]
	public float sfxVolume = 1f;
	[Range(0f, 1f)]
	public float musicVolume = 1f;
	private float volumeMultiplier = 1f;

	/// <summary>
	/// Applied after clamping in Play, so effect sources can receive volumes up to 4.5.
	/// </summary>
	private static float fxMultiplier = 4.5f;

	public static AudioManager instance
	{
		get; private set;
	}

	public void SetSfxVolume ( float vol )
	{
		sfxVolume = vol;

		PlayerPrefs.SetFloat( sfxVolumeKey, sfxVolume );
		PlayerPrefs.Save();
	}

	public void SetMusicVolume ( float vol )
	{
		musicVolume = vol;

		PlayerPrefs.SetFloat( musicVolumeKey, musicVolume );
		PlayerPrefs.Save();

		musicSource.volume = vol * volumeMultiplier;
	}


	private void PlayMusic ()
	{
		if ( !musicSource.isPlaying )
		{
			// Needs a category named exactly "Music", or the lookup throws; each time the source
			// stops, GetClip picks a fresh clip, avoiding the last one when there are several.
			musicSource.clip = sortedCategories["Music"].GetClip();
			musicSource.Play();
			musicSource.loop = false;
		}
	}

	private void Awake ()
	{
		if ( instance )
		{
			Destroy( gameObject );
			return;
		}

		musicSource = gameObject.GetComponent<AudioSource>();
		if ( !musicSource )
		{
			musicSource = gameObject.AddComponent<AudioSource>();
		}
		musicSource.playOnAwake = false;

		instance = this;
		sfxVolume = PlayerPrefs.GetFloat( sfxVolumeKey, 0.5f );
		musicVolume = PlayerPrefs.GetFloat( musicVolumeKey, 0.5f );
		musicSource.volume = musicVolume * volumeMultiplier;
		DontDestroyOnLoad( gameObject );
	}

	private void Start ()
	{
		audioObjectID = gardador.Pooling.PoolingManager.GetPoolIndex( audioObjectPoolName );

		sortedCategories = new Dictionary<string, AudioCategory>();
		for (int i = 0; i < audioCategories.Length; i++)
		{
			// ID records the array position; Add throws if two categories share a name.
			audioCategories[i].ID = i;
			sortedCategories.Add( audioCategories[i].name, audioCategories[i] );
		}

		PlayMusic();
	}

	private void Update ()
	{
		PlayMusic();
	}

	/// <summary> gets index based on category name </summary>
	public static int GetCategoryIndex ( string name )
	{
		for (int i = 0; i < instance.audioCategories.Length; i++)
		{
			if ( instance.audioCategories[i].name == name )
				return i;
		}
		// An unknown name falls back to index 0 instead of failing.
		return 0;
	}

	public static AudioObject Play ( string category, Vector3 position, float volume = 1f, float delay = 0f )
	{
		AudioCategory ac = instance.sortedCategories[category];

		// Gives null when this category's GetClip ran less than timeBetweenClips seconds ago, so
		// callers must expect null.
		if ( !ac.isPlayable )
		{
			return null;
		}

		// Example: volume 1, sfxVolume 0.5 and a category volume of 0.8 give 0.4 here, and
		// SetVolume then receives 0.4 × 4.5 = 1.8.
		volume = Mathf.Clamp( volume * instance.sfxVolume * ac.volume, 0f, 1f );

		if ( volume <= 0f )
			return null;

		var ao = gardador.Pooling.PoolingManager.Get( instance.audioObjectID ).GetComponent<AudioObject>();
		ao.SetClip( ac.GetClip() );
		ao.SetDelay( delay );
		ao.SetVolume( volume * fxMultiplier );
		ao.SetPitch( ac.pitch );
		ao.transform.position = position;
		ao.gameObject.SetActive( true );
		return ao;
	}

	[System.Serializable]
	public class AudioCategory
	{
		[SerializeField]
		public bool isVisibleInEditor;

		[SerializeField]
		public string name;

		internal int ID;

		[SerializeField, Range( 0f, 1f )]
		public float masterVolume;

		[SerializeField]
		public float timeBetweenClips = 0.1f;

		[SerializeField, Range(0f, 1f)]
		public float randomVolumeShift = 0.05f;

		[SerializeField]
		public float randomPitchShift;

		[SerializeField]
		public AudioClip[] clips;

		internal int lastIndex = -1;
		private float lastPlayTime;

		public AudioCategory ()
		{
			name = "New AudioCategory";
			ID = 0;
			masterVolume = 1f;
			timeBetweenClips = 0.1f;
			clips = new AudioClip[0];
		}

		internal bool isPlayable
		{
			get { return Time.time > lastPlayTime + timeBetweenClips; }
		}

		internal float pitch
		{
			get { return 1f + Random.Range( -randomPitchShift, randomPitchShift ); }
		}

		internal float volume
		{
			get { return masterVolume * ( 1 + Random.Range( -randomVolumeShift, randomVolumeShift ) ); }
		}

		/// <summary>
		/// Stamps the time isPlayable checks, then with two or more clips rerolls until the index
		/// differs from the last, so no clip repeats back to back; with no clips the index stays at
		/// lastIndex, -1 at first, and the access throws.
		/// </summary>
		internal AudioClip GetClip ()
		{
			lastPlayTime = Time.time;
			if ( clips.Length == 1 )
				return clips[0];

			int rand = lastIndex;
			if ( clips.Length > 1 )
				while ( rand == lastIndex )
				{
					rand = Random.Range( 0, clips.Length );
				}

			lastIndex = rand;
			return clips[rand];
		}
	}
}
