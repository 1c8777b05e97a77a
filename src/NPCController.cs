/*
 * Moves an NPC in a random direction that changes every dirChange seconds, plus a push away from
 * the player scaled by suspicion, and turns it toward its heading. On touching a "sick" trigger it
 * becomes infected, swaps to the matching sick sprite and plays a random reaction sound. The level
 * counts the infected flag, and the player raises suspicion from outside and then calls changeDir.
 */
using UnityEngine;

public class NPCController : MonoBehaviour
{
	public GameObject suspiciousSprite;
	public GameObject alarmSprite;
	public Sprite[] healthySprites;
	public Sprite[] sickSprites;
	private Vector3 dir;
	public float speed;
	public float dirChange;
	public float suspicion;
	public Material sickMaterial;
	private GameObject player;
	private Vector3 suspiciousForce;
	private int spriteNum;
	public bool infected;
	private GameObject[] reactions;


    // Start is called before the first frame update
    void Start()
    {
    	// Integer Random.Range excludes the upper bound and starts at 1, so index 0 is never
    	// picked; the same index selects the sick sprite, so sickSprites needs at least as many
    	// entries.
    	spriteNum = Random.Range(1, healthySprites.Length);
		GetComponent<SpriteRenderer>().sprite = healthySprites[spriteNum];
		reactions = GameObject.FindGameObjectsWithTag("reaction");
		InvokeRepeating("changeDir", 0f, dirChange);
		player = GameObject.FindWithTag("Player");
		transform.position = new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0);
		infected = false;
    }

    public void changeDir(){
    	Vector3 diff = (transform.position - player.transform.position).normalized;
    	float dist = Vector3.Distance(transform.position, player.transform.position);
    	dir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
    	suspiciousForce = diff * suspicion/40 / dist;
    }

    void FixedUpdate()
    {
		transform.Translate(dir * speed * Time.deltaTime + suspiciousForce, Space.World);
		Vector3 heading = (dir * speed * Time.deltaTime + suspiciousForce).normalized;
		Vector3 res = transform.rotation * Vector3.up;
		Vector3 axis = Vector3.Cross(res, heading);
		transform.Rotate(axis);
    }

	private void OnTriggerEnter(Collider col)
	{
	    if(col.gameObject.tag == "sick"){
	        if(col.gameObject.GetComponent<SneezeController>() != null){
	        	Destroy(col.gameObject);
	        }
	   	    reactions[Random.Range(0, reactions.Length)].GetComponent<AudioSource>().Play();
			infected = true;
        	GetComponent<SpriteRenderer>().sprite = sickSprites[spriteNum];
	    }
	}


}
