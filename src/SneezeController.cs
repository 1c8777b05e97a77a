using UnityEngine;

public class SneezeController : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		// Launched along its facing and removed after 2 s, unless an NPC destroys it first.
		GetComponent<Rigidbody>().AddForce(gameObject.transform.up * 500);
		Destroy(gameObject, 2);
	}
}
