using UnityEngine;

public class Enemy : MonoBehaviour
{
    // Removes this building from the scene, so the building counts that LevelManager reads drop by
    // one.
    public void Destroy()
    {
        Destroy(gameObject);
    }
}
