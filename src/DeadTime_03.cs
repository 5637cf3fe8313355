using System;
using UnityEngine;

[Serializable]
public class DeadTime_03 : MonoBehaviour
{
    // Seconds until the effect removes itself
    public float deadTime;

    /// <summary>
    /// Destroy is scheduled once in Awake, so later deadTime changes have no effect.
    /// </summary>
    public virtual void Awake() => Destroy(gameObject, deadTime);

    public virtual void Main()
    {
    }
}
