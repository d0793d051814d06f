/*
 * Turns stored setting values into live audio, display, localization and analytics state. Init
 * keeps the audio and analytics managers and applies each setting once, except data sharing.
 * ApplySetting matches the given setting by reference against the serialized fields and runs only
 * the branch for that one.
 */
using System;
using I2.Loc;
using CALLENEX.Audio;
using CALLENEX.Data;
using CALLENEX.Services;
using CALLENEX.Tools;
using UnityEngine;

public class SettingsManager : MonoBehaviour, IMPTService
{
    #region Variables

    [SerializeField] private Setting _audioMasterVolume;
    [SerializeField] private Setting _audioMusicVolume;
    [SerializeField] private Setting _audioSFXVolume;
    [SerializeField] private Setting _videoWindowResolution;
    [SerializeField] private Setting _videoWindowMode;
    [SerializeField] private Setting _videoFPSLimit;
    [SerializeField] private Setting _videoVSync;
    [SerializeField] private Setting _language;
    [SerializeField] private Setting _sharingData;

    private AudioManager      _audioManager;
    private AnalyticsManager _analyticsManager;

    #endregion

    #region Methods

    public SettingsManager Init(AudioManager audioManager, AnalyticsManager analyticsManager)
    {
        _audioManager     = audioManager;
        _analyticsManager = analyticsManager;

        ApplySetting(_audioMasterVolume);
        ApplySetting(_audioMusicVolume);
        ApplySetting(_audioSFXVolume);
        // Window mode is applied before resolution, so SetResolution below picks up the new
        // fullScreenMode.
        ApplySetting(_videoWindowMode);
        ApplySetting(_videoWindowResolution);
        ApplySetting(_videoFPSLimit);
        ApplySetting(_videoVSync);
        ApplySetting(_language);

        return this;
    }

    public void ApplySetting(Setting setting)
    {
        if (setting == _audioMasterVolume) _audioManager.AdjustVolume(AudioManager.MixerChannel.Master, setting.Value);
        if (setting == _audioMusicVolume) _audioManager.AdjustVolume(AudioManager.MixerChannel.Music, setting.Value);
        if (setting == _audioSFXVolume) _audioManager.AdjustVolume(AudioManager.MixerChannel.SFX,     setting.Value);

        // Any non-zero value sets a target of 60 frames, and zero sets 30.
        if (setting == _videoFPSLimit) Application.targetFrameRate = Convert.ToBoolean(setting.Value) ? 60 : 30;

        // The stored value is the inverse of the vSync count: a stored 0 gives vSyncCount 1, and a
        // stored 1 gives 0.
        if (setting == _videoVSync) QualitySettings.vSyncCount = 1 - setting.Value;

        if (setting == _language)
        {
            var languages = I2.Loc.LocalizationManager.GetAllLanguages();
            var storedLanguage = setting.Value;
            // An index past the end of the language list falls back to the first language. For
            // example, a stored 5 with 3 languages picks index 0.
            var realLanguage  = languages.Count <= storedLanguage ? 0 : storedLanguage;

            I2.Loc.LocalizationManager.CurrentLanguage = languages[realLanguage];
        }

        // Values outside 0 to 2 leave the screen mode as it is.
        if (setting == _videoWindowMode)
            switch (setting.Value)
            {
                case 0:
                    Screen.fullScreen     = true;
                    Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                    break;
                case 1:
                    Screen.fullScreen     = true;
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                    break;
                case 2:
                    Screen.fullScreen     = false;
                    Screen.fullScreenMode = FullScreenMode.Windowed;
                    break;
            }

        if (setting == _videoWindowResolution)
        {
            // An index beyond the available resolutions is reset to its default before indexing.
            // For example, a stored 12 with 10 resolutions is reset.
            if(setting.Value > Screen.resolutions.Length-1) setting.ResetToDefaultValue();
            
            var rect = Screen.resolutions[setting.Value];
            Screen.SetResolution(rect.width, rect.height, Screen.fullScreenMode);
        }

        // Only value 1 calls OptOut; any other value changes nothing here.
        if (setting == _sharingData && setting.Value == 1) _analyticsManager.OptOut();
    }

    #endregion
}
