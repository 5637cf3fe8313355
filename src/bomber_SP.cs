/*
 * Drives one mouse-aimed projectile in a two-sided, turn-based game. During a side's turn, holding
 * the left button aims from the ball toward the cursor: it draws a line, moves the "cursor" object
 * and sets the power slider. When the level manager's fireBall flag is set, OnFire launches the
 * ball toward the stored target, switches the turn and notifies CheckCollisionSP. Fire applies a
 * clamped force, may spawn extra projectiles through skills, and sometimes asks for a lucky coin.
 * Collisions then explode, score or destroy through shared LevelManagerSP state such as turn,
 * offset and the skill counters.
 */
using UnityEngine;
using UnityEngine.UI;

public class bomber_SP : MonoBehaviour {
	private LevelManagerSP levelManager;
	private GameObject ball;

	public float thrust;
	public Rigidbody rb;
	public bool ballKickedOff;

	public bool showGUI;

	/// <summary>
	/// These values are cast to int for Input.GetMouseButton, so they must match Unity's button
	/// indices.
	/// </summary>
	public MouseUtils.Button rightClick = MouseUtils.Button.Right;
	public MouseUtils.Button middleClick = MouseUtils.Button.Middle;
	public MouseUtils.Button respondToMouseClick = MouseUtils.Button.Left;
	public Vector3 resetPosition = new Vector3(-5f, 1f, -4f);

	/// <summary>
	/// Set while aiming and read later by Fire and OnDrawGizmos, so the last valid aim survives
	/// until the ball is fired.
	/// </summary>
	public Vector3 targetPosition = new Vector3(0, 0, 0);

	public float a = 0;

	public Camera playerCam;
	private LineRenderer lineRenderer;

	public Color c1 = Color.yellow;
	public Color c2 = Color.red;
	/// <summary>
	/// RenderLine writes indices 0 and 1, so this must stay at least 2.
	/// </summary>
	public int lengthOfLineRenderer = 2;

	public Slider powerLevel;

	public GameObject btnFire;
	public AudioSource flight;

	public Vector3 cursorPosition;

	void Start() {
		levelManager = FindObjectOfType<LevelManagerSP>();
		btnFire = GameObject.Find("btnFire");
		rb = GetComponent<Rigidbody>();
		ball = gameObject;
		playerCam = Camera.main;
		// The line renderer is added at runtime, so the prefab needs none of its own; RenderLine
		// depends on this having run.
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
		lineRenderer.SetColors(c1, c2);
		lineRenderer.SetWidth(0.2f, 0.2f);
		lineRenderer.SetVertexCount(lengthOfLineRenderer);
		// Read once at start; later aiming moves the cursor object but does not update this copy.
		cursorPosition = GameObject.Find("cursor").transform.position;
	}

	void FixedUpdate() {
		powerLevel = GameObject.Find("powerLevel").GetComponent<Slider>();


		if(levelManager.isGameOver) {
			return; //DISABLES FURTHER INPUT AFTER GAME IS OVER
		}

		if(levelManager.hasGameStarted()) {
			// A middle click clears ballKickedOff, which lets a ball that has already been fired
			// be aimed again.
			if(Input.GetMouseButton((int)middleClick)) {
				ballKickedOff = false;
				showGUI = false;
			}

			if(ballKickedOff) {
			} else {
				if(Input.GetMouseButton((int)respondToMouseClick)) {
					levelManager.fireBall = false;
					Vector3 point = GetMouseAtObjectDepth();
					point.z = transform.position.z;
					// Aim points more than offset below the ball are ignored. This return also
					// skips the OnFire call at the end of this frame.
					if(point.y + levelManager.offset < transform.position.y) {
						return;
					}
					if(levelManager.turn == 0) {   //Player 1's turn
						if(this.tag == "playerBall" || this.tag == "playerFiredBall") {  //If I'm clicking the playerBall / playerFiredBall
							Vector3 temp = GetMouseAtObjectDepth();
							temp.z = transform.position.z;
							// Aims more than 40 units away are rejected. Within range, the slider
							// gets distance / 20, so a target 10 units away gives 0.5.
							if((transform.position - temp).magnitude < 40) {
								targetPosition = temp;
								targetPosition.y = temp.y + levelManager.offset;
								RenderLine(transform.position, targetPosition);
								GameObject.Find("cursor").transform.position = targetPosition;
								powerLevel.value = (Vector3.Distance(transform.position, targetPosition)) / 20f;
							}
						}
					} else if(levelManager.turn == 1) {
						if(this.tag == "enemyBall" || this.tag == "enemyFiredBall") {
							Vector3 temp2 = GetMouseAtObjectDepth();
							// Unlike the turn 0 branch, this one stores the target before the
							// range check. A far aim still changes targetPosition while the line,
							// cursor and slider stay put. The check also uses temp2 with z from
							// the depth projection.
							targetPosition = temp2;
							targetPosition.y = temp2.y + levelManager.offset;
							targetPosition.z = transform.position.z;
							if((transform.position - temp2).magnitude < 40) {
								RenderLine(transform.position, targetPosition);
								GameObject.Find("cursor").transform.position = targetPosition;
								powerLevel.value = (Vector3.Distance(transform.position, targetPosition)) / 20f;
							}
						}
					}
				}
			}
			OnFire();
		}
	}

