/*
 * Runs one level: spawns numNPCs copies of npc, lowers time by 0.5 every half second, and each
 * frame either loses when time reaches zero or refreshes the life bar and infection counts. It
 * wins once the number of "npc" objects reporting infected reaches goalNum. Either outcome fills
 * in the end menu, stops this script and the player's controller, and shows the menu, whose
 * restart reloads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
	public int numNPCs;
	public GameObject npc;
	private float startTime;
	public float time;
	public Image LifeBar;
	public Text LifeStatus;
	public int goalNum;
	public Text remain;
	public Text goal;
	public Text infected;

	public GameObject endMenu;
	public Text resultTitle;
	public Text resultText;


    // Start is called before the first frame update
    void Start()
    {
		// startTime keeps the initial time so the life bar can be drawn as a fraction of it.
		startTime = time;
        for(int i = 0; i < numNPCs; i++){
			Instantiate(npc);
		}
		goal.text = "Goal: " + goalNum;
		InvokeRepeating("lowerTime", 0.5f, 0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        if(time <= 0){
        	lose();
        } else {
			// Bar height is time/startTime*120, so with 30 of 60 seconds left it is 60.
			LifeBar.rectTransform.sizeDelta = new Vector2(LifeBar.rectTransform.sizeDelta.x, time/startTime*120);
        	LifeStatus.text = "Death in " + time + "s";
			updateStatus();
		}

    }

    private void updateStatus(){
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("npc");
		int numInfected = 0;
		int remains;

		foreach(GameObject entity in npcs){
        	NPCController npccontrol = entity.GetComponent<NPCController>();
			if(npccontrol.infected){
				numInfected++;
			}
		}
		remains = goalNum - numInfected;
		// The goal is met when infected NPCs reach goalNum; with goalNum 5 and 6 infected, remains
		// is -1 and the level is won.
		if(remains <= 0){
			remain.text = "None remain";
        	win();
		} else {
			remain.text = "Remain until goal: " + remains;
		}
		infected.text = "Infected: " + numInfected;
	}

    private void lowerTime(){
    	time -= 0.5f;
    }
    private void lose(){
    	resultTitle.text = "You Lost!";
    	resultText.text = "Look, you died, but you weren't even good at it. So many people survived. Do you even know what the point of this game is?";
    	endGame();
    }
    private void win(){
		resultTitle.text = "You Won!";
    	resultText.text = "Man, you are really good at this. Your disease spreading skills are second to none.";
		// Music may be inactive after the speed-up, so it is found as a child of Audio.
		MusicControler control = GameObject.Find("Audio").transform.Find("Music").GetComponent<MusicControler>();
		control.win();
    	endGame();
    }
    private void endGame(){
    	// Disabling this script stops Update, so lose or win is not called again on later frames.
    	enabled = false;
    	GameObject player = GameObject.FindWithTag("Player");
    	PlayerController controller = player.GetComponent<PlayerController>();
    	controller.enabled = false;
    	endMenu.gameObject.SetActive(true);
    }
    public void restartLevel(){
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

}
