/*
 * Moves this object along world x at speed units per second.
 */
using UnityEngine;

public class ChaseCamera : MonoBehaviour {
	public float speed = 20f;
	void Update() {
		transform.position = new Vector3 (transform.position.x + speed * Time.smoothDeltaTime, transform.position.y, transform.position.z);
	}
}