	public void OnFire() {
		// fireBall is set outside this class. Only a ball whose tag matches the current turn
		// reacts, and clearing the flag first keeps the shot to one per request.
		if(levelManager.fireBall) {
			if(levelManager.turn == 0) { //Player 1
				if(this.tag == "playerBall" || this.tag == "playerFiredBall") {
					levelManager.fireBall = false;
					flight.Play();
					// SwitchTurn runs before Fire, so Fire's turn checks see the value after the
					// switch.
					levelManager.SwitchTurn();
					Fire(targetPosition);
					// Giving both ends the same point collapses the aim line so it no longer
					// shows.
					RenderLine(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
					GameObject.FindGameObjectWithTag("GameController").GetComponent<CheckCollisionSP>().whoseTurn();
				}
			} else if(levelManager.turn == 1) {
				if(this.tag == "enemyBall" || this.tag == "enemyFiredBall") {
					levelManager.fireBall = false;
					flight.Play();
					levelManager.SwitchTurn();
					Fire(targetPosition);
					RenderLine(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
					GameObject.FindGameObjectWithTag("GameController").GetComponent<CheckCollisionSP>().whoseTurn();
				}
			}
		}
	}
	public void RenderLine(Vector3 start, Vector3 end) {
		lineRenderer.SetPosition(0, start);
		lineRenderer.SetPosition(1, end);
	}
	//method for firing the ball - storing the regular force and the targetted force, depending upon which player's fired ball it is
	public void Fire(Vector3 target) {
		showGUI = false;
		target.z = transform.position.z;
		// Only the direction of target minus position is kept. Its length is clamped to 5–16, so a
		// 3-unit drag uses 5 and a 20-unit drag uses 16. With thrust 50, that 20-unit drag gives a
		// force of 800.
		var force = target - transform.position;
		var clampedForce = Mathf.Clamp(force.magnitude, 5.0f, 16.0f);
		force.Normalize();

		if(rb == null) {
			Destroy(this.gameObject);
		} else {
			rb.AddForce(force * clampedForce * thrust);

			if(levelManager.turn == 1 && levelManager.playerSkillAvailable > 0) {    //Player 1 is firing and has a skill now.
				skills(levelManager.playerSkillAvailable, force * clampedForce * thrust);
				levelManager.playerSkillAvailable = 0;
			} else if(levelManager.turn == 0 && levelManager.enemySkillAvailable > 0) {
				skills(levelManager.enemySkillAvailable, force * clampedForce * thrust);
				levelManager.enemySkillAvailable = 0;
			}
		}
		ballKickedOff = true;
		// The int overload of Random.Range excludes its maximum, so this yields 1 to 4 and a coin
		// has a one-in-four chance.
		int luckyChance = Random.Range(1, 5);
		if(luckyChance == 3) {
			levelManager.CreateLuckyCoin();
		}
	}

	/**
     * 1 is A, 2 is B, 3 is C.
     * A spawns a new one nearby.
     * B spawns 2 new ones nearby.
     * C spawns 3 new ones nearby.
     */
	private void skills(int type, Vector3 force) {
		// Each extra ball is a bomberSP prefab placed 1, 2 and then 3 units further along x, with
		// force scaled by 0.9, 1.1 and 1.2. Any other type spawns nothing but still clears
		// skillButtonPressed.
		if(type == 1) {   //this is skill 1 (Type A)
			Vector3 temp = this.transform.position;
			temp.x = temp.x + 1;
			GameObject ball1 = Instantiate(Resources.Load("bomberSP", typeof(GameObject)), temp, Quaternion.identity) as GameObject;
			ball1.GetComponent<Rigidbody>().AddForce(force * 0.9f);

		} else if(type == 2) { //this is skill 2 (Type B)
			Vector3 temp = this.transform.position;
			temp.x = temp.x + 1;
			GameObject ball1 = Instantiate(Resources.Load("bomberSP", typeof(GameObject)), temp, Quaternion.identity) as GameObject;
			ball1.GetComponent<Rigidbody>().AddForce(force * 0.9f);

			temp.x = temp.x + 1;

			GameObject ball2 = Instantiate(Resources.Load("bomberSP", typeof(GameObject)), temp, Quaternion.identity) as GameObject;
			ball2.GetComponent<Rigidbody>().AddForce(force * 1.1f);
		} else if(type == 3) { //skill 3
			Vector3 temp = this.transform.position;
			temp.x = temp.x + 1;

			GameObject ball1 = Instantiate(Resources.Load("bomberSP", typeof(GameObject)), temp, Quaternion.identity) as GameObject;
			ball1.GetComponent<Rigidbody>().AddForce(force * 0.9f);

			temp.x = temp.x + 1;

			GameObject ball2 = Instantiate(Resources.Load("bomberSP", typeof(GameObject)), temp, Quaternion.identity) as GameObject;
			ball2.GetComponent<Rigidbody>().AddForce(force * 1.1f);

			temp.x = temp.x + 1;

			GameObject ball3 = Instantiate(Resources.Load("bomberSP", typeof(GameObject)), temp, Quaternion.identity) as GameObject;
			ball3.GetComponent<Rigidbody>().AddForce(force * 1.2f);
		}
		levelManager.skillButtonPressed = false;
	}

	//This method is used during firing
	private Vector3 GetMouseAtObjectDepth() {
		// Projecting the camera-to-ball vector onto the camera's forward axis gives the ball's
		// depth along the view. For a camera at z = -10 looking along +z and a ball at z = 0, d is
		// 10.
		Vector3 objectPositionRelativeToCamera = transform.position - Camera.main.transform.position;
		float d = Vector3.Dot(objectPositionRelativeToCamera, Camera.main.transform.forward);
		return GetMouseAtSpecificDepth(d);
	}
	//Used to find mouse location/depth 
	private Vector3 GetMouseAtSpecificDepth(float depth) {
		Vector3 mousePos2d = Input.mousePosition;
		// ScreenToWorldPoint uses z as the distance from the camera, so the result lies on the
		// plane through the ball facing the view.
		mousePos2d.z = depth;
		Vector3 startPoint = Camera.main.ScreenToWorldPoint(mousePos2d);
		return new Vector3(startPoint.x, startPoint.y, startPoint.z);
	}

	void OnDrawGizmos() {
		// Shows the aim line in the editor's scene view only, and only while showGUI is true.
		if(showGUI) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(targetPosition, transform.position);
			Gizmos.color = Color.white;
		}
	}
	void OnTriggerEnter(Collider collider) {
		// Tags are lowercased before comparing, so a tag differing only in case still counts as a
		// skill pickup.
		if(collider.tag.ToLower() == "skills") {
			Instantiate(Resources.Load("EffectDead", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
			levelManager.SkillCollected();
			levelManager.PlaySound(3);
			Destroy(collider.gameObject);
		}
	}

	void OnCollisionEnter(Collision collider) {
		if(collider.gameObject.tag.ToLower() == "floor" || collider.gameObject.tag.ToLower() == "gamecontroller") {
			// Rigidbodies with colliders within 5 units get an explosion push of 20 that falls off
			// over a radius of 10.
			Collider[] colliders = Physics.OverlapSphere(transform.position, 5);
			foreach(Collider nearbyCollider in colliders) {
				Rigidbody nearbyRigidbody = nearbyCollider.GetComponent<Rigidbody>();
				if(nearbyRigidbody != null) {
					nearbyRigidbody.AddExplosionForce(20f, transform.position, 10f);
				}
			}
			if(gameObject.tag.ToLower() == "firedball" || gameObject.tag.ToLower() == "enemyball" || gameObject.tag.ToLower() == "playerball" || gameObject.tag.ToLower() == "ball" || gameObject.tag.ToLower() == "playerfiredball" || gameObject.tag.ToLower() == "enemyfiredball") {
				// The explosion effect is removed after 2 seconds, while the ball is destroyed at
				// once.
				Destroy(Instantiate(Resources.Load("explosion", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity), 2.0f);
				Destroy(gameObject, 0);
				levelManager.PlaySound(0);
			}
		} else if(collider.gameObject.tag.ToLower() == "enemybuilding") {
			Instantiate(Resources.Load("BlueDead", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
			// An enemy building hit scores with 1 and a player building hit with 0. The ball is
			// removed either way.
			levelManager.UpdateScore(1);
			collider.gameObject.GetComponent<Enemy>().Destroy();
			Destroy(gameObject, 0);
			levelManager.PlaySound(3);
		} else if(collider.gameObject.tag.ToLower() == "breakable") {
			Destroy(Instantiate(Resources.Load("explosion", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y - 2, transform.position.z + 1), Quaternion.identity), 2.0f);
			Destroy(gameObject, 0);
			// The breakable object lingers for half a second after the ball disappears.
			Destroy(collider.gameObject, 0.5f);
			levelManager.PlaySound(2);
		} else if(collider.gameObject.tag.ToLower() == "playerbuilding") {
			Instantiate(Resources.Load("RedDead", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y - 2, transform.position.z + 1), Quaternion.identity);
			levelManager.UpdateScore(0);
			collider.gameObject.GetComponent<Enemy>().Destroy();
			Destroy(gameObject, 0);
			levelManager.PlaySound(3);
		}
		// This check is separate from the chain above, so it runs after whichever branch matched.
		if(collider.gameObject.tag.ToLower() == "untagged") {
			Destroy(gameObject, 0);
			Destroy(Instantiate(Resources.Load("explosion", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity), 2.0f);
		}
	}

}
