using UnityEngine;

/// <summary>
/// A set of audio clips; randomClip picks one of them.
/// </summary>
public class AudioSet : ScriptableObject
{
    public AudioClip[] clips;

    public AudioClip randomClip
    {
        get
        {
            return clips[Random.Range(0, clips.Length)];
        }
    }
}
