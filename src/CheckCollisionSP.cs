using UnityEngine;

public class CheckCollisionSP : MonoBehaviour
{
    // bomber_SP calls this after each shot, once the turn has switched.
    public void whoseTurn()
    {
        LevelManagerSP levelManager = FindObjectOfType<LevelManagerSP>();
        Debug.Log("Turn " + levelManager.turn + ": Player " + (levelManager.turn + 1) + " plays");
    }
}
