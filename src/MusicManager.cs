/*
 * Keeps the game's music tracks, each found by its MusicAudioId, and plays, pauses, stops, mutes
 * and re-pitches them. Awake fills the id-to-index map from musicList and applies any mute saved
 * in PlayerPrefs. The object survives scene loads. The mute state is saved to PlayerPrefs every
 * time it changes, so it carries over to the next session.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    #region enum
    public enum MusicAudioId
    {
        NONE,
        AMBIENCE,
        GAMEMUSIC,
        MENUMUSIC,
    }
    #endregion

    #region Public variables
    [Header("References")]
    public MusicAudio[] musicList;
    #endregion

    #region Private variables
    /// <summary>
    /// Maps each id to its slot in musicList. It is built once in Awake, so tracks added to
    /// musicList later are not found.
    /// </summary>
    private Dictionary<MusicAudioId, int> musicIndices = new Dictionary<MusicAudioId, int>();
    #endregion

    #region Custom getter
    /// <summary>
    /// A missing key reads as 0, so music starts unmuted on first run.
    /// </summary>
    public bool IsMuted { get { return PlayerPrefs.GetInt("MusicMuted") > 0; } }
    #endregion

    #region Singleton
    private static MusicManager _instance;
    public static MusicManager Instance
    {
        get
        {
            // The getter looks up a scene object named after the class, so Instance can already be
            // set before this Awake runs.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(MusicManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<MusicManager>();
                }
            }
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }
    #endregion

    #region Unity callbacks
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        DontDestroyOnLoad(this);
        LoadMusicList();

        // Mutes the sources again to match the saved state; this also rewrites and saves the
        // preference.
        if (IsMuted)
        {
            MuteMusic();
        }
    }
    #endregion

    #region Public functions
    public void PlayMusic(MusicAudioId id, float delay = 0f, bool force = false)
    {
        MusicAudio music = GetMusicAudio(id);
        if (music == null)
        {
            return;
        }

        // Without force, a track that is already playing is left alone rather than restarted.
        if (!music.isPlaying || force)
        {
            music.Play(delay);
        }
    }

    public void StopMusic()
    {
        // Every track is paused here, not stopped.
        foreach (MusicAudio music in musicList)
        {
            music.Pause();
        }
    }

    public void StopMusic(MusicAudioId id)
    {
        MusicAudio music = GetMusicAudio(id);
        if (music == null)
        {
            return;
        }

        music.Stop();
    }

    public void PauseMusic(MusicAudioId id)
    {
        MusicAudio music = GetMusicAudio(id);
        if (music == null)
        {
            return;
        }

        if (music.isPlaying)
        {
            music.Pause();
        }
    }

    public void MuteMusic()
    {
        foreach (MusicAudio music in musicList)
        {
            music.audioSource.mute = true;
        }

        PlayerPrefs.SetInt("MusicMuted", 1);
        PlayerPrefs.Save();
    }

    public void UnMuteMusic()
    {
        foreach (MusicAudio music in musicList)
        {
            music.audioSource.mute = false;
        }

        PlayerPrefs.SetInt("MusicMuted", 0);
        PlayerPrefs.Save();
    }

    public void SetMusicPitch(MusicAudioId id, float pitch)
    {
        var music = GetMusicAudio(id);
        if (music == null)
        {
            return;
        }

        music.SetPitch(pitch);
    }
    #endregion

    #region Internal functions
    private MusicAudio GetMusicAudio(MusicAudioId id)
    {
        int index;
        bool found = musicIndices.TryGetValue(id, out index);
        if (!found)
        {
            // Ids with no entry give null, so callers return silently; NONE behaves this way
            // unless a track is given that id.
            return null;
        }

        return musicList[index];
    }
    #endregion

    #region Loading functions
    private void LoadMusicList()
    {
        for (int i = 0; i < musicList.Length; i++)
        {
            var musicAudio = musicList[i];
            // Add throws on a repeated id, so each MusicAudio in the list needs its own id.
            musicIndices.Add(musicAudio.id, i);
        }
    }
    #endregion
}
