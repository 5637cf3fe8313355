using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
    // The player's name as typed in the menu. LevelManager falls back to "Player A" or "Player B"
    // when it is empty.
    public new string name = string.Empty;
}
