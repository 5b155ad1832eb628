/*
 * Plays the clips of its list through the object's AudioSource while sound is on.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioClip[] m_Clips;
    private AudioSource m_AudioSource;

    void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();
    }

    public void PlaySound()
    {
        PlaySound(0);
    }

    public void PlaySound(int index)
    {
        if (!Global.bAudioOn)
            return;

        m_AudioSource.PlayOneShot(m_Clips[index]);
    }
}
