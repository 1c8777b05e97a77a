/*
 * Places the camera 20 units behind the player, then in LateUpdate moves it only as far as needed
 * to keep the player inside a ±xRange by ±yRange box.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public GameObject player;
	public float xRange;
	public float yRange;

	private void Start(){
		transform.position = player.transform.position + new Vector3(0, 0, -20);
	}

	private void LateUpdate()
	{
		float deltaX = transform.position.x - player.transform.position.x;
		float deltaY = transform.position.y - player.transform.position.y;

		float changeX = 0;
		float changeY = 0;
		if(deltaX > xRange){
			// With xRange 3 and the camera 5 right of the player, changeX is 2 and the camera
			// shifts 2 left.
			changeX = deltaX - xRange;
		} else if(deltaX < -xRange){
			changeX = deltaX + xRange;
		}
		if(deltaY > yRange){
			changeY = deltaY - yRange;
		} else if(deltaY < -yRange){
			changeY = deltaY + yRange;
		}

		transform.position = transform.position + new Vector3(-changeX, -changeY, 0);
	}
}
