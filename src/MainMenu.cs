/*
 * Starts the game at difficulty 1 or 2 through a transition to StartingArea, and offers the hard
 * option only once the cleared preference is above zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GameObject HardButton;

    void Start()
    {
        // GetInt returns 0 for a key that was never saved, so the hard button stays hidden on a
        // first run.
        HardButton.SetActive(PlayerPrefs.GetInt("cleared") > 0);
    }

    public void StartGame()
    {
        Difficulty.Value = 1;
        SceneTransitionManager.Instance.StartTransition("StartingArea", "1");
    }

    public void HardMode()
    {
        Difficulty.Value = 2;
        SceneTransitionManager.Instance.StartTransition("StartingArea", "1");
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Options()
    {

    }
}
