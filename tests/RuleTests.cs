/*
 * Checks the game rules by driving scenes through the Play base: Match starts a match, Do runs
 * text commands such as rpc calls, clicks and frame steps, and Find, Count and Text read the scene
 * back. Each test begins with its own Match or Open call.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : Play
{
    [Fact]
    public void FireClampsThePullInBothBombers()
    {
        Match();
        Rigidbody body = Find("playerBall").GetComponent<Rigidbody>();
        // Targets sit at -12 plus each distance. A distance of 2 is raised to a pull of 5, 10
        // stays 10 and 30 is cut to 16, and the x velocity is the pull times 85 times Engine.step.
        foreach (var (distance, pull) in new[] { (2f, 5f), (10f, 10f), (30f, 16f) })
        {
            // Zeroing the velocity keeps each shot's result from adding to the previous one.
            body.velocity = Vector3.zero;
            Do($"rpc playerBall Fire {-12 + distance} 3 32");
            Assert.Equal(pull * 85 * Engine.step, body.velocity.x, 3);
        }

        Open("Game_SP");
        Do("frames 1");
        GameObject ball = Find("playerBall");
        // The single-player bomber, aimed at -42, must also cut its pull to 16, here along
        // negative x.
        ball.GetComponent<bomber_SP>().Fire(new Vector3(-42, 3, 32));
        Assert.Equal(-16 * 85 * Engine.step, ball.GetComponent<Rigidbody>().velocity.x, 3);
    }

    [Fact]
    public void SwitchTurnBeforeTheMatchChangesNothing()
    {
        Open("Game");
        Do("join Bob", "rpc LevelManager SwitchTurn");
        // With only Bob joined, the turn stays at -1.
        Assert.Equal(-1, Manager.turn);
    }

    [Fact]
    public void SkillsGoToTheSideThatFiredAndAddOneBombEach()
    {
        LevelManager manager = Match();
        // Turn 0 after player B's shot: the skill is player B's, and its button waits for turn 1.
        manager.SkillCollected(2);
        Assert.Equal((0, 2), (manager.playerSkillAvailable, manager.enemySkillAvailable));
        Do("frames 1");
        Assert.Equal(new[] { false, false, false }, manager.skill_buttons.Select(b => b.interactable));
        Do("rpc LevelManager SwitchTurn", "frames 1");
        // Skill 2 enables the button at index 1.
        Assert.Equal(new[] { false, true, false }, manager.skill_buttons.Select(b => b.interactable));
        manager.SkillCollected(3);
        Assert.Equal(3, manager.playerSkillAvailable);

        var ball = Find("playerBall").GetComponent<bomber>();
        // Each skill level adds that many balls per shot, from none for skill 0 up to three for
        // skill 3.
        for (int skill = 0; skill <= 3; skill++)
        {
            int before = Count("ball");
            manager.playerSkillAvailable = skill;
            ball.Fire(new Vector3(0, 20, 32));
            Assert.Equal(skill, Count("ball") - before);
        }
    }

    [Fact]
    public void AWinnerOnlyWhenExactlyOneSideHasNoBuilding()
    {
        LevelManager manager = Match();
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("playerBuilding").Concat(GameObject.FindGameObjectsWithTag("enemyBuilding")))
            b.GetComponent<Enemy>().Destroy();
        // Losing every building on both sides must not end the game.
        Do("frames 2");
        Assert.False(manager.isGameOver);

        Do("click PlayAgain", "frames 2");
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("playerBuilding")) b.GetComponent<Enemy>().Destroy();
        Do("frames 2");
        Assert.Equal("BOB WINS !", Text("winnerText"));
    }

    [Fact]
    public void PlaySoundPlaysByType()
    {
        LevelManager manager = Match();
        string[] sounds = { "explosionAudio", "scoredAudio", "coinCollectedAudio" };
        string[] expected = { "explosionAudio", "explosionAudio scoredAudio", "scoredAudio", "coinCollectedAudio" };
        for (int type = 0; type < 4; type++)
        {
            // Stopping every source first means only this call's sounds are counted, and type 1
            // plays two of them.
            foreach (string s in sounds) Find(s).GetComponent<AudioSource>().Stop();
            manager.PlaySound(type);
            Assert.Equal(expected[type], string.Join(" ", sounds.Where(Playing)));
        }
    }
}
