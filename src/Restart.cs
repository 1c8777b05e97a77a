/*
 * Reloads the active scene by name, restarting the current level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Restart : MonoBehaviour
{
    public void RestartGame(){
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

}
