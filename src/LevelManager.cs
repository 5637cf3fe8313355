/*
 * Runs a two-player, turn-based canon match over Photon, and on the Game_Start scene only switches
 * between menu panels. In the game scene Start looks up the UI objects by name and Initialize
 * resets them to a waiting layout. Each frame Update then checks that both canons exist, builds
 * the map, counts the tagged buildings to get the scores, and refreshes names, turn arrows, emote
 * and skill buttons. It declares a winner when one side has no buildings left. The shared turn
 * field is -1 before a round and 0 or 1 during one; SwitchTurn flips it, and it gates skills,
 * emotes and firing. Calls that must reach every client go out as RPCs through the PhotonView, so
 * each client runs SkillCollected, SetMapName, RestartGame and the others locally against its own
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In the game scene Start overwrites most of these public fields with objects found by name, so
/// values set in the Inspector for them do not survive there.
/// </summary>
public class LevelManager : MonoBehaviour
{
    // This is our game logic. We find how many red and blue buildings there are (the game is over and you lose when any of the numbers is zero).
    public int numberOfRedBlocks;
    public int numberOfBlueBlocks;

    // This are text fields that are visible on screen
    public Text information;
    public Text myInfo;
    public Text logger;
    public Text winnerText;
    public Text playerScore;
    public Text playerName;
    public Text enemyScore;
    public Text enemyName;
    public Text txtPlayerName;

    // This variable can be 0 or 1. If it is 0, the first player can hit something and then the value will switch to 1, signaling to the OTHER player that it is his turn
    public int turn;

    // For networking in Photon
    public PhotonView m_PhotonView;

    // Graphical arrows that point to the player whose turn it is
    public GameObject playerArrow;
    public GameObject enemyArrow;

    /// <summary>
    /// Hidden by moving it to y 3000 and shown by moving it to the origin, rather than by
    /// deactivating it.
    /// </summary>
    public GameObject winnerBg;
    public GameObject winnerImage;

    /// <summary>
    /// This button and btnQuit are hidden by shrinking them to zero size and shown at 200x80 when a
    /// game is won.
    /// </summary>
    public GameObject btnPlayAgain;
    public GameObject btnQuit;
    public bool value;

    // Our audio source that we play when Canon fires
    public AudioSource explosion;
    public AudioSource scoredAudio;
    public AudioSource coinCollectedAudio;

    // Players A and B both have a Canon which we can access using this script
    public CanonBase playerCanon;
    public CanonBase enemyCanon;

    // List of users in the current game
    public PhotonPlayer[] users;

    // Players A and B names
    public string playerNameString;

    // An info structure that is created from the Launcher scene
    public GameObject playerInfo;

    // Sound on/off icons
    public SpriteRenderer audioOn;
    public SpriteRenderer audioOff;

    /// <summary>
    /// Start takes this Animator from optionBarClosed, the same object that optionButton refers to.
    /// </summary>
    public Animator animator;
    public GameObject optionBg;
    public GameObject optionButton;

    /// <summary>
    /// These panels are used only on Game_Start. The visible panel sits at x 500 and the others are
    /// parked at x 2500.
    /// </summary>
    public GameObject panelCredit;
    public GameObject panelGame;
    public GameObject panelSettings;

    /// <summary>
    /// Holds the map instance made by CreateMap. While it is null, hasGameStarted tries to build a
    /// map. RestartGame destroys it.
    /// </summary>
    public GameObject gameLevel;
    /// <summary>
    /// Score popups whose animators UpdateScore restarts: type 1 uses playerPlusOne, any other type
    /// uses enemyPlusOne.
    /// </summary>
    public GameObject playerPlusOne;
    public GameObject enemyPlusOne;

    /// <summary>
    /// Set by OnGameWin and cleared by Initialize. While it is true, Update stops right after the
    /// music handling.
    /// </summary>
    public bool isGameOver;

    // Audio
    public bool soundOn = true;
    /// <summary>
    /// Starts true, so the first ToggleMenu call collapses the option bar.
    /// </summary>
    public bool optionOn = true;

    /// <summary>
    /// Initialize parks this panel off screen; Update moves it into view each frame once the game
    /// has started.
    /// </summary>
    public GameObject emoPanel;
    public GameObject btnAngry;
    public GameObject btnCool;
    public GameObject btnHappy;
    public GameObject btnSad;

    /// <summary>
    /// SmileyUpdateSend animates these images on every client: type 0 is angry, 1 cool, 2 happy, 3
    /// sad.
    /// </summary>
    public GameObject imgAngry;
    public GameObject imgCool;
    public GameObject imgHappy;
    public GameObject imgSad;

    /// <summary>
    /// The master client picks this with Random.Range(1, 4). The integer overload excludes 4, so
    /// mapName ends up PlayableUnit_01, _02 or _03.
    /// </summary>
    public int mapPrefabNumber;
    public string mapName;

    /// <summary>
    /// Index of the visible tutorial image, kept in 1 to 6 by TutorialButtonClicked.
    /// </summary>
    public int imgTutorialNum;
    public GameObject getReadyGO;

    /// <summary>
    /// Indexed by skill type minus one: skill type n enables skill_buttons[n - 1].
    /// </summary>
    public Button[] skill_buttons;
    /// <summary>
    /// A value of 0 means no skill for that side. Otherwise it holds the skill type last received
    /// through SkillCollected.
    /// </summary>
    public int playerSkillAvailable;
    public int enemySkillAvailable;

    public bool skillButtonPressed;

    /// <summary>
    /// Update looks these up again every frame. GameObject.Find returns only active objects, so
    /// each one is null whenever its object is absent or inactive.
    /// </summary>
    public GameObject imgTutorial_01;
    public GameObject imgTutorial_02;
    public GameObject imgTutorial_03;
    public GameObject imgTutorial_04;
    public GameObject imgTutorial_05;
    public GameObject imgTutorial_06;

    /// <summary>
    /// CreateLuckyCoin and CreateLuckyCoinRPC have a parameter with the same name, which hides this
    /// field inside those methods.
    /// </summary>
    public float offset = 5;

    /// <summary>
    /// FireMissile raises this only when the local client owns the current turn.
    /// </summary>
    public bool fireBall;
    public bool showAds;

    /// <summary>
    /// Call this method to load a new level 
    /// </summary>
    public void LoadLevel(string name)
    {

		// This command makes sure that the PlayerInfo object (where we got the name) doesn't get destroyed when we join the game
		DontDestroyOnLoad(playerInfo);

        Debug.Log("New Level load: " + name);
        Application.LoadLevel(name);

        // Unless Application.loadedLevelName reports Game_Start, DisconnectUser drops the Photon
        // connection and destroys one canon.
        if (Application.loadedLevelName != "Game_Start")
        {
            DisconnectUser();
        }
    }

    /// <summary>
    /// Call this method to Quit the Game
    /// </summary>
    public void QuitRequest()
    {
        Debug.Log("Quit requested");
        // Application.Quit does nothing while running in the editor.
        Application.Quit();
    }

    /// <summary>
    /// Puts the match UI back into its waiting state. Winner overlay, play-again and quit buttons
    /// are hidden by moving or zero-sizing them, arrows hidden, scores shown as 0, skill buttons
    /// disabled, emote panel parked off screen. It reads fields that Start assigns, so it runs
    /// after those lookups, both from Start and from RestartGame.
    /// </summary>
    private void Initialize()
    {
        winnerText.text = string.Empty;
        winnerBg.transform.position = new Vector3(0, 3000, 0);
        winnerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        playerArrow.GetComponent<ArrowFlicker>().Hide();
        enemyArrow.GetComponent<ArrowFlicker>().Hide();
        imgTutorialNum = 1;
        // A value of -1 tells Update that the round has not begun. On the first frame where both
        // canons exist, it finds them, sets turn to 0 and gives the player canon the first shot.
        turn = -1;
        playerScore.text = 0.ToString();
        enemyScore.text = 0.ToString();

        foreach (Button button in skill_buttons)
        {
            button.interactable = false;
        }

        btnPlayAgain.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        btnQuit.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

        isGameOver = false;
        showAds = false;

        // x 2500 is off screen. Update moves the panel to (-300, -550) once play starts.
        emoPanel.GetComponent<RectTransform>().localPosition = new Vector3(2500, -1070, 0);
        getReadyGO.GetComponent<Text>().text = "Waiting for Player B";
        // Stopping the Animator holds the label in its waiting state until Update hides it at the
        // start of the round.
        getReadyGO.GetComponent<Animator>().Stop();
    }

    /// <summary>
    /// On Game_Start only the three menu panels are found and the game panel is shown. The early
    /// return skips every game lookup and Initialize, which is why Update also returns early on
    /// that scene. Otherwise every UI object is cached by scene name. A missing or inactive object
    /// makes the chained GetComponent calls throw.
    /// </summary>
    void Start()
    {
        // LoadLevel marks this object DontDestroyOnLoad, so the name entered in the Launcher scene
        // is still here after the scene change.
        playerInfo = GameObject.Find("playerInfo");

        if (Application.loadedLevelName == "Game_Start")
        {
            panelCredit = GameObject.Find("panelCredit");
            panelGame = GameObject.Find("panelGame");
            panelSettings = GameObject.Find("panelSettings");
            OpenGame();
            showAds = true;
            return;
        }

        m_PhotonView = GetComponent<PhotonView>();
        information = (GameObject.Find("informer")).GetComponent<Text>();
        myInfo = (GameObject.Find("myInfo")).GetComponent<Text>();
        logger = (GameObject.Find("logger")).GetComponent<Text>();

        winnerText = (GameObject.Find("winnerText")).GetComponent<Text>();
        winnerImage = GameObject.Find("winnerImage");

        playerScore = (GameObject.Find("playerScore")).GetComponent<Text>();
        enemyScore = (GameObject.Find("enemyScore")).GetComponent<Text>();

        playerName = (GameObject.Find("playerName")).GetComponent<Text>();
        enemyName = (GameObject.Find("enemyName")).GetComponent<Text>();

        playerArrow = (GameObject.Find("playerArrow"));
        enemyArrow = (GameObject.Find("enemyArrow"));

        winnerBg = (GameObject.Find("winnerBg"));

        explosion = (GameObject.Find("explosionAudio")).GetComponent<AudioSource>();
        scoredAudio = (GameObject.Find("scoredAudio")).GetComponent<AudioSource>();
        coinCollectedAudio = (GameObject.Find("coinCollectedAudio")).GetComponent<AudioSource>();

        audioOn = (GameObject.Find("soundOn")).GetComponent<SpriteRenderer>();
        audioOff = (GameObject.Find("soundOff")).GetComponent<SpriteRenderer>();
        animator = (GameObject.Find("optionBarClosed")).GetComponent<Animator>();
        optionBg = GameObject.Find("optionBarBg");
        optionButton = GameObject.Find("optionBarClosed");
        btnPlayAgain = GameObject.Find("btnPlayAgain");
        btnQuit = GameObject.Find("btnQuit");
        playerPlusOne = GameObject.Find("playerPlusOne");
        enemyPlusOne = GameObject.Find("enemyPlusOne");

        btnAngry = GameObject.Find("btnAngry");
        btnCool = GameObject.Find("btnCool");
        // btnHappy is looked up under the scene name btnLaugh.
        btnHappy = GameObject.Find("btnLaugh");
        btnSad = GameObject.Find("btnSad");

        imgAngry = GameObject.Find("imgAngry");
        imgCool = GameObject.Find("imgCool");
        imgHappy = GameObject.Find("imgHappy");
        imgSad = GameObject.Find("imgSad");
        emoPanel = GameObject.Find("emoPanel");

        getReadyGO = GameObject.Find("getReady");

        Initialize();
    }

    /// <summary>
    /// Panels are switched by position, not by activation: the chosen panel moves to x 500 and the
    /// other two to x 2500. OpenGame and OpenSettings follow the same pattern.
    /// </summary>
    public void OpenCredit()
    {
        panelCredit.GetComponent<RectTransform>().transform.localPosition = new Vector2(500, 0);
        panelGame.GetComponent<RectTransform>().transform.localPosition = new Vector2(2500, 0);
        panelSettings.GetComponent<RectTransform>().transform.localPosition = new Vector2(2500, 0);
    }

    public void OpenGame()
    {
        panelGame.GetComponent<RectTransform>().transform.localPosition = new Vector3(500, 0, 0);
        panelCredit.GetComponent<RectTransform>().transform.localPosition = new Vector3(2500, 0, 0);
        panelSettings.GetComponent<RectTransform>().transform.localPosition = new Vector3(2500, 0, 0);
    }

    public void OpenSettings()
    {
        panelSettings.GetComponent<RectTransform>().transform.localPosition = new Vector3(500, 0, 0);
        panelCredit.GetComponent<RectTransform>().transform.localPosition = new Vector3(2500, 0, 0);
        panelGame.GetComponent<RectTransform>().transform.localPosition = new Vector3(2500, 0, 0);
    }

    /// <summary>
    /// Flips soundOn and swaps the option_sound image to the audioOff or audioOn sprite. Update
    /// then stops or restarts the music on the next frame, and PlaySound checks the same flag.
    /// </summary>
    public void ToggleSound()
    {
        if (soundOn)
        {
            soundOn = false;
            GameObject.Find("option_sound").GetComponent<Image>().sprite = audioOff.sprite;
        }
        else
        {
            soundOn = true;
            GameObject.Find("option_sound").GetComponent<Image>().sprite = audioOn.sprite;
        }

    }
    /// <summary>
    /// Collapses the bar by zero-sizing its background and both buttons, and reopens it at 260x80
    /// and 70x70. Because these objects are only resized, never deactivated, GameObject.Find still
    /// finds option_quit and option_sound on the next call.
    /// </summary>
    public void ToggleMenu()
    {
        if (optionOn)
        {
            optionOn = false;
            optionButton.GetComponent<Animator>().SetBool("isMenuOpen", false);
            optionBg.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            GameObject.Find("option_quit").GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            GameObject.Find("option_sound").GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        }
        else
        {
            optionOn = true;
            optionButton.GetComponent<Animator>().SetBool("isMenuOpen", true);
            optionBg.GetComponent<RectTransform>().sizeDelta = new Vector2(260, 80);
            GameObject.Find("option_quit").GetComponent<RectTransform>().sizeDelta = new Vector2(70, 70);
            GameObject.Find("option_sound").GetComponent<RectTransform>().sizeDelta = new Vector2(70, 70);
        }
    }

    void Update()
    {
        // Escape always goes back to the menu through LoadLevel, which also disconnects.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            LoadLevel("Game_Start");
        }

        // These lookups run before the menu check, so TutorialButtonClicked has current references
        // on the menu scene too.
        imgTutorial_01 = GameObject.Find("imgTutorial_01");
        imgTutorial_02 = GameObject.Find("imgTutorial_02");
        imgTutorial_03 = GameObject.Find("imgTutorial_03");
        imgTutorial_04 = GameObject.Find("imgTutorial_04");
        imgTutorial_05 = GameObject.Find("imgTutorial_05");
        imgTutorial_06 = GameObject.Find("imgTutorial_06");

        if (Application.loadedLevelName == "Game_Start")
        {
            return;
        }

        // The music on the GameController-tagged object follows soundOn. It is stopped every frame
        // while sound is off, and restarted whenever sound is on but nothing is playing.
        if (!soundOn)
        {
            GameObject.FindGameObjectWithTag("GameController").GetComponent<AudioSource>().Stop();            
        }
        else
        {
            if (!GameObject.FindGameObjectWithTag("GameController").GetComponent<AudioSource>().isPlaying)
            {
                GameObject.FindGameObjectWithTag("GameController").GetComponent<AudioSource>().Play();
            }
        }

        // After a win nothing below runs, so scores, names and the winner text stay frozen until
        // Initialize clears the flag.
        if (isGameOver)
        {
            return;
        }

        if (hasGameStarted())
        {
            // This runs once per round. It finds both canons, gives the first turn to the player
            // canon, and hides the "waiting" label.
            if (turn < 0)
            {
                playerCanon = GameObject.FindGameObjectWithTag("playerCanon").GetComponent<CanonBase>();
                enemyCanon = GameObject.FindGameObjectWithTag("enemyCanon").GetComponent<CanonBase>();
                turn = 0;
                playerCanon.myTurn = true;
                getReadyGO.GetComponent<Text>().text = "Ready !";
                getReadyGO.SetActive(false);
            }

            // Losing the Photon connection mid-match runs DisconnectUser, which destroys a canon,
            // so hasGameStarted returns false on later frames.
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                Debug.Log("Disconnecting...");
                DisconnectUser();
            }

            emoPanel.GetComponent<RectTransform>().localPosition = new Vector3(-300, -550, 0);

            playerArrow.GetComponent<ArrowFlicker>().Show();

            // Red means playerBuilding and blue means enemyBuilding. Both are recounted from the
            // scene every frame rather than tracked by events.
            numberOfRedBlocks = (GameObject.FindGameObjectsWithTag("playerBuilding")).Length;
            numberOfBlueBlocks = (GameObject.FindGameObjectsWithTag("enemyBuilding")).Length;

            // Each score is five minus the opponent's remaining buildings. For example, 3 blue
            // buildings left shows the player 2.
            playerScore.text = (5 - numberOfBlueBlocks).ToString();
            enemyScore.text = (5 - numberOfRedBlocks).ToString();

            // The master client's name always goes in the player slot and the other client's name
            // in the enemy slot, on both screens. Each client uses its own PlayerInfo name for its
            // own slot, falls back to Player A or Player B when that name is empty, and publishes
            // the result as PhotonNetwork.playerName.
            if (PhotonNetwork.isMasterClient)
            {
                playerName.text = playerInfo.GetComponent<PlayerInfo>().name;
                enemyName.text = PhotonNetwork.otherPlayers[0].name.ToString();

                if (playerName.text == string.Empty)
                {
                    playerName.text = "Player A";
                    PhotonNetwork.playerName = "Player A";
                }
                else
                {
                    PhotonNetwork.playerName = playerName.text;
                }
            }
            else
            {
                playerName.text = PhotonNetwork.otherPlayers[0].name.ToString();
                enemyName.text = playerInfo.GetComponent<PlayerInfo>().name;
                if (enemyName.text == string.Empty)
                {
                    enemyName.text = "Player B";
                    PhotonNetwork.playerName = "Player B";
                }
                else
                {
                    PhotonNetwork.playerName = enemyName.text;
                }
            }

            ShowWhosTurn();
            WhoAmI();
            
            EnableDisableSmiley(turn);
            IsSkillAvailable();
            // Red at zero means the enemy side wins, and blue at zero means the player side wins.
            // If both reach zero in the same frame, neither branch runs.
            if (numberOfRedBlocks == 0 && numberOfBlueBlocks != 0)
            {
                OnGameWin(enemyName.text);
            }
            else if (numberOfBlueBlocks == 0 && numberOfRedBlocks != 0)
            {
                OnGameWin(playerName.text);
            }
        }
    }

    

    /// <summary>
    /// Emote buttons are enabled only on the client whose turn it is: the master client on turn 0,
    /// the other client on turn 1. On turn -1 or any other value, all four are disabled.
    /// </summary>
    private void EnableDisableSmiley(int whoseTurn)
    {
        if (whoseTurn == 0 && PhotonNetwork.isMasterClient)
        {
            btnAngry.GetComponent<Button>().interactable = true;
            btnCool.GetComponent<Button>().interactable = true;
            btnHappy.GetComponent<Button>().interactable = true;
            btnSad.GetComponent<Button>().interactable = true;
        }
        else if (whoseTurn == 1 && !PhotonNetwork.isMasterClient)
        {
            btnAngry.GetComponent<Button>().interactable = true;
            btnCool.GetComponent<Button>().interactable = true;
            btnHappy.GetComponent<Button>().interactable = true;
            btnSad.GetComponent<Button>().interactable = true;
        }
        else
        {
            btnAngry.GetComponent<Button>().interactable = false;
            btnCool.GetComponent<Button>().interactable = false;
            btnHappy.GetComponent<Button>().interactable = false;
            btnSad.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Setting isGameOver makes Update return early from the next frame on, so this overlay is
    /// applied once per win.
    /// </summary>
    private void OnGameWin(string winnerName)
    {
        isGameOver = true;
        winnerText.text = winnerName.ToUpper() + " WINS !";
        winnerBg.transform.position = new Vector3(0,0,0);
        winnerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        btnPlayAgain.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 80);
        btnQuit.GetComponent<RectTransform>().sizeDelta = new Vector2(200,80);
        myInfo.text = string.Empty;
        information.text = "Game Over";
        showAds = true;
    }

    /// <summary>
    /// Runs every frame: it disables every skill button, then enables at most one for the side
    /// whose turn it is. For example, turn 0 with playerSkillAvailable 2 enables skill_buttons[1].
    /// Stored skill types must lie between 1 and skill_buttons.Length.
    /// </summary>
    private void IsSkillAvailable()
    {
        foreach (Button button in skill_buttons)
        {
            button.interactable = false;
        }
        if (turn == 0 && playerSkillAvailable > 0)
        {
            skill_buttons[playerSkillAvailable - 1].interactable = true;
        }
        else if (turn == 1 && enemySkillAvailable > 0)
        {
            skill_buttons[enemySkillAvailable - 1].interactable = true;
        }
    }

    public void SkillButtonPressed()
    {
        skillButtonPressed = true;
    }

    public void SkillCollectedRPC(int skillType)
    {
        // PhotonTargets.All includes the sender, so the calling client stores the skill through
        // the same RPC as the other client.
        m_PhotonView.RPC("SkillCollected", PhotonTargets.All, skillType);
    }

    [PunRPC]
    public void SkillCollected(int skillType)
    {
        if (turn == 1)
        {
            playerSkillAvailable = skillType;
        }
        else if (turn == 0)
        {
            enemySkillAvailable = skillType;
        }
    }

    /// <summary>
    /// Returns false while either canon is missing, writing a status message to the screen. While
    /// only the player canon exists, the master client picks a map name once and re-sends it every
    /// frame through SetMapName. Once both canons exist, it builds the map if none is there yet and
    /// returns true.
    /// </summary>
    public bool hasGameStarted()
    {
        if (GameObject.FindGameObjectWithTag("enemyCanon") == null)
        {
            information.text = "Waiting for Player B...";

            if (GameObject.FindGameObjectWithTag("playerCanon") != null)
            {
                myInfo.text = "Server created !";
                if (PhotonNetwork.isMasterClient)
                {
                    if (mapName == string.Empty)
                    {
                        mapPrefabNumber = Random.Range(1, 4);
                        mapName = "PlayableUnit_0" + mapPrefabNumber;
                    }
                    // This RPC repeats every waiting frame, but SetMapName writes only while the
                    // canon's levelName is empty, so repeats change nothing once a name is set.
                    m_PhotonView.RPC("SetMapName", PhotonTargets.All, mapName);
                }
            }
            return false;
        }
        else if (GameObject.FindGameObjectWithTag("playerCanon") == null)
        {
            myInfo.text = "Other user disconnected, please restart the game!";
            return false;
        }
        else
        {
            if (gameLevel == null)
                CreateMap();
        }
        return true;
    }

    /// <summary>
    /// Loads the prefab named by the player canon's levelName from Resources and places it at the
    /// origin. If levelName is still empty, nothing is created, gameLevel stays null, and
    /// hasGameStarted tries again on the next frame.
    /// </summary>
    public void CreateMap()
    {
        if (GameObject.FindGameObjectWithTag("playerCanon") != null)
        {
            string gameLevelName = GameObject.FindGameObjectWithTag("playerCanon").GetComponent<CanonBase>().levelName;
            if (gameLevelName != string.Empty)
            {
                gameLevel = Instantiate(Resources.Load(gameLevelName, typeof(GameObject)), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            }
        }
    }

    [PunRPC]
    public void SetMapName(string name)
    {
        // Only fills an empty levelName, so on each client the first name received sticks.
        if (GameObject.FindGameObjectWithTag("playerCanon") != null && GameObject.FindGameObjectWithTag("playerCanon").GetComponent<CanonBase>().levelName == string.Empty )
        {
            GameObject.FindGameObjectWithTag("playerCanon").GetComponent<CanonBase>().levelName = name;
        }
    }

    [PunRPC]
    public void DisconnectUser()
    {
        PhotonNetwork.Disconnect();
        if (PhotonNetwork.isMasterClient)
        {
            Destroy(GameObject.FindGameObjectWithTag("playerCanon"));
            information.text = "Player A Disconnected !";
        }
        else
        {
            Destroy(GameObject.FindGameObjectWithTag("enemyCanon"));
            information.text = "Player B Disconnected !";
        }
    }

    // Switch turn, now it is this players turn
    [PunRPC]
    public void SwitchTurn(string a)
    {
        if (turn == 0)
        {
            turn = 1;
            if (playerCanon.myTurn)
            {
                enemyCanon.myTurn = true;
                playerCanon.myTurn = false;
            }
            else
            {
                enemyCanon.myTurn = false;
                playerCanon.myTurn = true;
            }
        }
        else if (turn == 1)
        {
            turn = 0;
            if (playerCanon.myTurn)
            {
                enemyCanon.myTurn = true;
                playerCanon.myTurn = false;
            }
            else
            {
                enemyCanon.myTurn = false;
                playerCanon.myTurn = true;
            }
        }
    }

    /// <summary>
    /// Sends two RPCs to every client in this order: a map-name RPC with an empty string, then
    /// RestartGame.
    /// </summary>
    public void PlayAgain()
    {
        m_PhotonView.RPC("SetMapName", PhotonTargets.All, string.Empty);
        m_PhotonView.RPC("RestartGame", PhotonTargets.All, string.Empty);
    }


    // Restart game by resetting all state values to their initial conditions
    [PunRPC]
    public void RestartGame(string a)
    {
        GameObject ball = GameObject.FindGameObjectWithTag("enemyBall");

        if (ball != null)
        {
            Destroy(ball);
        }

        if (gameLevel != null)
        {
            Destroy(gameLevel.gameObject);
            Initialize();
        }        
    }

    // Activate the Canon for whose turn it is
    private void ActivateCanon(GameObject go)
    {
        playerCanon.myTurn = false;
        enemyCanon.myTurn = false;
    }

    /// <summary>
    /// The master client aims at blue (enemyBuilding) relics and the other client at red
    /// (playerBuilding) relics.
    /// </summary>
    private void WhoAmI()
    {
        if (PhotonNetwork.isMasterClient)
        {
            myInfo.text = "Destroy all the blue relics, to Win the match !";
        }
        else
        {
            myInfo.text = "Destroy all the red relics, to Win the match !";
        }
    }

    /// <summary>
    /// Both arrows are hidden first. An arrow is shown again only on the client whose turn it is:
    /// the master sees playerArrow on turn 0, the other client sees enemyArrow on turn 1. The
    /// waiting client sees no arrow, only the turn text.
    /// </summary>
    private void ShowWhosTurn()
    {
        playerArrow.GetComponent<ArrowFlicker>().Hide();
        enemyArrow.GetComponent<ArrowFlicker>().Hide();

        if (turn == 0)
        {
            information.text = playerName.text + "'s turn...";
            if(amIPlayerA())
            {
                playerArrow.GetComponent<ArrowFlicker>().Show();
                enemyArrow.GetComponent<ArrowFlicker>().Hide();
            }
        }
        else if (turn == 1)
        {
            information.text = enemyName.text + "'s turn...";
            if (!amIPlayerA())
            {
                playerArrow.GetComponent<ArrowFlicker>().Hide();
                enemyArrow.GetComponent<ArrowFlicker>().Show();
            }
        }
    }

    /// <summary>
    /// Steps the tutorial index by type and wraps it: from 6 with +1 it goes to 7, then 1; from 1
    /// with -1 it goes to 0, then 6. The wrap is a single reset, not a modulo, so a step of +8 from
    /// 1 gives 9 and lands on 1. The chosen image is sized to 726.6x396.9 and the other five to
    /// zero.
    /// </summary>
    public void TutorialButtonClicked(int type)
    {
        imgTutorialNum += type;

        if (imgTutorialNum < 1)
        {
            imgTutorialNum = 6;
        }
        else if (imgTutorialNum > 6)
        {
            imgTutorialNum = 1;
        }

        if (imgTutorialNum == 1)
        {
            imgTutorial_01.GetComponent<RectTransform>().sizeDelta = new Vector2(726.6f, 396.9f);
            imgTutorial_02.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_03.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_04.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_05.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_06.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        }
        else if (imgTutorialNum == 2)
        {
            imgTutorial_02.GetComponent<RectTransform>().sizeDelta = new Vector2(726.6f, 396.9f);
            imgTutorial_01.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_03.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_04.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_05.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_06.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        }
        else if (imgTutorialNum == 3)
        {
            imgTutorial_03.GetComponent<RectTransform>().sizeDelta = new Vector2(726.6f, 396.9f);
            imgTutorial_02.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_01.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_04.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_05.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_06.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        }
        else if (imgTutorialNum == 4)
        {
            imgTutorial_04.GetComponent<RectTransform>().sizeDelta = new Vector2(726.6f, 396.9f);
            imgTutorial_02.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_03.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_01.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_05.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_06.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        }
        else if (imgTutorialNum == 5)
        {
            imgTutorial_05.GetComponent<RectTransform>().sizeDelta = new Vector2(726.6f, 396.9f);
            imgTutorial_02.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_03.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_04.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_01.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_06.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        }
        else if (imgTutorialNum == 6)
        {
            imgTutorial_06.GetComponent<RectTransform>().sizeDelta = new Vector2(726.6f, 396.9f);
            imgTutorial_05.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_02.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_03.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_04.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            imgTutorial_01.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        }
    }

    /// <summary>
    /// Player A is whichever client is Photon's master client.
    /// </summary>
    public bool amIPlayerA()
    {
        return PhotonNetwork.isMasterClient;
    }

    /// <summary>
    /// Type 0 plays the explosion, 1 plays the explosion and the score sound, 3 the coin sound, and
    /// any other type, 2 included, the score sound. Nothing plays while soundOn is false.
    /// </summary>
    public void PlaySound(int type)
    {
        if (!soundOn)
        {
            return;
        }
        else
        {
            if (type == 0)
            {
                explosion.Play();
            }
            else if (type == 1)
            {
                explosion.Play();
                scoredAudio.Play();
            }
            else if (type == 3)
            {
                coinCollectedAudio.Play();
            }
            else
            {
                scoredAudio.Play();
            }
        }
    }

    /// <summary>
    /// Type 1 restarts the player's +1 popup animation and any other type restarts the enemy's.
    /// </summary>
    public void UpdateScore(int type)
    {
        if (type == 1)
        {
            playerPlusOne.GetComponent<Animator>().Play(0);
        }
        else
        {
            enemyPlusOne.GetComponent<Animator>().Play(0);
        }
    }


    public void SmileyUpdate(int type)
    {
        // Broadcast to all clients, the sender included, so both screens play the same emote.
        m_PhotonView.RPC("SmileyUpdateSend", PhotonTargets.All, type);
    }

    [PunRPC]
    public void SmileyUpdateSend(int type)
    {
        if (type == 0)
        {
            imgAngry.GetComponent<Animator>().Play(0);
        }
        else if (type == 1)
        {
            imgCool.GetComponent<Animator>().Play(0);
        }
        else if (type == 2)
        {
            imgHappy.GetComponent<Animator>().Play(0);
        }
        else if (type == 3)
        {
            imgSad.GetComponent<Animator>().Play(0);
        }
    }
    
    public void CreateLuckyCoinRPC(float offset)
    {
        m_PhotonView.RPC("CreateLuckyCoin", PhotonTargets.All, offset);
    }

    [PunRPC]
    public void CreateLuckyCoin(float offset)
    {
        Vector3 origin = new Vector3(12, 33, 32);
        origin.x += offset*2;
        origin.y += offset;

        if (GameObject.FindGameObjectsWithTag("skills").Length < 4)
        {
            Instantiate(Resources.Load("GoldCoin_N", typeof(GameObject)), origin, Quaternion.identity);
        }
    }

    /// <summary>
    /// Same ownership rule as the emote buttons: the master client may fire on turn 0 and the other
    /// client on turn 1. Otherwise the call changes nothing.
    /// </summary>
    public void FireMissile()
    {
        if (PhotonNetwork.isMasterClient && turn == 0)
        {
            fireBall = true;
        }
        else if (!PhotonNetwork.isMasterClient && turn == 1)
        {
            fireBall = true;
        }
    }
}
