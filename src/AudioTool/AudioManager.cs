/*
 * Keeps one persistent music player: CreateAudio finds or builds the single AudioManager object,
 * and Init gives it a looping AudioSource and an AudioListener. Background tracks go through Play
 * on that one source, so only one track runs at a time. Effects are played as one-shot clips at
 * the world origin, and their clips are cached by name.
 */
using System.Collections.Generic;

using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Shared instance that CreateAudio returns. It stays null until a call finds or creates one.
    /// </summary>
    private static AudioManager _sAudioManager;

    private AudioSource mAudioSource;
    private AudioClip mainLoopBg;
    private AudioClip inGameBg;

    private Dictionary<string, AudioClip> _cachedClips = new Dictionary<string, AudioClip>();

    public static AudioManager CreateAudio()
    {
        if( _sAudioManager == null )
        {
            _sAudioManager = FindObjectOfType( typeof(AudioManager) ) as AudioManager;
            // A new object is made only in play mode. Otherwise the result can still be null.
            if( _sAudioManager == null && Application.isPlaying )
            {
                GameObject go = new GameObject( "_AudioManager" );
                DontDestroyOnLoad( go );
                _sAudioManager = go.AddComponent<AudioManager>();
                _sAudioManager.Init();
            }
        }
        return _sAudioManager;
    }
    
    private void Init()
    {
        mAudioSource = gameObject.AddComponent<AudioSource>();
        mAudioSource.loop = true;
        mAudioSource.playOnAwake = false;
        mAudioSource.volume = GameConfigs.GameSetting.MusicVolumn;
        gameObject.AddComponent<AudioListener>();
    }
    
    public float Volumn
    {
        get { return mAudioSource.volume; }
        set 
        {
            // Values outside 0..1 are clamped. For example, 1.5 becomes 1.
            mAudioSource.volume = Mathf.Clamp01( value );
        }
    }
    public bool Mute
    {
        set { mAudioSource.mute = value; }
    }

    public void PlayerMainBgAudio()
    {
        if( mainLoopBg == null )
        {
            mainLoopBg = Resources.Load( "Audio/Main_Bg" ) as AudioClip;
        }
        Play( mainLoopBg );
    }

    public void PlayInGameBgAudio()
    {
        if( inGameBg == null )
        {
            inGameBg = Resources.Load( "Audio/InGame_Bg" ) as AudioClip;
        }
        Play( inGameBg );
    }

    public void PlayAudioEffect( string clipName, float volumn = 1 )
    {
        AudioClip clip = null;

        // A clip that fails to load is cached as null too, so later calls with that name reuse the
        // null instead of loading again.
        if( !_cachedClips.ContainsKey( clipName ) )
        {
			 clip = Resources.Load( "Audio/" + clipName ) as AudioClip;
            _cachedClips.Add( clipName, clip );
        }
        else
        {
            clip = _cachedClips[clipName];
        }

        PlayAudioEffect( clip, volumn );
    }

    public void PlayAudioEffect( AudioClip clip, float volumn = 1 )
    {
        // Plays at the lower of the configured effect volume and the requested one. A setting of
        // 0.6 and a request of 1 plays at 0.6.
        AudioSource.PlayClipAtPoint( clip, Vector3.zero, Mathf.Min( GameConfigs.GameSetting.AudioEffectVolumn, volumn ) );
    }

    public void Play( AudioClip clip )
    {
        if( clip == null )
        {
            Log.Error( "The Clip to play shound not be none." );
            return;
        }
        
        // Asking for the clip that is already playing does nothing, so the track is not restarted.
        if( clip.Equals( mAudioSource.clip ) && mAudioSource.isPlaying )
        {
            return;
        }
        
        if( mAudioSource.isPlaying )
        {
            mAudioSource.Stop();
        }
        mAudioSource.clip = clip;

        mAudioSource.Play();
        mAudioSource.loop=true;
    }

    public void Stop()
    {
        mAudioSource.Stop();
    }
}
