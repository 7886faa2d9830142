/*
 * Plays one-shot sound effects and switches music and effects on or off, storing each choice in
 * PlayerPrefs under "SFX" and "MSC", where 0 means on and 1 off. Other scripts call it through the
 * static instance. When the localization system raises its update event, the volumes are reapplied
 * from the saved settings and the On/Off labels are retranslated.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioHandler : MonoBehaviour
{
    public AudioClip useBoosterSfx;
    public AudioClip noCashSfx;
    public AudioClip addToInvSfx;
    public AudioClip xChangeSfx;
    public AudioClip simpleClickSfx;
    public AudioClip simpleOtherClickSfx;
    public AudioClip switchSfx;

    public AudioSource myAudioMusic;
    /// <summary>
    /// Separate sources let music and effects be muted independently.
    /// </summary>
    public AudioSource myAudioSfx;

    public Text textMusicBtn;
    public Text textSoundsBtn;

    public static AudioHandler instance;

    public void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // Subscribed only while enabled, so a disabled handler does not update its labels.
        LocalizationManager.OnUpdateTranslation += UpdateTexts;
    }

    void OnDisable()
    {
        LocalizationManager.OnUpdateTranslation -= UpdateTexts;
    }

    private void UpdateTexts()
    {
        // A missing key reads as 0, so sound starts on by default.
        if (PlayerPrefs.GetInt("SFX") == 0)
        {
            myAudioSfx.volume = 1f;
            textSoundsBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.On");
        }
        else
        {
            myAudioSfx.volume = 0f;
            textSoundsBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Off");

        }

        if (PlayerPrefs.GetInt("MSC") == 0)
        {
            // Music plays at 0.4 when on, while effects use 1.
            myAudioMusic.volume = 0.4f;
            textMusicBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.On");
        }
        else
        {
            myAudioMusic.volume = 0f;
            textMusicBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Off");
        }
    }

    public void PlayUseBoostSfx()
    {
        // PlayOneShot lets clips overlap on the one effects source without cutting each other off.
        myAudioSfx.PlayOneShot(useBoosterSfx);
    }

    public void PlayClickSfx()
    {
        myAudioSfx.PlayOneShot(simpleClickSfx);
    }

    public void PlayOtherClickSfx()
    {
        myAudioSfx.PlayOneShot(simpleOtherClickSfx);
    }

    public void PlayNoCashSfx()
    {
        myAudioSfx.PlayOneShot(noCashSfx);
    }

    public void PlayAddToInventorySfx()
    {
        myAudioSfx.PlayOneShot(addToInvSfx);
    }

    public void PlayxChangeSfx()
    {
        myAudioSfx.PlayOneShot(xChangeSfx);
    }

    public void SwitchPlanetSfx()
    {
        myAudioSfx.PlayOneShot(switchSfx);
    }



    /// <summary>
    /// Flips the stored setting and applies the matching volume and label straight away.
    /// </summary>
    public void TurnSounds()
    {
        if (PlayerPrefs.GetInt("SFX") == 0)
        {
            PlayerPrefs.SetInt("SFX", 1);
            myAudioSfx.volume = 0f;
            textSoundsBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Off");
        }   
        else
        {
            PlayerPrefs.SetInt("SFX", 0);
            myAudioSfx.volume = 1f;
            textSoundsBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.On");
        }
            
    }

    public void TurnMusic()
    {
        if (PlayerPrefs.GetInt("MSC") == 0)
        {
            PlayerPrefs.SetInt("MSC", 1);
            myAudioMusic.volume = 0f;
            textMusicBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Off");
        }
        else
        {
            PlayerPrefs.SetInt("MSC", 0);
            myAudioMusic.volume = 0.4f;
            textMusicBtn.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.On");
        }

    }   
}
