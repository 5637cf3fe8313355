// Stand-in for Photon Unity Networking (PUN classic names). Photon is not served by any registry and the
// game's server is not rebuilt: one client runs in the process, so an RPC to All reaches this client
// only, and the host sets who is master and who else is in the room.
using System;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All
}

public enum ConnectionState
{
    Disconnected,
    Connected
}

public class PhotonPlayer
{
    public string name;

    public PhotonPlayer(string name) => this.name = name;
}

public static class PhotonNetwork
{
    public static bool isMasterClient = true;
    public static string playerName = "";
    public static PhotonPlayer[] otherPlayers = new PhotonPlayer[0];
    public static ConnectionState connectionState = ConnectionState.Connected;

    public static void Disconnect() => connectionState = ConnectionState.Disconnected;
}

public class PhotonView : MonoBehaviour
{
    /// <summary>Calls the [PunRPC] method of that name on the components of this object.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (Component c in gameObject.GetComponents<Component>())
        {
            MethodInfo m = Engine.FindMethod(c.GetType(), methodName, parameters.Length);
            if (m != null && m.IsDefined(typeof(PunRPC))) Engine.Send(c, methodName, parameters);
        }
    }
}
