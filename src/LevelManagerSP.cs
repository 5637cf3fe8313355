using UnityEngine;

/// <summary>
/// The level manager of the match with both players at one machine, without a network. Turn 0 is
/// player 1 (the player canon) and turn 1 is player 2 (the enemy canon).
/// </summary>
public class LevelManagerSP : LevelManager
{
    void Start()
    {
        explosion = (GameObject.Find("explosionAudio")).GetComponent<AudioSource>();
        scoredAudio = (GameObject.Find("scoredAudio")).GetComponent<AudioSource>();
        coinCollectedAudio = (GameObject.Find("coinCollectedAudio")).GetComponent<AudioSource>();
        playerPlusOne = GameObject.Find("playerPlusOne");
        enemyPlusOne = GameObject.Find("enemyPlusOne");

        playerCanon = GameObject.FindGameObjectWithTag("playerCanon").GetComponent<CanonBase>();
        enemyCanon = GameObject.FindGameObjectWithTag("enemyCanon").GetComponent<CanonBase>();

        // Random.Range with int arguments excludes the upper bound: PlayableUnit_01 to PlayableUnit_03.
        mapPrefabNumber = Random.Range(1, 4);
        playerCanon.levelName = "PlayableUnit_0" + mapPrefabNumber;
        CreateMap();

        turn = 0;
        playerCanon.myTurn = true;
    }

    void Update()
    {
        if (isGameOver)
        {
            return;
        }

        numberOfRedBlocks = (GameObject.FindGameObjectsWithTag("playerBuilding")).Length;
        numberOfBlueBlocks = (GameObject.FindGameObjectsWithTag("enemyBuilding")).Length;

        // A winner only when exactly one side has no buildings left.
        if (numberOfRedBlocks == 0 && numberOfBlueBlocks != 0)
        {
            isGameOver = true;
            Debug.Log("Player 2 wins !");
        }
        else if (numberOfBlueBlocks == 0 && numberOfRedBlocks != 0)
        {
            isGameOver = true;
            Debug.Log("Player 1 wins !");
        }
    }

    public new bool hasGameStarted()
    {
        return gameLevel != null;
    }

    public void SwitchTurn()
    {
        SwitchTurn(string.Empty);
    }

    // A random skill 1..3, as bomber gives.
    public void SkillCollected()
    {
        SkillCollected(Random.Range(1, 4));
    }

    // A random offset -15..14, as bomber gives.
    public void CreateLuckyCoin()
    {
        CreateLuckyCoin(Random.Range(-15, 15));
    }

    // Both players share this machine, so the shot is flagged for whichever side is in turn.
    public new void FireMissile()
    {
        fireBall = true;
    }
}
