/*
 * Resizes the screen and main window to the last entry of Screen.resolutions and recalculates the
 * Colliders mapping. Each Space key-down then spawns a sphere at the cursor's mapped world
 * position, keeping it in a list.
 */
using System.Collections.Generic;
using UnityEngine;
using Desktopia;

public class SphereSpawner : MonoBehaviour
{
    [SerializeField] private GameObject sphere;
    private List<GameObject> spheres;

    void Start()
    {
        Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, true);
        Windows.Main.SetSize(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height);
        // Called after both resizes, so the screen-to-world mapping is computed for the new size.
        Colliders.RecalculateScreenToWorld();

        spheres = new List<GameObject>();
        Inputs.AddOnKeyDown(KeyCode.Space, Spawn);
    }

    private void Spawn()
    {
        spheres.Add(Instantiate(sphere, Colliders.ScreenToWorldPosition(Desktopia.Cursor.Position), Quaternion.identity));
    }
}
