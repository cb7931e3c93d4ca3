/*
 * Thins out jump sounds: the second Play call plays, then every sixth call after that; the rest do
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BunnyAudio : GameAudio {

    private const int SPACES_BETWEEN_SOUNDS = 6;
    private int spacesLeft = 2;

    public void Play(float delay = 0.0f) {
        spacesLeft--;
        if (spacesLeft < 1) {
            base.Play(delay);
            spacesLeft = SPACES_BETWEEN_SOUNDS;
        }
    }
}
