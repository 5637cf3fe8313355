using UnityEngine;

public class CanonBase : MonoBehaviour
{
    public bool myTurn;

    // The map to load, empty until SetMapName gives it one
    public string levelName;

    // The ball prefab in Resources: bomber in the network game, bomberSP in the hot-seat one
    public string ballPrefab;

    void Update()
    {
        // While it is this canon's turn and its side has no ball in the scene, a new ball is loaded
        // above it. It is tagged after the canon: playerCanon fires playerBall, enemyCanon enemyBall.
        string ballTag = tag == "playerCanon" ? "playerBall" : "enemyBall";
        if (myTurn && GameObject.FindGameObjectWithTag(ballTag) == null)
        {
            GameObject ball = Instantiate(Resources.Load(ballPrefab, typeof(GameObject)), transform.position + Vector3.up * 2, Quaternion.identity) as GameObject;
            ball.tag = ballTag;
        }
    }
}
