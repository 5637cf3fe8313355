/*
 * Slingshot-style launcher. While the left button is held, a line runs from the object to the
 * mouse point at the object's depth. On release, the rigidbody is pushed along the vector from
 * that point back to the object, times 100.
 */
using UnityEngine;

public class test : MonoBehaviour {
	public Rigidbody rb;
	private Vector3 directionVector;

	LineRenderer lineRenderer = new LineRenderer();
	void Start() {
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
		lineRenderer.SetColors(Color.yellow, Color.red);
		lineRenderer.SetWidth(0.2f, 0.2f);
		lineRenderer.SetVertexCount(2);
		rb = gameObject.GetComponent<Rigidbody>();
	}

	void Update() {
		Vector3 pos = this.gameObject.transform.position;
		lineRenderer = GetComponent<LineRenderer>();
		Vector3 curPos = GetMouseAtObjectDepth();
		curPos.z = transform.position.z;
		// Pointing from the mouse toward the object makes the pull work like a slingshot. Dragging
		// 3 units left of the object gives a force of 300 to the right.
		directionVector = pos - curPos;
		// The release frame applies the force once, while the line is only redrawn in frames where
		// the button is held.
		if (Input.GetMouseButtonUp(0)) {
			rb.AddForce(directionVector * 100);
		}
		if (Input.GetMouseButton(0)) {
			lineRenderer.SetPosition(0, pos);
            lineRenderer.SetPosition(1, curPos);
		}

	}

	/* This function translate the mouse position into world space at a specific depth */
	private Vector3 GetMouseAtObjectDepth() {
		Vector3 objectPositionRelativeToCamera = transform.position - Camera.main.transform.position;
		float d = Vector3.Dot(objectPositionRelativeToCamera, Camera.main.transform.forward);
		return GetMouseAtSpecificDepth(d);
	}
	/// <summary>
	/// The depth becomes the screen point's z, so the world point lies at the object's distance
	/// along the camera's view.
	/// </summary>
	private Vector3 GetMouseAtSpecificDepth(float depth) {
		Vector3 mousePos2d = Input.mousePosition;
		mousePos2d.z = depth;
		Vector3 startPoint = Camera.main.ScreenToWorldPoint(mousePos2d);
		return new Vector3(startPoint.x, startPoint.y, startPoint.z);
	}
}
