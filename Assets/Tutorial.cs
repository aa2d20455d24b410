/*
 * Shows the player's hints, each one once at most, and keeps whether the game has started: the
 * wave clock runs only once the player has a defence.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hints are scene objects switched with SetActive; Shown remembers each one that was ever switched
/// on through Show.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public GameObject BuildTutorial;
    public GameObject MenuTutorial;
    public GameObject WaveTutorial;
    public GameObject ShootTutorial;
    public GameObject CameraTutorial;
    public List<GameObject> Buttons;

    private bool StartedGame;
    private List<GameObject> Shown = new List<GameObject>();

    void Start()
    {
        // Every hint starts hidden, BuildTutorial too, so the Show call below is what turns it on
        // and records it.
        MenuTutorial.SetActive(false);
        WaveTutorial.SetActive(false);
        ShootTutorial.SetActive(false);
        CameraTutorial.SetActive(false);
        BuildTutorial.SetActive(false);
        Show(BuildTutorial);
    }

    void Show(GameObject hint)
    {
        // A hint shown once never comes back, even after being hidden: ShowWaveTutorial after
        // HideWaveTutorial leaves it off.
        if (!Shown.Contains(hint))
        {
            Shown.Add(hint);
            hint.SetActive(true);
        }
    }

    public void HaveBuilding()
    {
        // Hidden directly rather than through Show, so the build hint stays recorded in Shown.
        BuildTutorial.SetActive(false);
        Show(MenuTutorial);
    }

    public void HideMenuTutorial()
    {
        MenuTutorial.SetActive(false);
    }

    public void ShowWaveTutorial()
    {
        Show(WaveTutorial);
    }

    public void HideWaveTutorial()
    {
        WaveTutorial.SetActive(false);
    }

    public void ShowShootTutorial()
    {
        Show(ShootTutorial);
    }

    public void FireAtCamera()
    {
        Show(CameraTutorial);
    }

    public void SetHaveDefense()
    {
        // Nothing here sets it back to false.
        StartedGame = true;
    }

    public bool GetStartedGame()
    {
        return StartedGame;
    }

    public void SetButtonsActive(bool active)
    {
        // Every object in Buttons is switched together.
        foreach (GameObject button in Buttons)
        {
            button.SetActive(active);
        }
    }
}
