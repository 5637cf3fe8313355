using UnityEngine;

public class ArrowFlicker : MonoBehaviour
{
    // The arrow that points to the player whose turn it is.
    public void Show()
    {
        GetComponent<SpriteRenderer>().enabled = true;
    }

    public void Hide()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
}
