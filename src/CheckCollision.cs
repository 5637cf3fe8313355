using UnityEngine;

public class CheckCollision : MonoBehaviour
{
    // For networking in Photon
    public PhotonView m_PhotonView;

    void Start()
    {
        m_PhotonView = GetComponent<PhotonView>();
    }

    // bomber calls this on every client after each shot, once the turn has switched.
    [PunRPC]
    public void whoseTurn(string a)
    {
        LevelManager levelManager = FindObjectOfType(typeof(LevelManager)) as LevelManager;
        Debug.Log("Turn " + levelManager.turn + ": " + (levelManager.turn == 0 ? levelManager.playerName.text : levelManager.enemyName.text) + " plays");
    }
}
