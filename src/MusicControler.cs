/*
 * Every 2.4 seconds raises the volume of the next object tagged "music" to 0.5, for indexes 1 to
 * 9. After 38.4 seconds it swaps the "Music" object for speed unless win ran first; win hides both
 * and plays the "Victory" track.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicControler : MonoBehaviour
{
	private GameObject[] music;
	public GameObject speed;
	private int index;
	private bool hasWon;
    // Start is called before the first frame update
    void Start()
    {
		hasWon = false;
		index = 1;
		music = GameObject.FindGameObjectsWithTag("music");
		InvokeRepeating("playMusic", 0f, 2.4f);
		Invoke("speedUp", 38.4f);
    }

    private void playMusic(){
		// At index 8 the object at index 4 is muted before index 8 is raised.
		if(index == 8){
			music[4].GetComponent<AudioSource>().volume = 0;
		}
		music[index].GetComponent<AudioSource>().volume = 0.5f;
        index++;
        if(index > 9){
        	CancelInvoke("playMusic");
        }
    }
    private void speedUp(){
    	if(!hasWon){
			GameObject GMUSIC = GameObject.Find("Music");
			GMUSIC.SetActive(false);
			speed.SetActive(true);
    	}
    }
	public void win(){
		hasWon = true;
		gameObject.SetActive(false);
		speed.SetActive(false);
		GameObject victory = GameObject.FindGameObjectWithTag("Victory");
        AudioSource song = victory.GetComponent<AudioSource>();
        song.Play();
	}
}
