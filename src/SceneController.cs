/*
 * Loads scenes by name through a singleton property and, once the intro controller exists, reports
 * to it that it has loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Управляет текущей активной сценой в игре
/// </summary>
public class SceneController : Singleton<SceneController>
{
    //Ссылка на активную сцену в игре
    public string ActiveScene
    {
        set
        {
            // Assigning the name of the scene that is already active does nothing, so repeated
            // assignments do not reload it.
            if (SceneManager.GetActiveScene().name != value)
            {
                Debug.Log(SceneManager.GetActiveScene().name + " -> " + value);
                SceneManager.LoadScene(value);
            }
        }
        get => SceneManager.GetActiveScene().name;
    }

    private void Awake()
    {
        base.Awake();

        StartCoroutine(WaitForInitialized());

        Debug.Log("Scenes initialized");
    }

    IEnumerator WaitForInitialized()
    {
        // The wait covers the case where this Awake runs before IntroInitializeController sets its
        // Instance.
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }
}
