/*
 * Holds six audio sources with a base volume for each. Init assigns the alert clip and sets every
 * source's volume to its base volume times PosPrefsManager.GetFullSFXVolume(). UpdateVolumes
 * reapplies the same scaling.
 */
using UnityEngine;

public class ETPGSounds : MonoBehaviour
{
    public AudioSource alertSource;

    public AudioSource allInSource;

    public AudioSource cardFlipSource;

    public AudioSource moveChipsSource;

    public AudioSource betChipsSource;

    public AudioSource foldSource;

    public float alertVolume;

    public float allInVolume;

    public float cardFlipVolume;

    public float moveChipsVolume;

    public float betChipsVolume;

    public float foldVolume;

    public void Init( AudioClip alertClip )
    {
        alertSource.clip = alertClip;
        // Example: an alertVolume of 0.8 with a full SFX volume of 0.5 gives the source a volume
        // of 0.4.
        alertSource.volume = alertVolume * PosPrefsManager.GetFullSFXVolume();
        allInSource.volume = allInVolume * PosPrefsManager.GetFullSFXVolume();
        cardFlipSource.volume = cardFlipVolume * PosPrefsManager.GetFullSFXVolume();
        moveChipsSource.volume = moveChipsVolume * PosPrefsManager.GetFullSFXVolume();
        betChipsSource.volume = betChipsVolume * PosPrefsManager.GetFullSFXVolume();
        foldSource.volume = foldVolume * PosPrefsManager.GetFullSFXVolume();
        return;
    }

    public void UpdateVolumes()
    {
        // Only the alert source is null-checked here, so the other five sources must be assigned.
        if (alertSource != null) {
            alertSource.volume = alertVolume * PosPrefsManager.GetFullSFXVolume();
        }
        allInSource.volume = allInVolume * PosPrefsManager.GetFullSFXVolume();
        cardFlipSource.volume = cardFlipVolume * PosPrefsManager.GetFullSFXVolume();
        moveChipsSource.volume = moveChipsVolume * PosPrefsManager.GetFullSFXVolume();
        betChipsSource.volume = betChipsVolume * PosPrefsManager.GetFullSFXVolume();
        foldSource.volume = foldVolume * PosPrefsManager.GetFullSFXVolume();
    }
}
