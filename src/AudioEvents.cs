/*
 * Editor-created asset mapping string event keys to audio clips; Odin's serialized base stores the
 * dictionary.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AudioEvents", menuName = "GGJ/Audio Events")]
public class AudioEvents : SerializedScriptableObject
{
	public Dictionary<string,AudioClip> Events = new Dictionary<string,AudioClip>();
}
