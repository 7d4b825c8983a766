/*
 * Plays sound effects through the one AudioSource on the same object, so each call replaces
 * whatever clip is playing. Wood hits get a random quiet volume and are throttled by a coroutine;
 * the clear sound plays at full volume, starting 0.15 seconds into its clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioClip SE_Wood;
    public AudioClip SE_GameClear;
    public AudioClip SE_Unlock;
    AudioSource audioSource;
    bool canPlayWoodSE = true;

    void Start(){
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayWoodSE(){
        if(!canPlayWoodSE) return;
        audioSource.clip = SE_Wood;
        audioSource.volume = Random.Range(0.03f, 0.1f);
        audioSource.Play();
        StartCoroutine(ControllWoodSE());
    }

    /// <summary>
    /// Blocks further wood sounds for a random 0.1 to 0.2 seconds after each one plays.
    /// </summary>
    IEnumerator ControllWoodSE(){
        canPlayWoodSE = false;
        yield return new WaitForSeconds(Random.Range(0.1f,0.2f));
        canPlayWoodSE = true;
    }

    public void PlayGameClearSE(){
        audioSource.clip = SE_GameClear;
        audioSource.time = 0.15f;
        audioSource.volume = 1f;
        audioSource.Play();
    }
}
