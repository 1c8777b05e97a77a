/*
 * Drives the player: vertical input pushes it along its own up axis, horizontal input rotates it,
 * and j, k and l start cough, vomit and sneeze coroutines. Each plays a sound, raises NPC
 * suspicion and sets a cooldown flag. Suspicion rises with closeness, so acting near NPCs makes
 * them flee harder and show warning sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
	public GameObject gameController;
	public GameObject cough;
	public GameObject vomit;
	public GameObject sneeze;

	//controller stuff
	public int coughSuspicion;
	public int coughCooldown;
	public int coughDuration;

	
	public int sneezeSuspicion;
	public int sneezeCooldown;
	public int vomitSuspicion;
	public int vomitCooldown;
	
	//player stuff
	public float speed;
	public float rotateSpeed;
	public float distanceDegrade;
	private bool coughOnCooldown = false;
	private bool vomitOnCooldown = false;
	private bool sneezeOnCooldown = false;
	private GameObject[] coughSounds;
	private GameObject[] sneezeSounds;
	private GameObject vomitSound;




	// Start is called before the first frame update
	void Start()
	{
		cough.SetActive(false);
		coughSounds = GameObject.FindGameObjectsWithTag("cough");
		sneezeSounds = GameObject.FindGameObjectsWithTag("sneeze");
		vomitSound = GameObject.FindGameObjectWithTag("vomit");
	}

	void FixedUpdate()
	{
		float horizontal = Input.GetAxis("Horizontal");
	    float vertical = Input.GetAxis("Vertical");
		// Only vertical input moves the body, as a force relative to its rotation; input of 0.5 or
		// less zeros the velocity so the player stops rather than drifting.
		Vector3 movement = new Vector3(0.0f, vertical, 0.0f);
		if(movement.magnitude > 0.5){
			GetComponent<Rigidbody>().AddRelativeForce(movement * speed);
		} else{
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		transform.Rotate(new Vector3(0, 0, -horizontal) * rotateSpeed);

		// Actions
		if(Input.GetKey("j") && !coughOnCooldown){
			StartCoroutine(activateCough());
		}

		if(Input.GetKey("k") && !vomitOnCooldown){
			StartCoroutine(activateVomit());
		}				

		if(Input.GetKey("l") && !sneezeOnCooldown){
			StartCoroutine(activateSneeze());
		}
	}



	//Vomit




	IEnumerator activateVomit(){
		vomitSound.GetComponent<AudioSource>().Play();
		updateSuspicion(vomitSuspicion);
		vomitOnCooldown = true;
		// Vomit spawns one unit ahead along the player's up and 2 units further along z.
		Vector3 vomitLocation = transform.position + new Vector3(0,0,2) + transform.up;
		Instantiate(vomit, vomitLocation, Quaternion.identity);
		yield return new WaitForSeconds(vomitCooldown);
		vomitOnCooldown = false;
	}




	// Cough




	IEnumerator activateCough(){
        coughSounds[Random.Range(0, coughSounds.Length)].GetComponent<AudioSource>().Play();
		updateSuspicion(coughSuspicion);
		coughOnCooldown = true;
		cough.SetActive(true);
		yield return new WaitForSeconds(coughDuration);
		cough.SetActive(false);
		// The wait after the cough closes is coughCooldown minus coughDuration, so the cooldown
		// counts from the start of the cough.
		yield return new WaitForSeconds(coughCooldown-coughDuration);
		coughOnCooldown = false;
	}





	// Sneeze



	
	IEnumerator activateSneeze(){
		sneezeSounds[Random.Range(0, sneezeSounds.Length)].GetComponent<AudioSource>().Play();
		updateSuspicion(sneezeSuspicion);
		sneezeOnCooldown = true;
		// Sneeze spawns one unit ahead with the player's rotation, which SneezeController uses to
		// launch it along that up direction.
		Vector3 sneezeLocation = transform.position + transform.TransformVector(Vector3.up);
		Instantiate(sneeze, sneezeLocation, transform.rotation);
		yield return new WaitForSeconds(sneezeCooldown);
		sneezeOnCooldown = false;
	}




	private void updateSuspicion(int suspicionIncrease){
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("npc");
		foreach(GameObject npc in npcs){
        	NPCController npccontrol = npc.GetComponent<NPCController>();
			float dist = Vector2.Distance(npc.transform.position, transform.position);
			// The increase falls off with distance as suspicionIncrease / dist^distanceDegrade; 8
			// at distance 2 with distanceDegrade 1 adds 4.
			npccontrol.suspicion += suspicionIncrease / Mathf.Pow(dist, distanceDegrade);
			if(npccontrol.suspicion > 20){
				npccontrol.suspicion = 20;
			}
			
			// Exactly 20, the cap, shows the alarm, above 10 shows suspicion, otherwise both icons
			// are hidden.
			if(npccontrol.suspicion == 20){
				npccontrol.alarmSprite.SetActive(true);
				npccontrol.suspiciousSprite.SetActive(false);
			} else if(npccontrol.suspicion > 10){
				npccontrol.alarmSprite.SetActive(false);
				npccontrol.suspiciousSprite.SetActive(true);
			} else {
				npccontrol.alarmSprite.SetActive(false);
				npccontrol.suspiciousSprite.SetActive(false);
			}
			// changeDir recomputes the flee push from the new suspicion at once instead of at the
			// NPC's next timed change.
			npccontrol.changeDir();
		}
	}

	private void OnCollisionEnter(Collision col)
	{
		GameController infectedScript = gameController.GetComponent<GameController>();
		switch(col.gameObject.tag)
		{
			case "wall":
				break;
			default:
				break;
		}
	}

	private void OnCollisionStay(Collision col)
	{
	    OnCollisionEnter(col);
	}
}
