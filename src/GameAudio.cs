/*
 * Wraps one AudioSource to play a clip from a list, taken in cycling order or at random, with an
 * optional random pitch around 1. Pause sets a flag that makes the next Play resume instead of
 * restart, and Stop or UnPause clear that flag.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GameAudio : MonoBehaviour
{
    // Exposed
    [Header("References")]
    public AudioSource audioSource;

    [Header("Parameters")]
    public AudioClip[] audioClips;
    public bool       randomizeOrder;
    [Range(0,1)]
    public float pitchRandomness;

    // Hidden
    [HideInInspector] public bool isPaused;

    // Private
    private int clipIndex;

    public bool isPlaying { get { return audioSource.isPlaying; } }

    public void Play(float delay = 0.0f)
    {
        if (audioSource == null) { return; }
        if (audioClips == null || audioClips.Length < 1) { return; }
        // After Pause, Play resumes the paused clip and ignores the delay; no new clip is chosen
        // and the order does not advance.
        if (isPaused) { UnPause(); return; }

        AudioClip clip;

        // Setup Clip
        if (audioClips.Length > 1)
        {
            // Select new clip based on order
            if (randomizeOrder)
            {
                // The int overload of Random.Range excludes the upper bound, so every index is
                // valid, and the same clip can come up twice in a row.
                int randomClipIndex = Random.Range(0, audioClips.Length);
                clip = audioClips[randomClipIndex];
            }
            else
            {
                clip = audioClips[clipIndex];
                // Wraps to zero after the last clip, so with three clips the indices run 0, 1, 2,
                // 0.
                clipIndex = (clipIndex + 1) % audioClips.Length;
            }
        }
        else
        {
            // Only one clip, use it
            clip = audioClips[0];
        }

        // Set Clip
        audioSource.clip = clip;
        // Set Pitch
        if (pitchRandomness > 0)
        {
            // With pitchRandomness 0.2 the pitch is drawn from 0.8 to 1.2. At 0 the pitch set by
            // an earlier call or by SetPitch is kept.
            audioSource.pitch = Random.Range(1.0f - pitchRandomness, 1.0f + pitchRandomness);
        }
        // Play Audio
        if (delay > 0.0f) {
            audioSource.PlayDelayed(delay);
        } else {
            audioSource.Play();
        }
    }

    public void Pause()
    {
        if (audioSource == null) { return; }
        audioSource.Pause();
        isPaused = true;
    }

    public void UnPause()
    {
        if (audioSource == null) { return; }
        audioSource.UnPause();
        isPaused = false;
    }

    public void Stop()
    {
        if (audioSource == null) { return; }
        audioSource.Stop();
        isPaused = false;
    }

    public void Mute()
    {
        audioSource.mute = true;
    }

    public void UnMute()
    {
        audioSource.mute = false;
    }

    public void SetPitch(float pitch)
    {
        if (audioSource == null) { return; }
        audioSource.pitch = pitch;
    }
}
