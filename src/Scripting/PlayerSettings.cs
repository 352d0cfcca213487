/*
 * Serializable container for the player's options; every constructor parameter is optional, so the
 * defaults apply unless a caller supplies values.
 */
using UnityEngine;
using static UnityEngine.FullScreenMode;

[System.Serializable]
public class PlayerSettings
{
    public int maxFps, vsync, camSensitivity;
    public string language;
    public FullScreenMode fsMode;
    public float fow;
    public float musicVolume, sfxVolume;
    public bool medalsToggle;

    /// <summary>
    /// Field of view arrives as an int and is stored in the float fow, which CameraMovement applies
    /// each frame.
    /// </summary>
    public PlayerSettings(int maxFps = 60, int vsync = 1, string language = "English", FullScreenMode fsMode = ExclusiveFullScreen, int camSensitivity = 10, int fow = 60, bool medalsToggle = true, float musicVolume = 80, float sfxVolume = 80)
    {
        this.maxFps = maxFps;
        this.vsync = vsync;
        this.language = language;
        this.fsMode = fsMode;
        this.camSensitivity = camSensitivity;
        this.fow = fow;
        this.medalsToggle = medalsToggle;
        this.musicVolume = musicVolume;
        this.sfxVolume = sfxVolume;
    }
}
