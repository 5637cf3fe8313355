using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game as the console host runs it: its scenes and prefabs, its input commands, the frames.</summary>
public abstract class Play
{
    protected readonly StringWriter log = new StringWriter();

    protected Play() => Console.SetOut(log);

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines) Host.Do(line);
    }

    protected static void Open(string scene, bool master = true)
    {
        PhotonNetwork.isMasterClient = master;
        PhotonNetwork.connectionState = ConnectionState.Connected;
        UnityEngine.Random.InitState(7);
        Host.Start(scene);
    }

    /// <summary>A network match on the master, with player B joined and the map loaded.</summary>
    protected static LevelManager Match()
    {
        Open("Game");
        Do("join Bob", "frames 2");
        return Manager;
    }

    protected static LevelManager Manager => Object.FindObjectOfType<LevelManager>();
    protected static GameObject Find(string name) => GameObject.Find(name) ?? GameObject.FindGameObjectWithTag(name);
    protected static string Text(string name) => Find(name).GetComponent<Text>().text;
    protected static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;
    protected static bool Playing(string name) => Find(name).GetComponent<Animator>()?.isPlaying ?? Find(name).GetComponent<AudioSource>().isPlaying;

    /// <summary>Aims the ball in turn at the mouse, lets go and presses Fire.</summary>
    protected static void Shoot(float x, float y) => Do("press 0", $"mouse {x} {y}", "frames 1", "release 0", "click FireMissile", "frames 1");

    /// <summary>Player B's shot arrives as its client sends it: straight up from its canon, landing beside it.</summary>
    protected static void OtherPlayerShoots() => Do("rpc LevelManager SwitchTurn", "rpc enemyBall Fire 36 9 32", "rpc ground whoseTurn", "frames 150");

    /// <summary>Drops the player's ball from just above the target and runs until the ball is gone.</summary>
    protected static void Drop(GameObject target)
    {
        GameObject ball = Find("playerBall");
        ball.transform.position = target.transform.position + Vector3.up * (target.GetComponent<BoxCollider>().size.y / 2 + 1);
        ball.GetComponent<Rigidbody>().AddForce(Vector3.up * -50);
        Until(() => ball == null);
    }

    protected static void Until(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++) Engine.Frame();
        Assert.True(done());
    }

    /// <summary>Puts the newest pickup just ahead of the flying ball.</summary>
    protected static GameObject CoinAhead(GameObject ball)
    {
        GameObject coin = GameObject.FindGameObjectsWithTag("skills").Last();
        coin.transform.position = ball.transform.position + ball.GetComponent<Rigidbody>().velocity * 0.1f;
        return coin;
    }
}
