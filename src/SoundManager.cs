using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    [SerializeField] private AudioClip[] clips;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayOneShot(string name)
    {
        GetComponent<AudioSource>().PlayOneShot(Array.Find(clips, c => c.name == name));
    }
}
