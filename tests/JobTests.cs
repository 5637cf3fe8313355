/*
 * Each test opens a scene through Play's helpers and drives it with text commands such as clicks,
 * key and mouse input, frame steps, joins and RPCs. It then checks the result through objects
 * found by name or tag. Open sets the master flag and the connected state, seeds Random with 7 and
 * starts the scene, so coin positions and map picks repeat from run to run. Match is Open("Game")
 * plus Bob joining and two frames. Every test starts with Open or Match, so no test relies on a
 * scene left behind by another.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job, run as the game joins it.</summary>
public class JobTests : Play
{
    /// <summary>
    /// Joins the names of the panels whose local x is exactly 500. "panelGame" means that panel
    /// alone is in place. Two panels would give "panelGame panelCredit", and none would give an
    /// empty string, so each assertion also checks that only one panel shows.
    /// </summary>
    static string PanelOnScreen() => string.Join(" ", new[] { "panelGame", "panelCredit", "panelSettings" }.Where(p => Find(p).transform.localPosition.x == 500));

    [Fact]
    public void MenuShowsExactlyOnePanel()
    {
        Open("Game_Start");
        Assert.Equal("panelGame", PanelOnScreen());
        Do("click OpenCredit");
        Assert.Equal("panelCredit", PanelOnScreen());
        Do("click OpenSettings");
        Assert.Equal("panelSettings", PanelOnScreen());
        Do("click OpenGame");
        Assert.Equal("panelGame", PanelOnScreen());
    }

    [Fact]
    public void LoadLevelKeepsThePlayerAndEscapeDisconnects()
    {
        Open("Game_Start");
        // Kept before the level load so that Assert.Same can later check that this same object
        // outlives the scene change.
        GameObject info = Find("playerInfo");
        Do("name Ann", "click LoadLevel Game");
        Assert.Equal(ConnectionState.Connected, PhotonNetwork.connectionState);
        Do("frames 1", "join Bob", "frames 2");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Same(info, Find("playerInfo"));
        Assert.Equal("Ann", Text("playerName"));

        // Escape returns to the start scene and ends the connection. QuitRequest then sets the
        // quitting flag.
        Do("key Escape", "frames 2");
        Assert.Equal("Game_Start", Application.loadedLevelName);
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
        Do("click QuitRequest");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void TutorialPagesWrapAround()
    {
        Open("Game");
        // Lists the tutorial images (1 to 6) that have a positive width. The steps -1 → "6", +1 →
        // "1" and +1 → "2" check that paging wraps past both ends and shows one page at a time.
        string Page() => string.Join(" ", Enumerable.Range(1, 6).Where(i => Find("imgTutorial_0" + i).GetComponent<RectTransform>().sizeDelta.x > 0));
        Do("click TutorialButtonClicked -1");
        Assert.Equal("6", Page());
        Do("click TutorialButtonClicked 1");
        Assert.Equal("1", Page());
        Do("click TutorialButtonClicked 1");
        Assert.Equal("2", Page());
    }

    [Fact]
    public void ToggleSoundSwapsTheIconAndTheMusic()
    {
        LevelManager manager = Match();
        Image icon = Find("option_sound").GetComponent<Image>();
        Assert.True(Playing("ground"));
        Do("click ToggleSound", "frames 1");
        Assert.Same(Find("soundOff").GetComponent<SpriteRenderer>().sprite, icon.sprite);
        Assert.False(Playing("ground"));
        // Called while sound is off, so neither effect source may start.
        manager.PlaySound(1);
        Assert.False(Playing("explosionAudio") || Playing("scoredAudio"));
        Do("click ToggleSound", "frames 1");
        Assert.Same(Find("soundOn").GetComponent<SpriteRenderer>().sprite, icon.sprite);
        Assert.True(Playing("ground"));
    }

    [Fact]
    public void ToggleMenuCollapsesAndRestoresTheOptionsBar()
    {
        LevelManager manager = Match();
        Do("click ToggleMenu");
        Assert.False(manager.optionOn);
        Assert.False(Find("optionBarClosed").GetComponent<Animator>().GetBool("isMenuOpen"));
        // Collapsing sets the width of each of the three bar parts to zero. The second toggle
        // restores the sizes 260 and 70.
        Assert.All(new[] { "optionBarBg", "option_quit", "option_sound" }, n => Assert.Equal(0, Find(n).GetComponent<RectTransform>().sizeDelta.x));
        Do("click ToggleMenu");
        Assert.True(Find("optionBarClosed").GetComponent<Animator>().GetBool("isMenuOpen"));
        Assert.Equal(260, Find("optionBarBg").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(70, Find("option_quit").GetComponent<RectTransform>().sizeDelta.y);
    }

    [Fact]
    public void MatchStartsOnTheMasterWhenPlayerBJoins()
    {
        Open("Game");
        LevelManager manager = Manager;
        // Before the second player joins, no map is built yet but the map name is already chosen
        // and shared with the canon.
        Assert.Equal("Waiting for Player B...", Text("informer"));
        Assert.StartsWith("PlayableUnit_0", manager.mapName);
        Assert.Equal(manager.mapName, Find("playerCanon").GetComponent<CanonBase>().levelName);
        Assert.Equal(0, Count("enemyBuilding"));

        // Once Bob joins, both sides get five buildings and turn 0 goes to the master, whose arrow
        // alone shows.
        Do("join Bob", "frames 5");
        Assert.Equal(5, Count("enemyBuilding"));
        Assert.Equal(5, Count("playerBuilding"));
        Assert.Equal(0, manager.turn);
        Assert.True(manager.playerCanon.myTurn);
        Assert.False(manager.enemyCanon.myTurn);
        Assert.Equal("Player A", Text("playerName"));
        Assert.Equal("Bob", Text("enemyName"));
        Assert.Equal("Player A's turn...", Text("informer"));
        Assert.True(Find("playerArrow").GetComponent<SpriteRenderer>().enabled);
        Assert.False(Find("enemyArrow").GetComponent<SpriteRenderer>().enabled);
        // Unity's overloaded == treats a destroyed object as null, so this checks that getReady is
        // gone from the scene.
        Assert.True(Find("getReady") == null);
    }

    [Fact]
    public void MouseAimsAndFireSwitchesTheTurn()
    {
        LevelManager manager = Match();
        GameObject ball = Find("playerBall");
        Transform cursor = Find("cursor").transform;
        // With the mouse at (-2, 8) the test expects the cursor at (-2, 13). Moving the mouse down
        // to y -3 leaves the cursor's y at 13.
        Do("press 0", "mouse -2 8", "frames 1");
        Assert.Equal((-2f, 13f), (cursor.position.x, cursor.position.y));
        // Power is the ball-to-cursor distance divided by 20, compared to four decimals.
        Assert.Equal(Vector3.Distance(ball.transform.position, cursor.position) / 20, Find("powerLevel").GetComponent<Slider>().value, 4);
        Do("mouse -2 -3", "frames 1");
        Assert.Equal(13f, cursor.position.y);

        // Firing moves the turn to 1 and launches the ball with equal x and y speed (to zero
        // decimals), up and to the right. It also resets the aim line's end to the origin.
        Do("release 0", "click FireMissile", "frames 1");
        Assert.Equal(1, manager.turn);
        Vector3 v = ball.GetComponent<Rigidbody>().velocity;
        Assert.Equal(v.x, v.y, 0);
        Assert.True(v.x > 0);
        Assert.Equal(0, ball.GetComponent<LineRenderer>().GetPosition(1).magnitude);
        Assert.Contains("Turn 1", log.ToString());
        Assert.NotNull(Find("enemyBall"));

        // A second Fire during the other player's turn leaves fireBall false.
        Do("click FireMissile");
        Assert.False(manager.fireBall);

        // Player A fires again while player B's ball is still in the air.
        Until(() => ball == null);
        // Same RPCs as OtherPlayerShoots, but with one frame instead of 150, so player B's ball is
        // still flying when Shoot runs.
        Do("rpc LevelManager SwitchTurn", "rpc enemyBall Fire 36 9 32", "rpc ground whoseTurn", "frames 1");
        Shoot(-2, 8);
        Assert.Equal(1, manager.turn);
    }

    [Fact]
    public void HitsRemoveBallsBuildingsAndBreakables()
    {
        Match();
        GameObject breakable = Find("breakable");
        GameObject ball = Find("playerBall");
        // Starts the ball two units right of and below the breakable and pushes it down. Until
        // runs up to 500 frames and fails if the ball is still there.
        ball.transform.position = breakable.transform.position + new Vector3(2, -2, 0);
        ball.GetComponent<Rigidbody>().AddForce(Vector3.up * -50);
        Until(() => ball == null);
        Assert.False(breakable.GetComponent<Rigidbody>().isSleeping);

        Do("frames 1");
        // Drop lets the ball fall from one unit above the building's collider top. The hit removes
        // one of the five buildings, scores 1 and plays the +1 animation.
        Drop(Find("enemyBuilding"));
        Do("frames 1");
        Assert.Equal(4, Count("enemyBuilding"));
        Assert.Equal("1", Text("playerScore"));
        Assert.True(Playing("playerPlusOne"));

        Do("frames 1");
        Drop(Find("playerBuilding"));
        Do("frames 1");
        Assert.Equal(4, Count("playerBuilding"));
        Assert.Equal("1", Text("enemyScore"));
        Assert.True(Playing("enemyPlusOne"));

        // The last breakable by tag. After the drop it must survive 23 frames and be gone on the
        // 24th.
        breakable = GameObject.FindGameObjectsWithTag("breakable").Last();
        Do("frames 1");
        Drop(breakable);
        Do("frames 23");
        Assert.True(breakable != null);
        Do("frames 1");
        Assert.True(breakable == null);
    }

    [Fact]
    public void APickupGivesASkillThatTheNextShotSpends()
    {
        LevelManager manager = Match();
        Shoot(-2, 8);
        // CoinAhead moves the newest pickup to the ball's position plus a tenth of its velocity,
        // so the ball reaches it within the 10 frames that follow.
        Do("rpc LevelManager CreateLuckyCoin 0");
        GameObject coin = CoinAhead(Find("playerBall"));
        Do("frames 10");
        Assert.True(coin == null);
        int skill = manager.playerSkillAvailable;
        // The skill is a number from 1 to 3. No skill button is enabled while it is not this
        // player's turn.
        Assert.InRange(skill, 1, 3);
        Assert.DoesNotContain(manager.skill_buttons, b => b.interactable);

        Do("frames 300");
        // The 300 frames let the pickup's effects settle. After B's shot the turn is back and only
        // the button at index skill - 1 is enabled.
        OtherPlayerShoots();
        Assert.True(manager.skill_buttons[skill - 1].interactable);
        Shoot(-2, 8);
        // The spent skill fires as many balls as its number and resets the count to 0.
        Assert.Equal(skill, Count("ball"));
        Assert.Equal(0, manager.playerSkillAvailable);
    }

    [Fact]
    public void LuckyCoinsAreCappedAtFour()
    {
        Match();
        Do("rpc LevelManager CreateLuckyCoin 2");
        // Compares formatted strings, so float noise below the printed precision still passes.
        Assert.Equal(new Vector3(16, 35, 32).ToString(), Find("skills").transform.position.ToString());
        // Four coins fill the cap; the fifth request adds nothing.
        Do("rpc LevelManager CreateLuckyCoin 1", "rpc LevelManager CreateLuckyCoin 0", "rpc LevelManager CreateLuckyCoin -1");
        Assert.Equal(4, Count("skills"));
        Do("rpc LevelManager CreateLuckyCoin -2");
        Assert.Equal(4, Count("skills"));
    }

    [Fact]
    public void EmotesPlayAndAreEnabledOnOwnTurnOnly()
    {
        Match();
        // Argument 2 plays the happy emote only. Emote buttons are disabled once the turn passes.
        Do("click SmileyUpdate 2");
        Assert.True(Playing("imgHappy"));
        Assert.False(Playing("imgAngry"));
        Assert.True(Find("btnAngry").GetComponent<Button>().interactable);
        Do("rpc LevelManager SwitchTurn", "frames 1");
        Assert.False(Find("btnAngry").GetComponent<Button>().interactable);
    }

    [Fact]
    public void LastBlueBuildingWinsAndPlayAgainRestarts()
    {
        Open("Game");
        // The name Ann is set before joining, so the winner text shows it in capitals.
        Do("name Ann", "join Bob", "frames 2");
        LevelManager manager = Manager;
        GameObject[] blue = GameObject.FindGameObjectsWithTag("enemyBuilding");
        // Destroys all but one blue building directly, so a single drop ends the game.
        foreach (GameObject b in blue.Skip(1)) b.GetComponent<Enemy>().Destroy();
        Do("frames 1");
        Drop(blue[0]);
        Do("frames 1");
        Assert.True(manager.isGameOver);
        Assert.Equal("ANN WINS !", Text("winnerText"));
        Assert.Equal(0, Find("winnerBg").transform.position.y);
        Vector3 cursor = Find("cursor").transform.position;
        // Mouse drag after game over must not move the cursor.
        Do("frames 1", "press 0", "mouse 5 5", "frames 1", "release 0");
        Assert.Equal(cursor.ToString(), Find("cursor").transform.position.ToString());

        // PlayAgain rebuilds five blue buildings, zeroes the score, moves the winner banner back
        // to y 3000 and resets the turn to 0.
        Do("click PlayAgain", "frames 2");
        Assert.False(manager.isGameOver);
        Assert.Equal(5, Count("enemyBuilding"));
        Assert.Equal("0", Text("playerScore"));
        Assert.Equal(3000, Find("winnerBg").transform.position.y);
        Assert.Equal(0, manager.turn);
    }

    [Fact]
    public void DroppedConnectionRemovesTheCanon()
    {
        Match();
        // log holds Console output because Play's constructor redirects Console to it.
        Do("drop", "frames 2");
        Assert.Contains("Disconnecting...", log.ToString());
        Assert.True(Find("playerCanon") == null);
        Assert.Equal("Other user disconnected, please restart the game!", Text("myInfo"));
    }

    [Fact]
    public void SecondPlayerGetsTheMapAndFiresOnTurnOne()
    {
        // On a non-master, the map is built only after the SetMapName RPC arrives. The player and
        // enemy labels show the master and this client the other way round.
        Open("Game", master: false);
        Do("name Bea", "join Alf", "frames 2");
        Assert.Equal(0, Count("enemyBuilding"));
        Do("rpc LevelManager SetMapName PlayableUnit_02", "frames 2");
        Assert.Equal(5, Count("enemyBuilding"));
        Assert.Equal("Alf", Text("playerName"));
        Assert.Equal("Bea", Text("enemyName"));

        // After SwitchTurn this client fires enemyBall leftward, and the turn goes back to 0.
        Do("rpc LevelManager SwitchTurn", "frames 2");
        GameObject ball = Find("enemyBall");
        Shoot(26, 8);
        Assert.Equal(0, Manager.turn);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.x < 0);
    }

    [Fact]
    public void TwoPlayersAtOneMachinePlayToTheEnd()
    {
        // A local two-player scene: the coin comes from a direct CreateLuckyCoin call, not an RPC.
        Open("Game_SP");
        var manager = (LevelManagerSP)Manager;
        Assert.Equal(5, Count("enemyBuilding"));
        Do("frames 1");
        GameObject first = Find("playerBall");
        Shoot(-2, 8);
        Assert.Equal(1, manager.turn);
        Assert.True(first.GetComponent<Rigidbody>().velocity.x > 0);
        manager.CreateLuckyCoin();
        GameObject coin = CoinAhead(first);
        Do("frames 10");
        Assert.True(coin == null);
        Assert.InRange(manager.playerSkillAvailable, 1, 3);

        // Player 2 fires while player 1's ball is still in the air.
        Assert.True(first != null);
        GameObject second = Find("enemyBall");
        Shoot(26, 8);
        Assert.Equal(0, manager.turn);
        Assert.True(second.GetComponent<Rigidbody>().velocity.x < 0);

        // Removing every red building and running 300 frames ends the game for player 2. A later
        // shot leaves the turn at 0.
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("playerBuilding")) b.GetComponent<Enemy>().Destroy();
        Do("frames 300");
        Assert.True(manager.isGameOver);
        Assert.Contains("Player 2 wins !", log.ToString());
        Shoot(-2, 8);
        Assert.Equal(0, manager.turn);
    }

    [Fact]
    public void BreakableGoesHalfASecondAfterTouchingTheFloor()
    {
        Match();
        GameObject breakable = Find("breakable");
        Rigidbody body = breakable.GetComponent<Rigidbody>();
        // Knocks the breakable with an explosion one unit above it. It must survive 23 frames
        // after it comes to rest and be gone on the 24th.
        body.AddExplosionForce(20, breakable.transform.position + Vector3.up, 10);
        Do("frames 1");
        Until(() => body.isSleeping);
        Do("frames 23");
        Assert.True(breakable != null);
        Do("frames 1");
        Assert.True(breakable == null);
    }

    [Fact]
    public void DragAndReleaseLaunchesTheTestBall()
    {
        Open("test");
        GameObject ball = Find("ball");
        LineRenderer line = ball.GetComponent<LineRenderer>();
        // Without a press, moving the mouse leaves the line's end at the origin. Pressing sets it
        // to the mouse point at z 32.
        Do("mouse -2 1", "frames 1");
        Assert.Equal(0, line.GetPosition(1).magnitude);
        Do("press 0", "frames 1");
        Assert.Equal(new Vector3(-2, 1, 32).ToString(), line.GetPosition(1).ToString());
        Do("release 0", "frames 1");
        // Release gives an x speed of 2 * 100 * Engine.step, to four decimals.
        Assert.Equal(2 * 100 * Engine.step, ball.GetComponent<Rigidbody>().velocity.x, 4);

        // A release in a frame that runs no physics step still pushes.
        Engine.frameTime = Engine.step / 2;
        Do("press 0", "frames 1");
        float before = ball.GetComponent<Rigidbody>().velocity.x;
        Do("release 0", "frames 1");
        Assert.True(ball.GetComponent<Rigidbody>().velocity.x > before);
    }

    [Fact]
    public void EffectRemovesItselfAfterDeadTime()
    {
        Open("Game");
        // The EffectDead prefab must survive 49 frames and be gone on the 50th.
        var effect = (GameObject)Object.Instantiate(Resources.Load("EffectDead", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        Do("frames 49");
        Assert.True(effect != null);
        Do("frames 1");
        Assert.True(effect == null);
    }
}
