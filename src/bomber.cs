/*
 * Drives one projectile in a networked, turn-based artillery game built on Photon: while the game
 * runs, holding the aim button projects the mouse onto the ball's depth plane, draws an aiming
 * line, moves a cursor and sets a power slider. Once LevelManager.fireBall is raised, the owning
 * client clears it and sends SwitchTurn, Fire and whoseTurn RPCs to all clients. Fire applies a
 * clamped force, may spawn skill copies and may roll a lucky coin. Collision and trigger handlers
 * then explode, score and destroy. Turn, skill and fire state are shared through LevelManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class bomber : MonoBehaviour
{
	/// <summary>
	/// Set once in Start and dereferenced without checks by every update and collision handler, so
	/// the scene needs a LevelManager.
	/// </summary>
	private LevelManager levelManager;
	private GameObject ball;
	public Vector3 targetPosition;
	public MouseUtils.Button rightClick = MouseUtils.Button.Right;
	public MouseUtils.Button middleClick = MouseUtils.Button.Middle;

	public Vector3 resetPosition = new Vector3(-5.0f, 1.0f, -4.0f);
	public float thrust;
	public Rigidbody rb;
	public bool ballKickedOff;
	public bool showGUI;
	/// <summary>
	/// Cast to int for Input.GetMouseButton, so whatever it holds is read as a Unity mouse button
	/// index.
	/// </summary>
	public MouseUtils.Button respondToMouseClick;
	public float a;
	public Camera playerCam;
	private LineRenderer lineRenderer;
	public Color c1 = Color.yellow;
	public Color c2 = Color.red;
	public int lengthOfLineRenderer = 2;
	public PhotonView m_PhotonView;
	public Slider powerLevel;
	public GameObject btnFire;
	public AudioSource flight;


	private void Start()
	{
		levelManager = FindObjectOfType(typeof(LevelManager)) as LevelManager;
		rb = GetComponent<Rigidbody>();
		ball = gameObject;
		playerCam = Camera.main;
		m_PhotonView = GetComponent<PhotonView>();

		// RenderLine writes vertex indexes 0 and 1, so lengthOfLineRenderer must stay at least 2.
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
		lineRenderer.SetColors(c1, c2);
		lineRenderer.SetWidth(0.2f, 0.2f);
		lineRenderer.SetVertexCount(lengthOfLineRenderer);
		// GameObject.Find returns null when no object has this name, which makes GetComponent
		// throw.
		powerLevel = GameObject.Find("powerLevel").GetComponent<Slider>();
		btnFire = GameObject.Find("btnFire");
	}

	void FixedUpdate()
	{


		if (levelManager.isGameOver)
			return;

		if (levelManager.hasGameStarted())
		{
			// The middle button clears ballKickedOff, re-enabling aiming for this ball.
			if (Input.GetMouseButton((int)middleClick))
			{
				ballKickedOff = false;
				showGUI = false;
			}


			// Aiming is allowed only before launch; Fire sets ballKickedOff to true.
			if (!ballKickedOff && Input.GetMouseButton((int)respondToMouseClick))
			{

				// While the button is held, any pending fire request is cancelled, so the OnFire
				// call below does nothing this step.
				levelManager.fireBall = false;
				Vector3 currentMousePosition = GetMouseAtObjectDepth();
				currentMousePosition.z = transform.position.z;

				// Aim points below the ball, after the offset, are rejected, and the early return
				// also skips OnFire for this step.
				if (currentMousePosition.y + levelManager.offset < transform.position.y)
					return;



				// The master client aims only player-tagged balls and the other client only
				// enemy-tagged ones, so each side steers its own ball.
				if (PhotonNetwork.isMasterClient)
				{ // master client

					if (this.tag == "playerBall" || this.tag == "playerFiredBall")
					{

						Vector3 currentMousePosition2 = GetMouseAtObjectDepth();
						currentMousePosition2.z = transform.position.z;

						// The range test uses the raw mouse point, but power uses the offset
						// target; e.g. a distance of 30 gives a slider value of 1.5, which the
						// Slider clamps to its own range.
						if ((transform.position - currentMousePosition2).magnitude < 40.0f)
						{
							targetPosition = currentMousePosition2;
							targetPosition.y = currentMousePosition2.y + levelManager.offset;
							RenderLine(transform.position, targetPosition);
							GameObject.Find("cursor").transform.position = targetPosition;
							powerLevel.value = Vector3.Distance(transform.position, targetPosition) / 20;
						}

					}
				}
				else
				{
					// other client
					if (this.tag == "enemyBall" || this.tag == "enemyFiredBall")
					{

						Vector3 currentMousePosition2 = GetMouseAtObjectDepth();

						// Here z is flattened only after the range test, so the 40-unit check
						// includes any depth difference.
						if ((transform.position - currentMousePosition2).magnitude < 40.0f)
						{
							targetPosition = currentMousePosition2;
							targetPosition.y = currentMousePosition2.y + levelManager.offset;
							targetPosition.z = transform.position.z;
							RenderLine(transform.position, targetPosition);
							GameObject.Find("cursor").transform.position = targetPosition;
							powerLevel.value = Vector3.Distance(transform.position, targetPosition) / 20;
						}

					}
				}

			}

			OnFire();

		}
	}

	public void OnFire()
	{
		if (levelManager.fireBall)
		{ // fireball case

			if (PhotonNetwork.isMasterClient)
			{ // master client


				if (this.tag == "playerBall" || this.tag == "playerFiredBall")
				{
					// Cleared first so the next FixedUpdate does not fire again.
					levelManager.fireBall = false;

					flight.Play();
					levelManager.m_PhotonView.RPC("SwitchTurn", PhotonTargets.All, string.Empty);

					// Fire runs on every client with the same target, so each copy applies the
					// same force.
					this.m_PhotonView.RPC("Fire", PhotonTargets.All, targetPosition);
					// Collapsing both ends to the origin hides the aiming line.
					this.RenderLine(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
					GameObject.FindGameObjectWithTag("GameController").GetComponent<CheckCollision>().m_PhotonView.RPC("whoseTurn", PhotonTargets.All, string.Empty);

				}
			}
			else
			{ // other client

				if (this.tag == "enemyBall" || this.tag == "enemyFiredBall")
				{
					levelManager.fireBall = false;

					flight.Play();
					levelManager.m_PhotonView.RPC("SwitchTurn", PhotonTargets.All, string.Empty);
					this.m_PhotonView.RPC("Fire", PhotonTargets.All, targetPosition);
					this.RenderLine(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
					GameObject.FindGameObjectWithTag("GameController").GetComponent<CheckCollision>().m_PhotonView.RPC("whoseTurn", PhotonTargets.All, string.Empty);
				}

			}



		}

	}



	public void RenderLine(Vector3 start, Vector3 end)
	{
		lineRenderer.SetPosition(0, start);
		lineRenderer.SetPosition(1, end);
	}

	/// <summary>
	/// Force magnitude is the target distance clamped to 5..16, times thrust: a target 2 units away
	/// gives 5, 10 gives 10, and 30 gives 16. The pending skill for the side whose turn it is gets
	/// used and reset to zero.
	/// </summary>
	[PunRPC]
	public void Fire(Vector3 target)
	{
		showGUI = false;
		target.z = transform.position.z;

		Vector3 targetVector = target - transform.position;
		float minThrust = 5f;
		float maxThrust = 16f;
		float inputForce = Mathf.Clamp(targetVector.magnitude, minThrust, maxThrust);

		targetVector.Normalize();

		// With no Rigidbody the object is destroyed, but the kickoff flag and coin roll below
		// still run.
		if (rb == null)
		{
			Destroy(gameObject);
		}
		else
		{
			rb.AddForce(targetVector * inputForce * thrust);
			if (levelManager.turn == 1 && levelManager.playerSkillAvailable > 0)
			{
				skills(levelManager.playerSkillAvailable, targetVector * inputForce * thrust);
				levelManager.playerSkillAvailable = 0;
			}
			else if (levelManager.turn == 0 && levelManager.enemySkillAvailable > 0)
			{
				skills(levelManager.enemySkillAvailable, targetVector * inputForce * thrust);
				levelManager.enemySkillAvailable = 0;
			}
		}

		ballKickedOff = true;

		// The int Random.Range excludes its max, so res is 1–4 and a coin appears one time in
		// four, at x from -15 to 14.
		int res = Random.Range(1, 5);
		if (res == 3)
		{ levelManager.CreateLuckyCoinRPC(Random.Range(-15, 15)); }
	}

	/// <summary>
	/// Types 1, 2 and 3 spawn that many extra bomber prefabs, each one unit further along x, pushed
	/// with 0.9, 1.1 and 1.2 times the launch force. Other values spawn nothing but still clear
	/// skillButtonPressed. Plain Instantiate runs inside the Fire RPC, so each client spawns its
	/// own copies.
	/// </summary>
	void skills(int type, Vector3 force)
	{

		if (type == 1)
		{

			Vector3 pos = transform.position;
			pos.x += 1;
			GameObject a = Instantiate(Resources.Load("bomber", typeof(GameObject)), pos, Quaternion.identity) as GameObject;
			a.GetComponent<Rigidbody>().AddForce(force * 0.9f);
		}
		else if (type == 2)
		{

			Vector3 pos = transform.position;
			pos.x += 1;
			GameObject a = Instantiate(Resources.Load("bomber", typeof(GameObject)), pos, Quaternion.identity) as GameObject;
			a.GetComponent<Rigidbody>().AddForce(force * 0.9f);
			pos.x += 1;
			GameObject b = Instantiate(Resources.Load("bomber", typeof(GameObject)), pos, Quaternion.identity) as GameObject;
			b.GetComponent<Rigidbody>().AddForce(force * 1.1f);
		}
		else if (type == 3)
		{

			Vector3 pos = transform.position;
			pos.x += 1;
			GameObject a = Instantiate(Resources.Load("bomber", typeof(GameObject)), pos, Quaternion.identity) as GameObject;
			a.GetComponent<Rigidbody>().AddForce(force * 0.9f);
			pos.x += 1;
			GameObject b = Instantiate(Resources.Load("bomber", typeof(GameObject)), pos, Quaternion.identity) as GameObject;
			b.GetComponent<Rigidbody>().AddForce(force * 1.1f);
			pos.x += 1;
			GameObject c = Instantiate(Resources.Load("bomber", typeof(GameObject)), pos, Quaternion.identity) as GameObject;
			c.GetComponent<Rigidbody>().AddForce(force * 1.2f);
		}
		levelManager.skillButtonPressed = false;

	}

	Vector3 GetMouseAtObjectDepth()
	{
		// Projecting the camera-to-ball vector onto the camera's forward axis gives the depth
		// ScreenToWorldPoint expects, so the mouse lands on the plane through the ball facing the
		// camera.
		Vector3 posDif = transform.position - Camera.main.transform.position;
		float depth = Vector3.Dot(posDif, Camera.main.transform.forward);

		return GetMouseAtSpecificDepth(depth);
	}

	Vector3 GetMouseAtSpecificDepth(float depth)
	{

		Vector3 mousePos = Input.mousePosition;
		mousePos.z = depth;
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePos);

		return new Vector3(worldPos.x, worldPos.y, worldPos.z);
	}

	void OnDrawGizmos()
	{
		if (showGUI)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(targetPosition, transform.position);
			Gizmos.color = Color.white;
		}
	}

	/// <summary>
	/// Picking up a skill grants a random type from 1 to 3, as the max of 4 is excluded, and
	/// removes the pickup.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{ //ball hit something


		if (collider.tag.ToLower() == "skills")
		{
			Instantiate(Resources.Load("EffectDead", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
			levelManager.SkillCollectedRPC(Random.Range(1, 4));
			Destroy(collider.gameObject);
		}
	}


	void OnCollisionEnter(Collision collider)
	{
		// Tags are lowercased before comparing, so matching ignores case.
		if (collider.gameObject.tag.ToLower() == "floor" || collider.gameObject.tag.ToLower() == "gamecontroller")
		{
			// Every Rigidbody within 5 units, this ball's own included, gets an explosion force
			// with a 10-unit radius.
			Collider[] colliders = Physics.OverlapSphere(transform.position, 5f);
			foreach (Collider nearbyCollider in colliders)
			{
				Rigidbody nearbyRigidbody = nearbyCollider.GetComponent<Rigidbody>();
				if (nearbyRigidbody != null)
				{
					nearbyRigidbody.AddExplosionForce(20f, transform.position, 10f);

				}
			}


			// Only projectile tags explode and self-destruct on the floor; other tagged objects
			// just push neighbours.
			if (gameObject.tag.ToLower() == "firedball" || gameObject.tag.ToLower() == "enemyball" || gameObject.tag.ToLower() == ("playerball") || gameObject.tag.ToLower() == ("ball") || gameObject.tag.ToLower() == ("playerfiredball") || gameObject.tag.ToLower() == ("enemyfiredball"))
			{

				Destroy(Instantiate(Resources.Load("explosion", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y - 2f, transform.position.z + 1), Quaternion.identity), 2f);

				Destroy(gameObject, 0f);
				levelManager.PlaySound(0);
			}

		}
		else if (collider.gameObject.tag.ToLower() == "enemybuilding")
		{
			Instantiate(Resources.Load("BlueDead", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);


			// Hitting an enemy building scores with argument 1 and a player building with 0.
			levelManager.UpdateScore(1);

			collider.gameObject.GetComponent<Enemy>().Destroy();
			Destroy(gameObject, 0f);
			levelManager.PlaySound(3);
		}

		else if (collider.gameObject.tag.ToLower() == "breakable")
		{

			Destroy(Instantiate(Resources.Load("explosion", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y - 2, transform.position.z + 1), Quaternion.identity), 2f);
			Destroy(gameObject, 0f);
			// The breakable object lingers half a second after the ball is gone.
			Destroy(collider.gameObject, 0.5f);
			levelManager.PlaySound(2);

		}
		else if (collider.gameObject.tag.ToLower() == "playerbuilding")
		{


			Instantiate(Resources.Load("RedDead", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y - 2f, transform.position.z + 1f), Quaternion.identity);

			levelManager.UpdateScore(0);
			collider.gameObject.GetComponent<Enemy>().Destroy();

			Destroy(gameObject, 0f);
			levelManager.PlaySound(3);



		}

		// This is a separate if rather than another else branch, so an Untagged hit also destroys
		// the ball with an explosion.
		if (collider.gameObject.tag.ToLower() == "untagged")
		{
			Destroy(gameObject, 0f);

			Destroy(Instantiate(Resources.Load("explosion", typeof(GameObject)), new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity), 2f);

		}







	}
}
