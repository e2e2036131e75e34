/*
 * Plays, pauses and fades three kinds of Unity audio: one background song, per-object sound
 * effects and voice lines. Effect and voice sources are registered in dictionaries keyed by clip
 * name plus a GameObject instance ID, either by a scene scan in
 * InitializeLevelFx/InitializeLevelVoices or object by object, and callers address them later with
 * the same clip name and object. Most play and stop requests only move a source between lists
 * (fade-in, fade-out, voice queue, off-screen and on-screen loops). UpdateAudio then applies those
 * lists on each call using Time.deltaTime: it ramps volumes, starts queued voices one at a time
 * and starts or fades looping effects as their objects come near the camera or leave. Initialize
 * must run before any other member, because it creates every collection and finds the camera and
 * screen manager that the position checks dereference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class VD_AudioManager :	VD_Manager
{
	/// <summary>
	/// Read only in Initialize; when true, all three live volumes start at 0 instead of their
	/// defaults.
	/// </summary>
	public bool mute;
	
	private VD_GameCamera cam;
	private VD_ScreenManager screenM;
	
	/// <summary>
	/// When false, every PlayFx overload returns without doing anything; Reset sets it back to
	/// true.
	/// </summary>
	private bool isPlayFxEnabled = true;
	
	/// <summary>
	/// Song fade rates in volume units per second; for example, 0.3 takes a song at 0.35 down to 0
	/// in about 1.17 seconds.
	/// </summary>
	public float fadeOutSongSpeed = 0.3f;
	public float fadeInSongSpeed = 0.2f;
	
	/// <summary>
	/// Copied into the live volumes by Initialize unless mute is set.
	/// </summary>
	public float defaultFxVolume = 0.5f;
	public float defaultSongVolume = 0.5f;
	public float defaultVoicesVolume = 0.5f;
	
	/// <summary>
	/// Live user volumes, clamped to 0..1 by the setters; the level actually applied is this value
	/// times the matching modifier, and for effects also times playingVoiceFXFactor.
	/// </summary>
	private float fxVolume = 0.5f;
	private float songVolume = 0.5f;
	private float voiceVolume = 0.5f;
	
	/// <summary>
	/// Fixed per-category multipliers; for example, songVolume 0.5 with modifier 0.7 gives a song
	/// level of 0.35.
	/// </summary>
	public float fxVolumeModifier = 1;
	public float songVolumeModifier = 0.7f;
	public float voiceVolumeModifier = 0.7f;
	public float fadeInFxSpeed = 0.1f;
	public float fadeOutFxSpeed = 0.1f;
	
	public float fadeInVoiceSpeed = 0.1f;
	public float fadeOutVoiceSpeed = 0.1f;
	
	/// <summary>
	/// The single song source in use, kept on a GameObject marked DontDestroyOnLoad so it survives
	/// scene loads.
	/// </summary>
	private AudioSource Song;
	/// <summary>
	/// Key is GetFxName(clip name, object); when a key is registered twice, the first source is
	/// kept.
	/// </summary>
	private Dictionary<string, AudioSource> Fx;
	private List<AudioSource> pausedSounds;
	private List<AudioSource> fadeInFx;
	private List<AudioSource> fadeOutFx;
	/// <summary>
	/// Sources skipped by pause-all, stop-all and fade-out-all, and by the per-frame volume refresh
	/// in UpdateAudio.
	/// </summary>
	private List<AudioSource> preventFromPausingFx;
	/// <summary>
	/// Holds the "HD" suffix when mNewSongs is set, and is empty when no song is loaded.
	/// </summary>
	private string currentSongName;
	
	private Dictionary<string, AudioSource> Voice;
	private List<AudioSource> pausedVoice;
	private List<AudioSource> fadeInVoice;
	private List<AudioSource> fadeOutVoice;
	/// <summary>
	/// Full voice names that AboutToPlayAVoice fades out (if playing) or drops from the queue (if
	/// not) the next time any voice is requested.
	/// </summary>
	private List<string> voicesToFadeOutWhenAnotherIsPlayed;
	private List<AudioSource> preventFromPausingVoice;
	/// <summary>
	/// FIFO queue of full voice names; UpdateAudio starts the head only when currentVoice is null
	/// or has finished.
	/// </summary>
	private List<string> voicePlayList;
	/// <summary>
	/// Set only when UpdateAudio starts a voice from the queue, so voices played with
	/// ignoreVoiceList are never current.
	/// </summary>
	private AudioSource currentVoice;
	/// <summary>
	/// Maps a song name, suffix included, to its instantiated source; RemoveUnusedLoadedSongs trims
	/// it to the current song.
	/// </summary>
	private Dictionary<string, AudioSource> loadedSongs;
	
	/// <summary>
	/// Looping effects requested while their object was not close; UpdateAudio retries them on each
	/// call and moves each one to the on-screen list once it starts.
	/// </summary>
	private List<AudioSourceWithGameObject> outOfScreenLoopsFxPlaying;
	private List<AudioSourceWithGameObject> insideScreenLoopsFxPlaying;
	
	/// <summary>
	/// If a frame's deltaTime exceeds this, UpdateAudio skips the song, voice and effect volume
	/// work for that call; the loop tracking before it still runs.
	/// </summary>
	public float maxTimeToUpdateFades = 0.1f;
	
	private float fadingOutSongVolume;
	private bool fadingOutSong;
	
	private float fadingInSongVolume;
	private bool fadingInSong;
	
	/// <summary>
	/// fxPaused and voicePaused freeze their sections of UpdateAudio; songPaused is only set and
	/// reported.
	/// </summary>
	private bool fxPaused;
	private bool songPaused;
	private bool voicePaused;

	/// <summary>
	/// When true, every song name gets "HD" appended before it is looked up, cached or loaded from
	/// Resources.
	/// </summary>
	private bool mNewSongs = true;
	
	public float minPlayingVoiceFXFactor = 0.5f;
	/// <summary>
	/// Ducking multiplier for effects, between minPlayingVoiceFXFactor and 1; with the defaults,
	/// fxVolume 0.5 × 0.5 × modifier 1 gives effects a level of 0.25 while a voice plays.
	/// </summary>
	private float playingVoiceFXFactor;

	public void EnablePlayFX()
	{
		isPlayFxEnabled = true;
	}
	
	public void DisablePlayFX()
	{
		isPlayFxEnabled = false;
	}
	
	/// <summary>
	/// Does something only when the mode actually changes, and then restarts the current song under
	/// the other naming, destroying the old instance.
	/// </summary>
	public void SetNewSongs(bool aNewSongs)
	{
		if (mNewSongs != aNewSongs)
		{
			mNewSongs = aNewSongs;
			if (currentSongName != string.Empty) 
			{
				//quitar el sufijo antes de relanzar
				string baseName = currentSongName;
				// Removes the last two characters whenever "HD" appears anywhere in the name;
				// PlaySong adds the suffix back if the new mode wants it. Example: "BossHD"
				// switched to false becomes "Boss", which loads "SongBoss".
				if (baseName.Contains("HD"))
				{
					baseName = baseName.Substring(0, baseName.Length - 2);
				}
				PlaySong(baseName, true);
			}
		}
	}

    public string GetSongName()
    {
        // Returns the base name, without the suffix, in HD mode; for example, "IntroHD" gives
        // "Intro". Names shorter than three characters are returned unchanged.
        if (mNewSongs && currentSongName.Length >= 3)
        {
                return currentSongName.Substring(0, currentSongName.Length - 2);
        }
        return currentSongName;
    }

	/// <summary>
	/// Takes a base name and adds the suffix itself, so callers holding a suffixed name must strip
	/// it first; it returns the cached instance's GameObject, not a prefab asset, or null.
	/// </summary>
	private UnityEngine.Object FindSongPrefab( string songName )
	{
		if (mNewSongs)
		{
			songName = songName + "HD";
		}
		if ( loadedSongs.ContainsKey(songName) )
			return loadedSongs[songName].gameObject;
		else
			return null;
	}
	
	/// <summary>
	/// Loads the Resources asset "Song" + name, instantiates it and caches its source under the
	/// suffixed name without playing it; a name that is already cached does nothing.
	/// </summary>
	public void PreloadSong(string songName)
	{
		UnityEngine.Object songPrefab = FindSongPrefab(songName);
		if (mNewSongs)
		{
			songName = songName + "HD";
		}
		if ( songPrefab == null )
		{
			UnityEngine.Object preloadedSong;
			preloadedSong = Resources.Load ("Song" + songName);
			if ( preloadedSong != null )
			{
				UnityEngine.Object songInstance = Instantiate( preloadedSong, Vector3.zero, Quaternion.identity );
				GameObject songGo = songInstance as GameObject;
				AudioSource newSong = songGo.GetComponent<AudioSource>();
				if ( !loadedSongs.ContainsKey(songName) )
					loadedSongs[songName] = newSong;
			}
		}
	}
	
	/// <summary>
	/// An empty name stops the current song; the current name with a live Song does nothing; any
	/// other name stops the old song and then starts the new one from volume 0 with a fade-in.
	/// </summary>
	public void PlaySong(string songName, bool destroyOlderSong)
	{
		if (mNewSongs && songName != string.Empty)
		{
			songName = songName + "HD";
		}
		// Trims the cache before lookup, which drops every entry except the current song and any
		// whose source has been destroyed.
		RemoveUnusedLoadedSongs();
		
		// Stopping only: with destroyOlderSong the cache entry and GameObject go too, and Unity's
		// null check then treats the Song reference as null.
		if ( songName.CompareTo(string.Empty) == 0 ) //si el string esta vacío
		{
			if(Song != null)
			{
				Song.Stop();
				if ( destroyOlderSong )
				{
					loadedSongs.Remove(currentSongName);
					DestroyImmediate( Song.gameObject);
				}
			}
			currentSongName = string.Empty;
		}
		else if ( Song == null || currentSongName.CompareTo(songName) != 0 ) //si la cancion no esta sonando
		{
			// Reached when no song is loaded or the requested name differs from the current one.
			UnityEngine.Object preloadedSong = null;
			UnityEngine.Object songPrefab = null;
			
			// Strips the suffix again because FindSongPrefab re-appends it; for example, "Level1"
			// becomes "Level1HD" above, "Level1" is passed here, and the cache is looked up as
			// "Level1HD".
			songPrefab = FindSongPrefab( mNewSongs ? songName.Substring(0, songName.Length - 2) : songName );
		
			if(Song != null)
			{
				Song.Stop();
				if ( destroyOlderSong )
				{
					loadedSongs.Remove(currentSongName);
					DestroyImmediate( Song.gameObject);
				}
			}
			
			// Recorded before loading, so the name is current even if no asset is found.
			currentSongName = songName;

			if ( songPrefab == null )
			{
				// The Resources path is "Song" plus the suffixed name, such as "SongLevel1HD".
				preloadedSong = Resources.Load ("Song" + songName);
				if ( preloadedSong != null )
				{
					songPrefab = Instantiate( preloadedSong, Vector3.zero, Quaternion.identity );
				}
			}
			
			if ( songPrefab != null )
			{
				GameObject songInstance = (GameObject)songPrefab;
				Song = songInstance.GetComponent<AudioSource>();
				DontDestroyOnLoad(songPrefab);
			}
			
			if ( !loadedSongs.ContainsKey(songName) )
				loadedSongs[songName] = Song;
			
			// Play comes before FadeInSong, so FadeInSong sees a playing source and ramps from the
			// 0 set here.
			if( Song != null )
			{
				Song.Play();
				Song.volume = 0;
				FadeInSong();
			}
			fadingOutSong = false;
		}
	}
	
	/// <summary>
	/// Replays the song from the start and fades it in from 0; with no song loaded, nothing
	/// happens.
	/// </summary>
	public void RestartSong()
	{
		if ( Song != null )
		{
			Song.Stop();
			Song.Play();
			Song.volume = 0;
			FadeInSong();
		}		
	}
	
	/// <summary>
	/// Position in seconds; a Song must be loaded, because it is dereferenced without a check.
	/// </summary>
	public void SetSongPosition( float timePosition )
	{
		Song.time = timePosition;
	}
	
	public void PauseSong()
	{
		Song.Pause();
	}
	
	/// <summary>
	/// Needs a loaded Song; without fadeIn, playback resumes at whatever volume the source already
	/// has.
	/// </summary>
	public void UnpauseSong( bool fadeIn )
	{
		Song.Play();
		if ( fadeIn )
		{
			Song.volume = 0;
			FadeInSong();
		}
	}
	
	/// <summary>
	/// Clears all voice state except the queue head already playing, then registers each
	/// AudioSource returned by the scene scan; AddVoice keeps only those carrying VD_Voice.
	/// </summary>
	public void InitializeLevelVoices()
	{
		Voice.Clear();
		fadeInVoice.Clear();
		fadeOutVoice.Clear();
		voicesToFadeOutWhenAnotherIsPlayed.Clear();
		voicePlayList.Clear();
		preventFromPausingVoice.Clear();
		pausedVoice.Clear();
		
		//buscamos voces
		UnityEngine.Object[] AllObjects = FindObjectsOfType(typeof(AudioSource));
		foreach( object obj in AllObjects )
		{
			AudioSource objVoice =  obj as AudioSource;
			AddVoice (objVoice);
		}
	}
	
	/// <summary>
	/// Clears all effect state, including both loop-tracking lists, then registers each AudioSource
	/// returned by the scene scan; AddFx skips the song and voice sources.
	/// </summary>
	public void InitializeLevelFx()
	{
		Fx.Clear();
		fadeInFx.Clear();
		fadeOutFx.Clear();
		
		outOfScreenLoopsFxPlaying.Clear();
		insideScreenLoopsFxPlaying.Clear();
		
		preventFromPausingFx.Clear();
		pausedSounds.Clear();
		
		//buscamos fx
		
		UnityEngine.Object[] AllObjects = FindObjectsOfType(typeof(AudioSource));
		foreach( object obj in AllObjects )
		{
			AudioSource objFx =  obj as AudioSource;
			AddFx (objFx);
		}
	}
	
	/// <summary>
	/// Registers every AudioSource component on the object; the voice filter in AddVoice still
	/// applies.
	/// </summary>
	public void AddGameObjectVoice( GameObject go )
	{
		AudioSource[] goVoices = go.GetComponents<AudioSource>();
		foreach( AudioSource goVoice in goVoices )
		{
			AddVoice(goVoice);
		}
	}
	
	public void RemoveGameObjectVoice( GameObject go )
	{
		AudioSource[] goVoices = go.GetComponents<AudioSource>();
		foreach( AudioSource goVoice in goVoices )
		{
			RemoveVoice(goVoice);
		}
	}
	
	public void AddGameObjectFx( GameObject go )
	{
		AudioSource[] goFxs = go.GetComponents<AudioSource>();
		foreach( AudioSource goFx in goFxs )
		{
			AddFx(goFx);
		}
	}
	
	/// <summary>
	/// Unregisters by the same keys AddFx built, so it must run while the object and its clips
	/// still resolve to those keys.
	/// </summary>
	public void RemoveGameObjectFx( GameObject go )
	{
		AudioSource[] goFxs = go.GetComponents<AudioSource>();
		foreach( AudioSource goFx in goFxs )
		{
			RemoveFx(goFx);
		}
	}
	
	/// <summary>
	/// A source counts as a voice when its own GameObject carries a VD_Voice component.
	/// </summary>
	private bool IsVoice( AudioSource audioSource )
	{
		return ( (audioSource.gameObject.GetComponent<VD_Voice>()) != null );
	}
	
	/// <summary>
	/// Compares the names of the GameObjects behind the two sources, so any source whose object
	/// shares the song's GameObject name counts as the song.
	/// </summary>
	private bool IsSong( AudioSource audioSource )
	{
		if (Song != null)
			return ( audioSource.audio.name.CompareTo(Song.audio.name) == 0 );
		else
			return false;
	}

	
	/// <summary>
	/// The clip must not be null, since its name forms the key; a key that is already registered is
	/// ignored.
	/// </summary>
	private void AddVoice( AudioSource audioSource )
	{
		if ( IsVoice (audioSource) )
		{
			string voicename = GetVoiceName(audioSource.clip.name, audioSource.gameObject );
			if ( ! Voice.ContainsKey(voicename) )
				Voice.Add(voicename, audioSource);
		}
	}
	
	/// <summary>
	/// Removes the voice from the dictionary, both fade lists, the fade-on-next-voice marks and the
	/// first queued copy of its name.
	/// </summary>
	private void RemoveVoice( AudioSource audioSource )
	{
		if ( IsVoice (audioSource) )
		{
			Voice.Remove(GetVoiceName(audioSource.clip.name, audioSource.gameObject));
			fadeInVoice.Remove(audioSource);
			fadeOutVoice.Remove(audioSource);
			voicesToFadeOutWhenAnotherIsPlayed.Remove(GetVoiceName(audioSource.clip.name, audioSource.gameObject));
			voicePlayList.Remove(GetVoiceName(audioSource.clip.name, audioSource.gameObject));
		}
	}
	
	/// <summary>
	/// A source whose object has VD_Logic is keyed by the object that VD_Logic returns, so callers
	/// must pass that object to PlayFx and StopFx; this branch does not apply the song and voice
	/// filters.
	/// </summary>
	private void AddFx( AudioSource audioSource )
	{
		string fxname;
		
		VD_Logic objLogic = audioSource.GetComponent<VD_Logic>();
		if ( objLogic != null ) //tiene logica, y es el unico elemento sonoro de ese gameObject
		{
			fxname = GetFxName(audioSource.clip.name, objLogic.GetFxGameObject());
			if ( ! Fx.ContainsKey(fxname) )
				Fx.Add(fxname, audioSource);
		}
		else //no tiene logica, y el unico elemento sonoro de su gameObject
		if( !IsSong(audioSource) && !IsVoice(audioSource) ) //no son ni cancion ni voz
		{
			// Keyed by the source's own GameObject.
			fxname = GetFxName(audioSource.clip.name, audioSource.gameObject);
			if ( ! Fx.ContainsKey(fxname) )
				Fx.Add(fxname, audioSource);
		}
	}
	
	private void RemoveFx( AudioSource audioSource )
	{
		VD_Logic objLogic = audioSource.GetComponent<VD_Logic>();
		if ( objLogic != null ) //tiene logica, y es el unico elemento sonoro de su gameObject
		{
			Fx.Remove(GetFxName(audioSource.clip.name, objLogic.GetFxGameObject()));
		}
		else  //no tiene logica, y el unico elemento sonoro de su gameObject
		if(! IsSong(audioSource) )
		{
			// Only the song filter applies here, so a voice on an object without VD_Logic is
			// looked up and removed, but is never found.
			Fx.Remove(GetFxName(audioSource.clip.name, audioSource.gameObject));
		}
	}
	
	private string GetFxName( string fxname, GameObject gameObjectWhereFxComesFrom )
	{
		// Concatenates the clip name and instance ID with no separator; for example, "Explosion"
		// on ID -1234 gives "Explosion-1234". GetVoiceName builds the same string, so the two are
		// interchangeable.
		return fxname + gameObjectWhereFxComesFrom.GetInstanceID().ToString();
	}
	
	private string GetVoiceName( string voicename, GameObject gameObjectWhereVoiceComesFrom )
	{
		return voicename + gameObjectWhereVoiceComesFrom.GetInstanceID().ToString();
	}
	
	private bool IsAtCameraScreen(GameObject gameObjectWhereFxComesFrom)
	{
		// A null object, or no current screen, counts as not visible.
		if (gameObjectWhereFxComesFrom == null || screenM.GetCurrentScreen() == null)
		{
			return false;
		}
		// During a camera transition, an object on either the current screen or the previous
		// screen counts as visible.
		if (cam.IsTransitioning())
		{
			return IsOnSameScreen(screenM.GetCurrentScreen(), gameObjectWhereFxComesFrom.transform.position) 
							|| IsOnSameScreen(screenM.GetLastScreen(), gameObjectWhereFxComesFrom.transform.position);
		}
		return IsOnSameScreen(screenM.GetCurrentScreen(), gameObjectWhereFxComesFrom.transform.position);
	}
	
	private bool IsOnSameScreen(VD_Screen screen, Vector3 position)
	{
		// True when the point lies inside the screen's quad widened by its sides, or when the
		// screen manager resolves the position to the same screen id.
		return screen.quadWithAddedSides.IsPointInsideQuad(position) || screenM.CalculateScreenByPosition(position, true).id == screen.id;
	}

	private bool IsCloseToCamera(GameObject gameObjectWhereFxComesFrom)
	{
		if (gameObjectWhereFxComesFrom != null)
		{
			// Only horizontal distance is checked, within 0.7 screen-width factors; for a factor
			// of 1000, an object within 700 units on x counts as close.
			return Mathf.Abs(gameObjectWhereFxComesFrom.transform.position.x - cam.transform.position.x) <= screenM.screenWidthFactorInPixels*0.7f;
		}
		return false;
	}
	
	/// <summary>
	/// Matches the full key, so the queue holds only voices added without ignoreVoiceList.
	/// </summary>
	public bool IsVoiceInQueue(string voicename, GameObject gameObjectWhereVoiceComesFrom)
	{
		string fullVoicename = GetFxName(voicename, gameObjectWhereVoiceComesFrom);
		return voicePlayList.Contains(fullVoicename);
	}
	
	public bool IsVoicePlaying(string voicename, GameObject gameObjectWhereVoiceComesFrom)
	{
		string fullVoicename = GetFxName(voicename, gameObjectWhereVoiceComesFrom);

		if ( Voice.ContainsKey(fullVoicename) && Voice[fullVoicename] !=null )
		{
			return Voice[fullVoicename].isPlaying;
		}
		else
			return false;
	}
	
	public bool IsFxPlaying(string fxname, GameObject gameObjectWhereFxComesFrom)
	{
		string fullFxname = GetFxName(fxname, gameObjectWhereFxComesFrom);
	
		if ( Fx.ContainsKey(fullFxname) && Fx[fullFxname] !=null )
		{
			// A looping effect waiting off-screen also counts as playing, even though its source
			// is silent.
			return Fx[fullFxname].isPlaying || OutOfScreenFxContains(fullFxname);
		}
		else
			return false;
	}
	
	/// <summary>
	/// Exempts the voice from pause-all, stop-all and fade-out-all; only the Initialize methods and
	/// EndLevel clear the exemption.
	/// </summary>
	public void PreventVoiceFromPausing(string voicename, GameObject gameObjectWhereVoiceComesFrom)
	{
		string fullVoicename = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);
		
		if ( Voice.ContainsKey(fullVoicename) && Voice[fullVoicename] != null && !preventFromPausingVoice.Contains(Voice[fullVoicename]) )
		{
			preventFromPausingVoice.Add(Voice[fullVoicename]);
		}
	}
	
	/// <summary>
	/// Exempts the effect from pause-all, stop-all, fade-out-all and the UpdateAudio volume
	/// refresh, so its volume is no longer updated by ducking.
	/// </summary>
	public void PreventFxFromPausing(string fxname, GameObject gameObjectWhereFxComesFrom)
	{
		string fullFxname = GetFxName(fxname, gameObjectWhereFxComesFrom);
	
		if ( Fx.ContainsKey(fullFxname) && Fx[fullFxname] !=null && !preventFromPausingFx.Contains(Fx[fullFxname])  )
		{
			preventFromPausingFx.Add(Fx[fullFxname]);
		}
	}
	
	public void PlayVoice(string voicename, GameObject gameObjectWhereVoiceComesFrom)
	{
		// By default voices are queued rather than played at once.
		PlayVoice ( voicename, gameObjectWhereVoiceComesFrom, false);
	}

	/// <summary>
	/// Resolves the marks left by FadeOutWhenAnotherVoiceIsPlayed: playing voices move to fade-out,
	/// and non-playing ones lose their first queued copy; all marks are then cleared.
	/// </summary>
	public void AboutToPlayAVoice()
	{
		if (voicesToFadeOutWhenAnotherIsPlayed.Count > 0)
		{
			for (int i = 0; i < voicesToFadeOutWhenAnotherIsPlayed.Count; ++i)
			{
				// Indexes the dictionary directly, so every mark must still name a registered
				// voice; RemoveVoice removes marks to keep this true.
				if (Voice[voicesToFadeOutWhenAnotherIsPlayed[i]].isPlaying)
				{
					fadeOutVoice.Add( Voice[voicesToFadeOutWhenAnotherIsPlayed[i]] );
					fadeInVoice.Remove(Voice[voicesToFadeOutWhenAnotherIsPlayed[i]]);
				}
				else
				{
					bool found = false;
					for (int j = 0; j < voicePlayList.Count && !found; ++j)
					{
						if (voicePlayList[j].CompareTo(voicesToFadeOutWhenAnotherIsPlayed[i]) == 0)
						{
							voicePlayList.RemoveAt(j);
							found = true;
						}
					}
				}
			}
			voicesToFadeOutWhenAnotherIsPlayed.Clear();
		}
	}
	
	/// <summary>
	/// An unknown name does nothing, and a voice that is already playing is never restarted.
	/// </summary>
	public void PlayVoice(string voicename, GameObject gameObjectWhereVoiceComesFrom, bool ignoreVoiceList)
	{
		string fullVoicename = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);
		if ( Voice.ContainsKey(fullVoicename) && Voice[fullVoicename] !=null && Voice.ContainsKey(fullVoicename) && Voice[fullVoicename] !=null )
		{
			// A voice that is fading out is switched back to fading in instead of being cut.
			if ( fadeOutVoice.Contains(Voice[fullVoicename]) )
			{
				fadeOutVoice.Remove(Voice[fullVoicename]);
				fadeInVoice.Add(Voice[fullVoicename]);
			}
			
			// Runs before the play decision, so earlier marked voices start fading as this one is
			// requested.
			AboutToPlayAVoice();

			if( !Voice[fullVoicename].isPlaying )
			{
				if(ignoreVoiceList)
				{
					// Plays immediately at full voice level, bypassing the queue; currentVoice is
					// not updated, so this voice does not duck effects.
					Voice[fullVoicename].Play();
					Voice[fullVoicename].volume = voiceVolume * voiceVolumeModifier;
				}
				else
				{
					// Queued at most once; UpdateAudio starts it when the current voice ends.
					if ( ! voicePlayList.Contains(fullVoicename) )
						voicePlayList.Add(fullVoicename);
				}
			}
		}
	}
	
	public void PlayFx(string fxname, GameObject gameObjectWhereFxComesFrom)
	{
		PlayFx(fxname,gameObjectWhereFxComesFrom,false,false);
	}
	
	public void PlayFx(string fxname, GameObject gameObjectWhereFxComesFrom, bool ignorePosition)
	{
		PlayFx(fxname,gameObjectWhereFxComesFrom,ignorePosition,false);
	}

	/// <summary>
	/// Non-looping effects that are not close are dropped. Looping ones go to the off-screen list
	/// to start later, and close looping ones are tracked on-screen so UpdateAudio can fade them
	/// out when they leave.
	/// </summary>
	public void PlayFx(string fxname, GameObject gameObjectWhereFxComesFrom, bool ignorePosition, bool fadeIn)
	{
		if ( isPlayFxEnabled )
		{		
			string fullFxname = GetFxName(fxname, gameObjectWhereFxComesFrom);
			if ( Fx.ContainsKey(fullFxname) && Fx[fullFxname] !=null )
			{
				bool isLoop = Fx[fullFxname].loop;
				
				// A loop already waiting off-screen is not queued a second time.
				if ( !isLoop || !OutOfScreenFxContains(fullFxname) )
				{
					bool fxWasClose = PlayFxIfIsClose(fullFxname, fxname, gameObjectWhereFxComesFrom, ignorePosition, fadeIn);
					if ( !fxWasClose )
					{
						if ( isLoop )
						{
							AudioSourceWithGameObject aswgo = new AudioSourceWithGameObject();
							aswgo.gameObjectWhereFxComesFrom = gameObjectWhereFxComesFrom;
							aswgo.fadeInFx = fadeIn;
							aswgo.fxName = fxname;
							aswgo.name = fullFxname;
							
							outOfScreenLoopsFxPlaying.Add(aswgo);
						}
					}
					else if(isLoop && !ignorePosition)
					{
						AudioSourceWithGameObject aswgo = new AudioSourceWithGameObject();
						aswgo.gameObjectWhereFxComesFrom = gameObjectWhereFxComesFrom;
						aswgo.fadeInFx = fadeIn;
						aswgo.fxName = fxname;
						aswgo.name = fullFxname;
						
						insideScreenLoopsFxPlaying.Add(aswgo);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search by full key through the off-screen loop list.
	/// </summary>
	private bool OutOfScreenFxContains( string name )
	{
		bool found = false;
		for (int i = 0 ; i < outOfScreenLoopsFxPlaying.Count && !found; ++i)
		{
			found = ( outOfScreenLoopsFxPlaying[i].name.CompareTo(name) == 0 );
		}
		return found;
	}
	
	private bool IsFxClose(GameObject gameObjectWhereFxComesFrom, bool ignorePosition)
	{
		// Starts as true, so ignorePosition, or any camera mode other than Side or CameraVoid,
		// counts as close.
		bool fxIsClose = true;
		
		if ( !ignorePosition )
		{
			if (cam.GetCameraMode() == CameraMode.Side)
			{
				fxIsClose = IsAtCameraScreen(gameObjectWhereFxComesFrom);
			}
			else if (cam.GetCameraMode() == CameraMode.CameraVoid)
			{
				fxIsClose = IsCloseToCamera(gameObjectWhereFxComesFrom);
			}
		}
		
		return fxIsClose;
	}
	
	/// <summary>
	/// Returns whether the object is close, not whether anything was played; callers use it to
	/// choose a loop list.
	/// </summary>
	private bool PlayFxIfIsClose(string name, string fxname, GameObject gameObjectWhereFxComesFrom, bool ignorePosition, bool fadeIn)
	{
		bool wasPlayed = false;
		bool fxIsClose = IsFxClose(gameObjectWhereFxComesFrom,ignorePosition);
		if ( fxIsClose && Fx.ContainsKey(name) && Fx[name] !=null )
		{
			// Cancels a fade-out in progress. Without fadeIn the source restarts from its start;
			// with fadeIn it keeps its current volume, and the flag below forces it to play again.
			if ( fadeOutFx.Contains(Fx[name]) )
			{
				//ya se estaba reproduciendo, y hay que eliminar de la lista de fades
				if ( !fadeIn )
				{
					//no fade in -> empezamos de 0
					Fx[name].Stop();
				}
				fadeOutFx.Remove(Fx[name]);
				wasPlayed = true;
			}
			// Non-looping effects always restart, while a looping one that is already playing and
			// not fading out keeps playing untouched.
			if ( !Fx[name].loop )
			{
				//en los no loops, lo paramos y lo volvemos a lanzar
				Fx[name].Stop();
			}
			
			if ( !Fx[name].isPlaying || wasPlayed ) //si no estaba sonando o se estaba cancelando su fade out
			{
				//lo lanzamos
				Fx[name].Play();
				
				// A cancelled fade-out keeps its volume and ramps up from there; any other fade-in
				// starts at 0.
				if ( fadeIn )
				{
					if (!wasPlayed)
					{
						Fx[name].volume = 0;
					}
					// Removing first keeps the source in the fade-in list only once.
					fadeInFx.Remove(Fx[name]);
					fadeInFx.Add(Fx[name]);
					fadeOutFx.Remove(Fx[name]);
				}
				else
				{
					// Without fade-in the full level applies at once; for example, 0.5 × 1 × 1
					// gives 0.5, or 0.25 while fully ducked with the defaults.
					Fx[name].volume = fxVolume * playingVoiceFXFactor * fxVolumeModifier;
				}
			}
		}
		
		return fxIsClose;
	}
	
	public void StopVoice(string voicename, GameObject gameObjectWhereVoiceComesFrom)
	{
		StopVoice(voicename, gameObjectWhereVoiceComesFrom, false);
	}
	
	/// <summary>
	/// Applies to a voice that is playing and not already fading out. Its mark is cleared, then it
	/// is faded or stopped; otherwise every queued copy of the name is removed instead.
	/// </summary>
	public void StopVoice(string voicename, GameObject gameObjectWhereVoiceComesFrom, bool fadeOut)
	{
		string fullVoicename = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);
		if ( Voice.ContainsKey(fullVoicename) && Voice[fullVoicename] !=null && Voice[fullVoicename].isPlaying  && !fadeOutVoice.Contains(Voice[fullVoicename]) )
		{
			voicesToFadeOutWhenAnotherIsPlayed.Remove(fullVoicename);
			
			if (fadeOut)
			{
				fadeOutVoice.Add( Voice[fullVoicename] );
				fadeInVoice.Remove(Voice[fullVoicename]);
			}
			else
			{
				Voice[fullVoicename].Stop();
			}
		}
		else
		{
			for (int i = 0; i < voicePlayList.Count; ++i)
			{
				if ( voicePlayList[i].CompareTo(fullVoicename) == 0 )
				{
					voicePlayList.RemoveAt(i);
					// Steps back after RemoveAt so the element shifted into slot i is also
					// checked.
					i--;
				}
			}
		}
	}
	
	/// <summary>
	/// Marks a playing or queued voice, so the next PlayVoice call fades it out or drops it from
	/// the queue; voices already fading out are not marked.
	/// </summary>
	public void FadeOutWhenAnotherVoiceIsPlayed(string voicename, GameObject gameObjectWhereVoiceComesFrom)
	{
		string fullVoicename = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);
		if  ( Voice.ContainsKey(fullVoicename) &&  Voice[fullVoicename] != null )
		{
			if ( Voice[fullVoicename].isPlaying || voicePlayList.Contains(fullVoicename) )
			{
				if ( !voicesToFadeOutWhenAnotherIsPlayed.Contains( fullVoicename ) && !fadeOutVoice.Contains(Voice[fullVoicename]) )
				{
					voicesToFadeOutWhenAnotherIsPlayed.Add( fullVoicename );
				}
			}		
		}
	}
	
	public void StopFx(string fxname, GameObject gameObjectWhereFxComesFrom)
	{
		StopFx(fxname, gameObjectWhereFxComesFrom, false);
	}
	
	/// <summary>
	/// With fadeOut, the loop-tracking lists are left alone, which lets UpdateAudio restart the
	/// loop when it returns. Without fadeOut, the loop is removed from both lists so it is never
	/// restarted.
	/// </summary>
	public void StopFx(string fxname, GameObject gameObjectWhereFxComesFrom, bool fadeOut)
	{
		string fullFxname = GetFxName(fxname, gameObjectWhereFxComesFrom);
		
		// Only a playing source that is not already fading out is faded or stopped.
		if ( Fx.ContainsKey(fullFxname) && Fx[fullFxname] !=null && Fx[fullFxname].isPlaying && !fadeOutFx.Contains(Fx[fullFxname]) )
		{
			if (fadeOut)
			{
				fadeOutFx.Add( Fx[fullFxname] );
				fadeInFx.Remove(Fx[fullFxname]);
			}
			else
			{
				Fx[fullFxname].Stop();
			}
		}
		
		if (!fadeOut)
		{
			for (int i = 0; i < outOfScreenLoopsFxPlaying.Count; ++i)
			{
				if(outOfScreenLoopsFxPlaying[i].name.CompareTo(fullFxname) == 0)
				{
					//element found
					outOfScreenLoopsFxPlaying.RemoveAt(i);
					// Steps back after RemoveAt so the element shifted into slot i is not skipped.
					i--;
				}
			}
			for (int i = 0; i < insideScreenLoopsFxPlaying.Count; ++i)
			{
				if(insideScreenLoopsFxPlaying[i].name.CompareTo(fullFxname) == 0)
				{
					//element found
					insideScreenLoopsFxPlaying.RemoveAt(i);
					i--;
				}
			}
		}
	}
	
	public override void Initialize()
	{	
		// The current song is destroyed first; calling Initialize again discards every
		// registration and cached song reference.
		base.Initialize ();
		DestroySongGameObject();
		
		Fx = new Dictionary<string, AudioSource>();
		pausedSounds = new List<AudioSource>();
		fadeInFx = new List<AudioSource>();
		fadeOutFx = new List<AudioSource>();
		preventFromPausingFx = new List<AudioSource>();
		Voice = new Dictionary<string, AudioSource>();
		pausedVoice = new List<AudioSource>();
		fadeInVoice = new List<AudioSource>();
		fadeOutVoice = new List<AudioSource>();
		voicesToFadeOutWhenAnotherIsPlayed = new List<string>();
		preventFromPausingVoice = new List<AudioSource>();
		voicePlayList = new List<string>();
		loadedSongs = new Dictionary<string, AudioSource>();
		outOfScreenLoopsFxPlaying = new List<AudioSourceWithGameObject>();
		insideScreenLoopsFxPlaying = new List<AudioSourceWithGameObject>();

		// Looked up once here; the position checks dereference both without null checks.
		cam = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		screenM = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		
		fadingOutSong = false;
		fadingInSong = false;
		
		playingVoiceFXFactor = 1;
		
		if (mute)
		{
			fxVolume = 0;
			songVolume = 0;
			voiceVolume = 0;
		}
		else
		{
			fxVolume = defaultFxVolume;
			songVolume = defaultSongVolume;
			voiceVolume = defaultVoicesVolume;
		}
	}
	
	// Al cambiar de nivel
	public void Reset()
	{
		// Stops all non-exempt effects and voices and clears the pause flags, but does not resume
		// sources that were paused; the song is left as it is.
		EnablePlayFX();
		
		StopAllFxSounds();
		StopAllVoiceSounds();
		
		fxPaused = false;
		voicePaused = false;
		songPaused = false;
	}
	
	// Para pausar el juego
	public void Pause()
	{
		// The song is paused at once rather than faded.
		PauseAllFxSounds();
		PauseAllVoiceSounds();
		if ( Song != null )
		{
			Song.Pause();
			songPaused = true;
		}
	}
	
	// Para quitar la pausa del juego
	public void Unpause()
	{
		// A paused source reports not playing, so FadeInSong restarts the song at volume 0 and
		// ramps it up.
		UnpauseAllFxSounds();
		UnpauseAllVoiceSounds();
		if ( Song != null )
		{
			FadeInSong();
			songPaused = false;
		}
	}

	public bool IsSongPaused()
	{
		return songPaused;
	}

	// Al terminar el nivel
	public void EndLevel()
	{
		// Exempt sources are not stopped, and after the clears below this manager no longer holds
		// them; the voice queue and currentVoice are kept.
		StopAllVoiceSounds();
		StopAllFxSounds();
		
		Voice.Clear();
		Fx.Clear();
		
		pausedSounds.Clear();
		pausedVoice.Clear();
		fadeInFx.Clear();
		fadeInVoice.Clear();
		fadeOutFx.Clear();
		fadeOutVoice.Clear();
		voicesToFadeOutWhenAnotherIsPlayed.Clear();
		preventFromPausingFx.Clear();
		preventFromPausingVoice.Clear();

		// Only drops dictionary entries; GameObjects are not destroyed here.
		RemoveUnusedLoadedSongs();
	}
	
	private void RemoveUnusedLoadedSongs()
	{
		List<string> elementsToRemove = new List<string>();
		foreach ( KeyValuePair<string,AudioSource> loadedSong in loadedSongs )
		{
			// Keeps only the entry named like the current song whose source is still alive; for
			// example, {AHD, BHD} with current "BHD" leaves only BHD.
			if ( loadedSong.Value == null || loadedSong.Key.CompareTo(currentSongName) != 0 )
			{
				elementsToRemove.Add (loadedSong.Key);
			}
		}
		for ( int i = 0; i < elementsToRemove.Count; ++i )
		{
			loadedSongs.Remove(elementsToRemove[i]);
		}
	}
	
	/// <summary>
	/// Returns early while the base flag canStartUpdating is false; otherwise it first moves
	/// looping effects between the off-screen and on-screen lists, then applies per-frame volume
	/// work.
	/// </summary>
	public void UpdateAudio()
	{		
		// Actualiza los estados de los fx en loop
		if (!canStartUpdating)
			return; // disable / enable, a mitad de update
		
		for (int i = 0; i < outOfScreenLoopsFxPlaying.Count; ++i)
		{
			// The retry starts the loop when it is close; a true result means it is now audible,
			// so it moves to the on-screen list.
			bool wasPlayed = PlayFxIfIsClose(outOfScreenLoopsFxPlaying[i].name, outOfScreenLoopsFxPlaying[i].fxName,outOfScreenLoopsFxPlaying[i].gameObjectWhereFxComesFrom, false, outOfScreenLoopsFxPlaying[i].fadeInFx);
			if (wasPlayed)
			{
				insideScreenLoopsFxPlaying.Add(outOfScreenLoopsFxPlaying[i]);
				outOfScreenLoopsFxPlaying.RemoveAt(i);
				// Steps back because RemoveAt shifted the next element into slot i.
				i--;
			}
		}
		for (int i = 0; i < insideScreenLoopsFxPlaying.Count; ++i)
		{
			bool fxIsClose = IsFxClose(insideScreenLoopsFxPlaying[i].gameObjectWhereFxComesFrom, false);
			if (!fxIsClose)
			{
				// Fades the loop out instead of stopping it, and keeps it listed so it can restart
				// when the object returns.
				StopFx(insideScreenLoopsFxPlaying[i].fxName, insideScreenLoopsFxPlaying[i].gameObjectWhereFxComesFrom, true);
				outOfScreenLoopsFxPlaying.Add(insideScreenLoopsFxPlaying[i]);
				insideScreenLoopsFxPlaying.RemoveAt(i);
				i--;
			}
		}
	
		if(Time.deltaTime <= maxTimeToUpdateFades) //check for ratio since we cannot reproduce if fps are lower than 10
		{
		
			// Actualiza los fades de la cancion
			if( fadingOutSong && Song != null )
			{
				// Example: at 0.35, with speed 0.3 and deltaTime 0.02, the volume becomes 0.344
				// after one frame.
				fadingOutSongVolume -= Time.deltaTime * fadeOutSongSpeed;
				Song.volume = fadingOutSongVolume;
				// At zero the song is paused rather than stopped, and fadingOutSong is cleared.
				if( Song.volume <= 0 )
				{
					Song.volume = 0;
					Song.Pause();
					fadingOutSong = false;
				}
			}
				
			// Actualiza los fades de la cancion
			if( fadingInSong && Song != null )
			{
				// The target is songVolume × modifier, read on every frame, so volume changes
				// during a fade move the target; from 0 to 0.35 at 0.2 per second takes 1.75
				// seconds.
				fadingInSongVolume += Time.deltaTime * fadeInSongSpeed;
				Song.volume = fadingInSongVolume;
				if( Song.volume >= songVolume * songVolumeModifier )
				{
					fadingInSong = false;
					Song.volume = songVolume * songVolumeModifier;
				}
			}
			
			// voces y fxs al cargar un nivel, tb se usa en la pausa
			if( !voicePaused )
			{
				//if no voice is playing, start looking for on playlist
				if( currentVoice == null || !currentVoice.isPlaying )
				{
					// The queue head starts at full voice level with no fade and becomes
					// currentVoice, which drives ducking.
					if( voicePlayList.Count > 0 )
					{
						currentVoice = Voice[voicePlayList[0]];
						Voice[voicePlayList[0]].Play();
						Voice[voicePlayList[0]].volume = voiceVolume * voiceVolumeModifier;
						voicePlayList.RemoveAt(0);
					}
				}
				// fade ins voices
				for(int i = 0; i < fadeInVoice.Count; ++i)
				{
						// Raises by fadeInVoiceSpeed per second until the full voice level is
						// reached, then leaves the list.
						fadeInVoice[i].volume = fadeInVoice[i].volume + Time.deltaTime * fadeInVoiceSpeed;
						if(fadeInVoice[i].volume >= voiceVolume * voiceVolumeModifier)
						{
							fadeInVoice[i].volume = voiceVolume * voiceVolumeModifier;
							fadeInVoice.RemoveAt(i);
							i--;
						}
				}
				// fade outs voices
				for(int i = 0; i < fadeOutVoice.Count; ++i)
				{
						// A voice that reaches zero is stopped, not paused, and leaves the list.
						fadeOutVoice[i].volume = fadeOutVoice[i].volume - Time.deltaTime * fadeOutVoiceSpeed;
						if(fadeOutVoice[i].volume <= 0)
						{
							fadeOutVoice[i].volume = 0;
							fadeOutVoice[i].Stop();
							fadeOutVoice.RemoveAt(i);
							i--;
						}
				}
			}//voices don't continue until they are unpaused
			
			// Runs even when voices are paused; IsVoicePlaying is then false, so effects recover.
			// At 0.1 per second, going from 1 to 0.5 takes 5 seconds.
			if ( IsVoicePlaying() )
			{
				playingVoiceFXFactor -= Time.deltaTime * fadeOutVoiceSpeed;
				if (playingVoiceFXFactor < minPlayingVoiceFXFactor)
					playingVoiceFXFactor = minPlayingVoiceFXFactor;
			}
			else
			{
				playingVoiceFXFactor += Time.deltaTime * fadeInVoiceSpeed;
				if (playingVoiceFXFactor > 1)
					playingVoiceFXFactor = 1;
			}
			
			if ( ! fxPaused )
			{
				//update volume of all fxs in case it has changed normal volume (volume from 0 to 1) -playingVoiceFXFactor
				foreach( KeyValuePair<string,AudioSource> fx in Fx )
				{
					// Re-applies the ducked level to playing effects, except exempt sources and
					// those being faded.
					if ( fx.Value != null && fx.Value.isPlaying && !preventFromPausingFx.Contains(fx.Value) && ! fadeOutFx.Contains(fx.Value) && !fadeInFx.Contains(fx.Value) )
					{
						fx.Value.volume = fxVolume * playingVoiceFXFactor * fxVolumeModifier;
					}
				}
				// fade ins fxs
				for(int i = 0; i < fadeInFx.Count; ++i)
				{
						// The target includes the current ducking factor, so a ramp can finish
						// lower while a voice is playing.
						fadeInFx[i].volume = fadeInFx[i].volume + Time.deltaTime * fadeInFxSpeed;
						if(fadeInFx[i].volume >= fxVolume * playingVoiceFXFactor * fxVolumeModifier)
						{
							fadeInFx[i].volume = fxVolume * playingVoiceFXFactor * fxVolumeModifier;
							fadeInFx.RemoveAt(i);
							i--;
						}
				}
				// fade outs fxs
				for(int i = 0; i < fadeOutFx.Count; ++i)
				{
						// An effect that reaches zero is stopped and removed from the fade-out
						// list.
						fadeOutFx[i].volume = fadeOutFx[i].volume - Time.deltaTime * fadeOutFxSpeed;
						if(fadeOutFx[i].volume <= 0)
						{
							fadeOutFx[i].volume = 0;
							fadeOutFx[i].Stop();
							fadeOutFx.RemoveAt(i);
							i--;
						}
				}
			}
		}
	}
	
	public bool IsVoicePlaying()
	{
		// Only the voice started from the queue counts, and nothing counts while voices are
		// paused.
		return ( !voicePaused && currentVoice != null && currentVoice.isPlaying );
	}
	
	public float GetFXVolume()
	{
		return fxVolume;
	}	
	
	public float GetSongVolume()
	{
		return songVolume;
	}
	
	public float GetVoiceVolume()
	{
		return voiceVolume;
	}
	
	public void SetFXVolume( float volume ) 
	{
		// Clamped to 0..1, then applied to every registered effect, including exempt, fading and
		// idle ones; running fades continue from the new level.
		fxVolume = volume;
		if( fxVolume < 0 )
			fxVolume = 0;
		if ( fxVolume > 1 )
			fxVolume = 1;
		//update volume of all fxs in case it has changed
		foreach( KeyValuePair<string,AudioSource> fx in Fx )
		{
			if ( fx.Value != null )
			{
				fx.Value.volume = fxVolume * playingVoiceFXFactor * fxVolumeModifier;
			}
		}
	}	
	
	public void SetVoiceVolume( float volume ) 
	{
		// Clamped to 0..1, then applied to every registered voice, including those being faded.
		voiceVolume = volume;
		if( voiceVolume < 0 )
			voiceVolume = 0;
		if ( voiceVolume > 1 )
			voiceVolume = 1;
		
		//update volume of all voices in case it has changed
		foreach( KeyValuePair<string,AudioSource> voice in Voice )
		{
			if ( voice.Value != null )
			{
				voice.Value.volume = voiceVolume * voiceVolumeModifier;
			}
		}
	}	
	
	public void FadeOutAllVoiceSounds()
	{
		foreach( KeyValuePair<string,AudioSource> voice in Voice )
		{
			// Exempt voices and those already fading out are skipped, and a running fade-in is
			// cancelled.
			if ( voice.Value != null && voice.Value.isPlaying && !preventFromPausingVoice.Contains(voice.Value) && !fadeOutVoice.Contains(voice.Value) )
			{
				fadeOutVoice.Add(voice.Value);
				fadeInVoice.Remove(voice.Value);
			}
		}
	}
	
	public void StopAllVoiceSounds()
	{
		// Exempt voices keep playing; the queue is kept, so UpdateAudio starts the next queued
		// voice. Ducking returns to 1 at once.
		foreach( KeyValuePair<string,AudioSource> voice in Voice )
		{
			if ( voice.Value != null && !preventFromPausingVoice.Contains(voice.Value) ) //if no, no stop
			{
				voice.Value.Stop();
			}
		}
		pausedVoice.Clear();
		fadeOutVoice.Clear();
		fadeInVoice.Clear();
		playingVoiceFXFactor = 1;
	}
	
	public void PauseAllVoiceSounds()
	{
		// Setting voicePaused freezes the queue and voice fades in UpdateAudio until unpaused.
		voicePaused = true;
		pausedVoice.Clear();
		
		foreach( KeyValuePair<string,AudioSource> voice in Voice )
		{
			if ( voice.Value != null && voice.Value.isPlaying && !preventFromPausingVoice.Contains(voice.Value) )
			{
				voice.Value.Pause();
				pausedVoice.Add (voice.Value);
			}
		}
	}
	
	public void UnpauseAllVoiceSounds()
	{
		voicePaused = false;
		// Resumes only the voices this manager paused; sources destroyed in the meantime are
		// skipped.
		for(int i = 0; i < pausedVoice.Count; ++i)
		{
			if ( pausedVoice[i]!=null )
			{
				pausedVoice[i].Play();
			}
		}
		pausedVoice.Clear();
	}
	
	
	/// <summary>
	/// Moves every playing, non-exempt effect that is not already fading out into fade-out, and
	/// cancels its fade-in.
	/// </summary>
	public void FadeOutAllFxSounds()
	{
		//FADE OUT OF FXS
		foreach( KeyValuePair<string,AudioSource>  fx in Fx )
		{
			if ( fx.Value != null && fx.Value.isPlaying && ! preventFromPausingFx.Contains(fx.Value) && ! fadeOutFx.Contains(fx.Value) )
			{
				fadeOutFx.Add(fx.Value);
				fadeInFx.Remove(fx.Value);
			}
		}
	}

	/// <summary>
	/// Also clears both loop-tracking lists, so off-screen loops are forgotten and never restart.
	/// </summary>
	public void StopAllFxSounds()
	{
		//NORMAL STOP
		foreach( KeyValuePair<string, AudioSource> fx in Fx )
		{
			if ( fx.Value != null && ! preventFromPausingFx.Contains(fx.Value) ) //if no, no stop
			{
				fx.Value.Stop();
			}
		}
		pausedSounds.Clear();
		fadeOutFx.Clear();
		fadeInFx.Clear();
		outOfScreenLoopsFxPlaying.Clear();
		insideScreenLoopsFxPlaying.Clear();
	}

	public void PauseAllFxSounds()
	{
		// Setting fxPaused freezes the effect volume refresh and fades in UpdateAudio.
		fxPaused = true;
		pausedSounds.Clear();
		
		foreach( KeyValuePair<string, AudioSource>  fx in Fx )
		{
			if ( fx.Value != null && fx.Value.isPlaying && ! preventFromPausingFx.Contains(fx.Value) )
			{
				fx.Value.Pause();
				pausedSounds.Add (fx.Value);
			}
		}
	}
	
	public void UnpauseAllFxSounds()
	{
		// Only the effects this manager paused resume, and at the volume they had when paused.
		fxPaused = false;
		for(int i = 0; i < pausedSounds.Count; ++i)
		{
			if ( pausedSounds[i]!=null )
			{
				pausedSounds[i].Play();
			}
		}
		pausedSounds.Clear();
	}
	
	/// <summary>
	/// Clamped to 0..1 and applied at once, unless a song fade is running; a running fade-in reads
	/// the new target on its next frame.
	/// </summary>
	public void SetSongVolume( float volume ) 
	{
		songVolume = volume;
		
		if( songVolume < 0 )
			songVolume = 0;
		
		if ( volume > 1 )
			songVolume = 1;
		
		if( Song != null && !fadingInSong && !fadingOutSong )
		{
			Song.volume = songVolume * songVolumeModifier;
		}
	}
	
	public void FadeOutSong()
	{
		if( Song != null )
		{
			// Starts from the song's current volume, so a fade-out that interrupts a fade-in
			// continues from where that fade reached.
			fadingOutSongVolume = Song.volume;
		}
		else
		{
			fadingOutSongVolume = songVolume;
		}
		
		fadingOutSong = true;
		fadingInSong = false;
	}
	
	public void PlayCurrentSong()
	{
		// Resumes at the full song level with no fade; a song that is already playing is left
		// alone.
		if( Song != null && !Song.isPlaying )
		{
			Song.Play();
			Song.volume = songVolume * songVolumeModifier;
		}
	}
	
	public void FadeInSong()
	{
		// A song that is already playing ramps up from its current volume instead of restarting at
		// 0.
		if( Song != null && !Song.isPlaying )
		{
			Song.Play();
			Song.volume = 0;
		}
		
		// Song must be loaded here, because it is read even when the check above fails.
		fadingInSongVolume = Song.volume;
		
		fadingInSong = true;
		fadingOutSong = false;
	}
	
	public void DestroySongGameObject()
	{
		// The loadedSongs entry is kept, but Unity then treats its source as null, so
		// RemoveUnusedLoadedSongs drops it later.
		if( Song != null )
		{
			Song.Stop();
			DestroyImmediate( Song.gameObject );
		}
			
		Song = null;
		currentSongName = String.Empty;
		
		fadingOutSong = false;
		fadingInSong = false;
	}
}
