/*
 * Plays a VideoPlayer intro for a fixed time, or until any key is pressed, then loads the Menu
 * scene once loading has been reported. Start runs a timer coroutine and a skip coroutine;
 * whichever finishes first sets introEnded and disables the player. Each AddLoadingPercent call
 * starts a wait that loads Menu through SceneController once introEnded is true.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Video;
using System.Collections;


/// <summary>
/// Контроллер управляет загрузкой в начале игры
/// </summary>
[RequireComponent(typeof(VideoPlayer))]
public class IntroInitializeController : MonoBehaviour
{
    //Ссылка на этот объект
    public static IntroInitializeController Instance;

    [SerializeField] private float introDuration = 2f;
    private bool introEnded;

    /// <summary>
    /// Прибавить процент загрузки
    /// </summary>
    public void AddLoadingPercent(float value)
    {
        //Когда интро закончится, завершаем загрузку
        StartCoroutine(WaitForInitialized());
    }

    /// <summary>
    /// Завершить загрузку
    /// </summary>
    void FinishInitializing()
    {
        SceneController.Instance.ActiveScene = "Menu";
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        introEnded = false;

        var intro_coroutine = StartCoroutine(IntroCoroutine());

        StartCoroutine(SkipIntro(intro_coroutine));
    }


    IEnumerator IntroCoroutine()
    {
        yield return new WaitForSeconds(introDuration);
        introEnded = true;
        GetComponent<VideoPlayer>().enabled = false;
    }


    IEnumerator SkipIntro(Coroutine intro_coroutine)
    {
        yield return new WaitUntil(() => Keyboard.current.anyKey.wasPressedThisFrame);
        // Stopping the timer keeps it from disabling the player a second time after a skip.
        StopCoroutine(intro_coroutine);
        introEnded = true;
        GetComponent<VideoPlayer>().enabled = false;
    }

    IEnumerator WaitForInitialized()
    {
        yield return new WaitUntil(() => introEnded);
        FinishInitializing();
    }
}
