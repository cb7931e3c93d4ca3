/*
 * Tags a GameAudio with the id MusicManager uses to find it.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicAudio : GameAudio
{
    [Header("Music ID")]
    public MusicManager.MusicAudioId id;
}
