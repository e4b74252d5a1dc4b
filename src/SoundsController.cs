/*
 * Plays one-shot sound effects from a serialized clip list by index, each on its own temporary
 * GameObject whose AudioSource is destroyed shortly after the clip ends. The effect volume is read
 * from PlayerPrefs in Awake and re-read by SetNewSoundsVolume, so code that writes the
 * "SoundsVolume" key must call it for the change to apply. Like SceneController, it reports to the
 * intro controller once that controller exists.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Отвечает за воспроизведение эффектов в игре
/// </summary>
public class SoundsController : Singleton<SoundsController>
{
    //Все возможные звуки в игре
    [Header("All sounds in the game")]
    [SerializeField] private AudioClip[] allSounds;

    //Переменная, отвечающая за громкость звука в сцене
    private float sounds_volume;

    public void SetNewSoundsVolume()
    {
        sounds_volume = PlayerPrefs.GetFloat("SoundsVolume", 0.5f);
    }

    /// <summary>
    /// Создает новый физический объект, проигрывает его и дестроит после проигрывания
    /// </summary>
    public void SpawnNewSound(int ID, bool randomise_pitch = false, float pitch_min = 0.95f, float pitch_max = 1.05f)
    {
        //Если звук выключен
        if (sounds_volume == 0)
        {
            return;
        }

        //Создаем новый игровой объект для звука
        GameObject sound = new GameObject("Sound");


        // ID must be a valid index into allSounds; otherwise an exception is thrown after the
        // empty object has been created and before anything plays.
        AudioSource soundSource = sound.AddComponent<AudioSource>();
        soundSource.clip = allSounds[ID];
        soundSource.volume = sounds_volume;
        soundSource.Play();

        //Делаем звук в легком рандоме
        if (randomise_pitch)
        {
            // Setting the pitch after Play still changes the sound that is playing; the default
            // range varies the tone by up to 5%.
            soundSource.pitch = Random.Range(pitch_min, pitch_max);
        }

        //через время равное длительности звука, удаляем игровой объект
        StartCoroutine(DestroySound());


        IEnumerator DestroySound()
        {
            // The clip length is measured at normal pitch, and the extra 0.5 s covers slower
            // pitches; a 2 s clip at pitch 0.95 lasts about 2.11 s.
            yield return new WaitForSeconds(soundSource.clip.length + 0.5f);
            Destroy(sound);
        }
    }

    void Awake()
    {
        base.Awake();

        sounds_volume = PlayerPrefs.GetFloat("SoundsVolume", 0.5f);

        StartCoroutine(WaitForInitialized());
        Debug.Log("Sounds initialized");
    }

    IEnumerator WaitForInitialized()
    {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }
}
