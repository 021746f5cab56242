/*
 * An audio clip paired with its name and playback volume.
 */
using UnityEngine;

public interface INamedClip {
	string name { get; }
	AudioClip clip { get; }
	float volume { get; }
}
