using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeedPowerup : MonoBehaviour
{
    public Vector3 speedBoost;
    public LayerMask playerLayerMask;
    public AudioSet audioSet;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void OnTriggerEnter(Collider other)
    {
        // The collider's layer bit must be in the mask.
        if ((1 << other.gameObject.layer & playerLayerMask) != 0)
        {
            Rigidbody r = other.attachedRigidbody;
            if (r != null)
            {
                // The boost is added in world space on every entry.
                r.velocity += speedBoost;
                AudioSource aus = GetComponent<AudioSource>();
                aus.clip = audioSet.randomClip;
                aus.enabled = true;
                aus.Play();
                // The AudioSource on this object is switched off 0.1 s after the last clip ends.
                StopAllCoroutines();
                StartCoroutine(DisableAudio(aus, aus.clip.length + 0.1f));
            }
        }
    }

    IEnumerator DisableAudio(AudioSource audioSource, float delay)
    {
        yield return new WaitForSeconds(delay);
        audioSource.enabled = false;
    }
}
