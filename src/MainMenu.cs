/*
 * Button handlers that load the "Game" or "Main Menu" scene, quit the application, or play this
 * object's AudioSource.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public void PlayGame()
    {
        SceneManager.LoadScene("Game");
    }

    public void Menu()
    {
        SceneManager.LoadScene("Main Menu");
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void PlaySound()
    {
        GetComponent<AudioSource>().Play();
    }
}
