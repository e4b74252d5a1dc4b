/*
 * Keeps background music volume as a stored base volume times a multiplier and applies the product
 * to the AudioSource every frame, so setter calls take effect on the next Update. Both values
 * persist in PlayerPrefs. The multiplier starts at 1 and switches to the stored in-game value only
 * after ChangeToIngameVolume is called.
 */
using UnityEngine;

/// <summary>
/// Содержит все методы, отвечающие за управление воспроизвелением музыки
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicController : Singleton<MusicController>
{
    //Источник воспроизведения
    private AudioSource audioSource;

    //Громкость воспроизведения музыки в промежутке от 0 до 1
    private float music_volume;

    //Множитель конечной громкости воспроизведения
    private float volume_multiplier;

    private void Start()
    {
        volume_multiplier = 1f;
        music_volume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        // With the defaults, this gives 0.5 in menus and 0.5 × 0.1 = 0.05 in game.
        audioSource.volume = music_volume * volume_multiplier;
    }

    /// <summary>
    /// Изменить звук для игры со значения, взятого из PlayerPrefs
    /// </summary>
    public void ChangeToIngameVolume()
    {
        volume_multiplier = PlayerPrefs.GetFloat("IngameMusicMultiplier", 0.1f);
    }

    /// <summary>
    /// Установить новую громкость для музыки
    /// </summary>
    public void SetNewMusicVolume(float new_volume)
    {
        music_volume = new_volume;
        PlayerPrefs.SetFloat("MusicVolume", music_volume);
    }

    /// <summary>
    /// Установить новый множитель для звука в игре
    /// </summary>
    public void SetNewVolumeMultiplier(float new_multiplier)
    {
        volume_multiplier = new_multiplier;
        PlayerPrefs.SetFloat("IngameMusicMultiplier", volume_multiplier);
    }
}
