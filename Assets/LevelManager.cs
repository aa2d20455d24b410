/*
 * Drives the level-select menu: buttons at or beyond the stored LevelUnlocked count are disabled.
 * Choosing a level hides the menu and loads its scene asynchronously, with a progress bar
 * mirroring the load.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {

    public List<Button> LevelButtons;

    GameObject MainMenu;
    Slider ProgressBar;

    AsyncOperation LoadOperation;

    void Start()
    {
        int level_unlocked = PlayerPrefs.GetInt("LevelUnlocked", 1);

        // With the default of 1, only the first button stays enabled.
        for (int i = level_unlocked; i < LevelButtons.Count; i++)
        {
            LevelButtons[i].interactable = false;
        }

        LoadOperation = null;

        MainMenu = GameObject.Find("MainMenu");
        ProgressBar = GameObject.Find("ProgressBar").GetComponent<Slider>();
        ProgressBar.gameObject.SetActive(false);
    }

    public void LoadLevel(int level)
    {
        MainMenu.SetActive(false);
        ProgressBar.gameObject.SetActive(true);

        LoadOperation = SceneManager.LoadSceneAsync(level);
    }

    void Update()
    {
        if (LoadOperation != null)
        {
            ProgressBar.value = LoadOperation.progress;
        }
    }
}
