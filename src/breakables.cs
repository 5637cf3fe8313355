/*
 * Removes its object half a second after it touches a floor-tagged collider.
 */
using UnityEngine;

public class breakables : MonoBehaviour {
	public Vector3 lastRotationVector;

	void Start() {

	}

	void Update() {

	}

	void OnCollisionEnter(Collision collider) {
		if(collider.gameObject.tag.ToLower() == "floor") {
			if(this.gameObject != null) {
				Destroy(this.gameObject, 0.5f);
			}
		}
	}
}
