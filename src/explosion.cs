/*
 * Behaviour component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class explosion : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
