/*
 * Runs the main menu. It switches between the main, create and select panels, keeps the chosen
 * save slot in PlayerPrefs under "Slot", and shows demon previews. A slot counts as holding a
 * demon only when its "{slot}Body1" value is non-zero, and that same test decides whether the
 * desktop button is shown. Select-panel previews are rebuilt from the slot's 27 stored
 * coefficients through the matching DemonHeadCreator, while the create panel uses the DemonCreator
 * singleton. The white _fade overlay is animated by coroutines that change only its alpha.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest MenuController, so other components can reach it from their Start
    /// onward.
    /// </summary>
    public static MenuController Instance;

    public int TargetSlot { get; private set; }

    [SerializeField] private GameObject _desktopButton;

    [SerializeField] private GameObject _mainPanel;
    [SerializeField] private GameObject _demonCreatePanel;
    [SerializeField] private GameObject _demonSelectPanel;

    [SerializeField] private GameObject _pentagramParent;

    [SerializeField] private Image _fade;

    [SerializeField] private DemonHeadCreator[] _demonSlots;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Alpha goes from 1 to 0 over the given seconds, with one step per frame-length wait. A 0.5
    /// second fade at 60 frames per second takes about 30 steps, after which the overlay is
    /// disabled.
    /// </summary>
    private IEnumerator FadeIn(float seconds)
    {
        float timer = seconds;

        _fade.gameObject.SetActive(true);
        _fade.color = Color.white;

        while (timer > 0)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            timer -= Time.deltaTime;
            _fade.color = new Color(1f, 1f, 1f, timer / seconds);
        }
        _fade.gameObject.SetActive(false);
    }

    /// <summary>
    /// Alpha rises from 0 to 1 over the given seconds, and the overlay is disabled once the loop
    /// ends.
    /// </summary>
    private IEnumerator FadeOut(float seconds)
    {
        float timer = 0;

        _fade.gameObject.SetActive(true);

        _fade.color = new Color(1f, 1f, 1f, 0f);

        while (timer < seconds)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            timer += Time.deltaTime;
            _fade.color = new Color(1f, 1f, 1f, timer / seconds);
        }
        _fade.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the preview for every slot index that holds a demon. A missing Body1 key reads as
    /// 0, so that slot counts as empty.
    /// </summary>
    private void CreateAllDemonSlots()
    {
        for(int i = 0; i < _demonSlots.Length; i++)
        {
            if (PlayerPrefs.GetFloat($"{i}Body1", 0f) != 0f)
            {
                CreateDemonSlot(i);
            }
        }
    }

    /// <summary>
    /// Reads the three coefficients of each of the nine parts for this slot and hands them to the
    /// DemonHeadCreator at the same index, so slot must be below _demonSlots.Length. A slot with no
    /// saved data reads all zeros, which that creator clamps into size 0 with head and horn shape
    /// 0.3.
    /// </summary>
    private void CreateDemonSlot(int slot)
    {
        float[] body = { PlayerPrefs.GetFloat($"{slot}Body0"),
                         PlayerPrefs.GetFloat($"{slot}Body1"),
                         PlayerPrefs.GetFloat($"{slot}Body2") };
        float[] head = { PlayerPrefs.GetFloat($"{slot}Head0"),
                         PlayerPrefs.GetFloat($"{slot}Head1"),
                         PlayerPrefs.GetFloat($"{slot}Head2") };
        float[] leg = { PlayerPrefs.GetFloat($"{slot}Leg0"),
                        PlayerPrefs.GetFloat($"{slot}Leg1"),
                        PlayerPrefs.GetFloat($"{slot}Leg2") };
        float[] arm = { PlayerPrefs.GetFloat($"{slot}Arm0"),
                        PlayerPrefs.GetFloat($"{slot}Arm1"),
                        PlayerPrefs.GetFloat($"{slot}Arm2") };
        float[] tail = { PlayerPrefs.GetFloat($"{slot}Tail0"),
                         PlayerPrefs.GetFloat($"{slot}Tail1"),
                         PlayerPrefs.GetFloat($"{slot}Tail2") };
        float[] wing = { PlayerPrefs.GetFloat($"{slot}Wing0"),
                         PlayerPrefs.GetFloat($"{slot}Wing1"),
                         PlayerPrefs.GetFloat($"{slot}Wing2") };
        float[] horn = { PlayerPrefs.GetFloat($"{slot}Horn0"),
                         PlayerPrefs.GetFloat($"{slot}Horn1"),
                         PlayerPrefs.GetFloat($"{slot}Horn2") };
        float[] eye = { PlayerPrefs.GetFloat($"{slot}Eye0"),
                        PlayerPrefs.GetFloat($"{slot}Eye1"),
                        PlayerPrefs.GetFloat($"{slot}Eye2") };
        float[] mouth = { PlayerPrefs.GetFloat($"{slot}Mouth0"),
                          PlayerPrefs.GetFloat($"{slot}Mouth1"),
                          PlayerPrefs.GetFloat($"{slot}Mouth2") };

        _demonSlots[slot].CreateDemonFromKoefficients(body,
                                                      head,
                                                      leg,
                                                      arm,
                                                      tail,
                                                      wing,
                                                      horn,
                                                      eye,
                                                      mouth);
    }

    /// <summary>
    /// Hides every preview, fades in over 0.5 seconds and shows only the main panel. The desktop
    /// button appears only when the stored slot, default 0, holds a demon.
    /// </summary>
    private void Start()
    {
        // Demon slots:
        foreach (var slot in _demonSlots)
        {
            slot.gameObject.SetActive(false);
        }

        // Fade:
        StartCoroutine(FadeIn(0.5f));

        // Panels
        _mainPanel.SetActive(true);
        _demonCreatePanel.SetActive(false);
        _demonSelectPanel.SetActive(false);

        _pentagramParent.SetActive(false);

        // Select demon
        TargetSlot = PlayerPrefs.GetInt("Slot", 0);
        _desktopButton.SetActive(PlayerPrefs.GetFloat($"{TargetSlot}Body1", 0f) != 0f);
    }

    /// <summary>
    /// Re-runs the demon test for the current slot, so the desktop button appears once that slot's
    /// Body1 is stored as non-zero.
    /// </summary>
    public void DemonCreated()
    {
        _desktopButton.SetActive(PlayerPrefs.GetFloat($"{TargetSlot}Body1", 0f) != 0f);
    }

    /// <summary>
    /// Opens the create panel with the pentagram. If the current slot already holds a demon, it is
    /// rebuilt in DemonCreator from the stored keys.
    /// </summary>
    public void CreateDemonMenu()
    {
        // Buttons:
        _mainPanel.SetActive(false);
        _demonCreatePanel.SetActive(true);
        _pentagramParent.SetActive(true);

        // Show previous demon if it exist:
        if (PlayerPrefs.GetFloat($"{TargetSlot}Body1", 0f) != 0f)
        {
            float[] body = { PlayerPrefs.GetFloat($"{TargetSlot}Body0"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Body1"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Body2") };
            float[] head = { PlayerPrefs.GetFloat($"{TargetSlot}Head0"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Head1"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Head2") };
            float[] leg = { PlayerPrefs.GetFloat($"{TargetSlot}Leg0"),
                            PlayerPrefs.GetFloat($"{TargetSlot}Leg1"),
                            PlayerPrefs.GetFloat($"{TargetSlot}Leg2") };
            float[] arm = { PlayerPrefs.GetFloat($"{TargetSlot}Arm0"),
                            PlayerPrefs.GetFloat($"{TargetSlot}Arm1"),
                            PlayerPrefs.GetFloat($"{TargetSlot}Arm2") };
            float[] tail = { PlayerPrefs.GetFloat($"{TargetSlot}Tail0"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Tail1"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Tail2") };
            float[] wing = { PlayerPrefs.GetFloat($"{TargetSlot}Wing0"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Wing1"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Wing2") };
            float[] horn = { PlayerPrefs.GetFloat($"{TargetSlot}Horn0"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Horn1"),
                             PlayerPrefs.GetFloat($"{TargetSlot}Horn2") };
            float[] eye = { PlayerPrefs.GetFloat($"{TargetSlot}Eye0"),
                            PlayerPrefs.GetFloat($"{TargetSlot}Eye1"),
                            PlayerPrefs.GetFloat($"{TargetSlot}Eye2") };
            float[] mouth = { PlayerPrefs.GetFloat($"{TargetSlot}Mouth0"),
                              PlayerPrefs.GetFloat($"{TargetSlot}Mouth1"),
                              PlayerPrefs.GetFloat($"{TargetSlot}Mouth2") };
        
            DemonCreator.Instance.CreateDemonFromKoefficients(body,
                                                              head,
                                                              leg,
                                                              arm,
                                                              tail,
                                                              wing,
                                                              horn,
                                                              eye,
                                                              mouth,
                                                              true);
        }
    }

    /// <summary>
    /// Shows and rebuilds only the slots that hold a demon; empty ones stay hidden, as Start and
    /// Back left them.
    /// </summary>
    public void SelectDemonMenu()
    {
        _mainPanel.SetActive(false);
        _demonSelectPanel.SetActive(true);

        for (int i = 0; i < _demonSlots.Length; i++) 
        {
            if (PlayerPrefs.GetFloat($"{i}Body1", 0f) != 0f)
            {
                _demonSlots[i].gameObject.SetActive(true);
                CreateDemonSlot(i);
            }
        }
    }

    /// <summary>
    /// Returns to the main panel and hides the create panel, select panel, pentagram and every
    /// preview.
    /// </summary>
    public void Back()
    {
        _mainPanel.SetActive(true);
        _demonCreatePanel.SetActive(false);
        _demonSelectPanel.SetActive(false);

        _pentagramParent.SetActive(false);

        foreach (var slot in _demonSlots)
        {
            slot.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switching to the desktop is done by assigning the scene name "GameOverlay" to
    /// SceneController's ActiveScene.
    /// </summary>
    public void Desktop()
    {
        Singleton<SceneController>.Instance.ActiveScene = "GameOverlay";
    }

    /// <summary>
    /// Rebuilds that slot's preview, makes it the current slot and saves the choice under "Slot",
    /// which DesktopController reads in Start. The desktop button then follows whether the new slot
    /// holds a demon.
    /// </summary>
    public void SelectSlot(int slot)
    {
        CreateDemonSlot(slot);

        TargetSlot = slot;
        PlayerPrefs.SetInt("Slot", slot);
        _desktopButton.SetActive(PlayerPrefs.GetFloat($"{TargetSlot}Body1", 0f) != 0f);
    }
}
