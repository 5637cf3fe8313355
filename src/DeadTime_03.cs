using System;
using UnityEngine;

[Serializable]
public partial class DeadTime_03 : MonoBehaviour
{
    // Seconds until the effect removes itself
    public float deadTime;

    public DeadTime_03()
    {
    }

    /// <summary>
    /// Destroy is scheduled once in Awake, so later deadTime changes have no effect.
    /// </summary>
    public virtual void Awake() => UnityEngine.Object.Destroy(this.gameObject, this.deadTime);

    public virtual void Main()
    {
    }
}
