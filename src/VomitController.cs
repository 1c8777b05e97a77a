using UnityEngine;

public class VomitController : MonoBehaviour
{
	
	public int vomitDuration;


    // Start is called before the first frame update
    void Start()
    {
		// The puddle removes itself after vomitDuration seconds; 0 removes it at once.
		Destroy(gameObject, vomitDuration);
    }
}
