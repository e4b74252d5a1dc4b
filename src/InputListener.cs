/*
 * Adds one to a counter on every frame in which Space is reported held, shows the count every
 * frame, and quits on an Escape key-down callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Desktopia;

public class InputListener : MonoBehaviour
{
    [SerializeField] private Text display;

    private int count;

    void Start()
    {
        Inputs.AddOnKeyDown(KeyCode.Escape, Quit);
    }

    void Update()
    {
        if (Inputs.GetKey(KeyCode.Space))
            count++;

        display.text = count.ToString();
    }

    private void Quit()
    {
        Application.Quit();
    }
}
