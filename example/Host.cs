// The console host. It plays the Unity engine's part and no more: it builds the scenes and prefabs that
// the scripts look up (blank placeholders where the art would be), feeds the player's input from
// standard input, one command a line, runs the frames and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    public static void Main(string[] args)
    {
        // The side is chosen before the scene is built, because Build and Canon read
        // isMasterClient to decide which canon this client owns.
        PhotonNetwork.isMasterClient = !args.Contains("--client");
        // The first argument that is not --client names the starting scene, so "--client Game" and
        // "Game --client" both start Game as a client; with no such argument the menu scene is
        // loaded.
        Start(args.FirstOrDefault(a => a != "--client") ?? "Game_Start");
        string line;
        // Input ends at end of stream or once a script calls Application.Quit, which sets
        // isQuitting.
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            // A command that throws (a missing word, a bad number, an object not found) is
            // reported and the loop goes on to the next line.
            try { Do(line); }
            catch (Exception e) { Console.WriteLine("cannot do '" + line + "': " + e.Message); }
        }
    }

    public static void Start(string scene)
    {
        // Clearing first removes the previous run's objects, pending destroys, input and time;
        // AddPrefabs then replaces any prefab stored under the same path.
        Engine.Reset();
        AddPrefabs();
        // The builder must be set before LoadScene, which calls it; later Application.LoadLevel
        // calls go through it too.
        Engine.sceneBuilder = Build;
        Engine.LoadScene(scene);
        // This first frame sends Start to every component the scene was built with.
        Engine.Frame();
    }

    /// <summary>One input command, as the player, the screen's buttons or the network would give it.</summary>
    public static void Do(string line)
    {
        // Repeated spaces collapse, and a blank line gives no words, so FirstOrDefault is null and
        // the command does nothing.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = string.Join(" ", w.Skip(1));
        switch (w.FirstOrDefault())
        {
            case null: break;
            // The whole rest of the line is the name, so it may contain spaces.
            case "name": GameObject.Find("playerInfo").GetComponent<PlayerInfo>().name = rest; break;
            case "click":
                var manager = Object.FindObjectOfType<LevelManager>();
                // FindObjectOfType also matches LevelManagerSP. The count of words after the
                // method name picks the overload, e.g. "click SetMapName 2" looks for SetMapName
                // with one parameter.
                Engine.Send(manager, w[1], Args(Engine.FindMethod(manager.GetType(), w[1], w.Length - 2), w.Skip(2).ToArray()));
                break;
            // Screen coordinates; the camera's ScreenToWorldPoint adds its own position, so mouse
            // 5 2 becomes (5, 2, -10) in the world.
            case "mouse": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0); break;
            // A release counts as GetMouseButtonUp only if the button was held, and that flag is
            // cleared at the end of the next frame.
            case "press": case "release": Input.SetMouseButton(int.Parse(w[1]), w[0] == "press"); break;
            case "key": Input.PressKey(Enum.Parse<KeyCode>(w[1])); break;
            case "join":
                // The single opponent replaces any earlier one, and its canon is added: the master
                // owns playerCanon, so its opponent gets enemyCanon, and a client's opponent gets
                // playerCanon.
                PhotonNetwork.otherPlayers = new[] { new PhotonPlayer(rest) };
                Canon(PhotonNetwork.isMasterClient ? "enemyCanon" : "playerCanon");
                break;
            case "drop": PhotonNetwork.connectionState = ConnectionState.Disconnected; break;
            case "rpc":
                // The word is tried as an object name first, then as a tag.
                GameObject target = GameObject.Find(w[1]) ?? GameObject.FindGameObjectWithTag(w[1]);
                // The [PunRPC] method is looked up only to learn its parameter types; the call
                // itself goes through the target's PhotonView.
                MethodInfo rpc = target.GetComponents<Component>().SelectMany(c => c.GetType().GetMethods())
                    .First(m => m.Name == w[2] && m.IsDefined(typeof(PunRPC)));
                target.GetComponent<PhotonView>().RPC(w[2], PhotonTargets.All, Args(rpc, w.Skip(3).ToArray()));
                break;
            case "frames":
                // Stops early if a script quits during these frames.
                for (int i = 0; i < int.Parse(w[1]) && !Application.isQuitting; i++) Engine.Frame();
                break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    /// <summary>
    /// Invariant culture, so "1.5" parses the same in every locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // The words as the handler's parameters: a Vector3 takes three numbers, a missing string is empty.
    static object[] Args(MethodInfo method, string[] words)
    {
        ParameterInfo[] parameters = method.GetParameters();
        var args = new object[parameters.Length];
        int k = 0;
        // k runs separately from i because a Vector3 parameter uses three words: for (Vector3,
        // string) and the words "1 2 3 hi", the result is (1, 2, 3) and "hi".
        for (int i = 0; i < args.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (type == typeof(Vector3)) args[i] = new Vector3(Number(words[k++]), Number(words[k++]), Number(words[k++]));
            else args[i] = k < words.Length ? Convert.ChangeType(words[k++], type, CultureInfo.InvariantCulture) : "";
        }
        return args;
    }

    static GameObject[] Many(string names, params Type[] types) => names.Split(' ').Select(n => new GameObject(n, types)).ToArray();

    /// <summary>
    /// The default z of 32 puts objects on the plane where the maps stand.
    /// </summary>
    static GameObject At(this GameObject g, float x, float y, float z = 32)
    {
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    static void Build(string scene)
    {
        if (scene == "Game_Start" || scene == "Game")
        {
            // LoadScene removes everything that was not kept, so a playerInfo found here survived
            // the previous load; the check stops a second one being made.
            if (GameObject.Find("playerInfo") == null) new GameObject("playerInfo", typeof(PlayerInfo));
            GameObject[] pages = Many("imgTutorial_01 imgTutorial_02 imgTutorial_03 imgTutorial_04 imgTutorial_05 imgTutorial_06", typeof(RectTransform));
            // Only the first tutorial page keeps its size; the others show as collapsed.
            foreach (GameObject page in pages.Skip(1)) page.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        }
        if (scene == "Game_Start")
        {
            // The menu's LevelManager has no PhotonView, and the menu gets no camera because of
            // the return.
            new GameObject("LevelManager", typeof(LevelManager));
            Many("panelGame panelCredit panelSettings", typeof(RectTransform));
            return;
        }
        // The camera sits 42 units in front of the z = 32 plane, looking along +z.
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.At(0, 0, -10);
        if (scene == "test")
        {
            new GameObject("ball", typeof(Rigidbody), typeof(SphereCollider), typeof(test)).At(0, 3);
            return;
        }
        // The box is centred at y -5 and is 10 high, so its top is at y 0, where the buildings
        // stand; it is 400 wide and spans z 22 to 42.
        new GameObject("ground", typeof(BoxCollider), typeof(AudioSource), typeof(PhotonView), scene == "Game_SP" ? typeof(CheckCollisionSP) : typeof(CheckCollision)) { tag = "GameController" }
            .At(12, -5).GetComponent<BoxCollider>().size = new Vector3(400, 10, 20);
        // A length of 1 makes isPlaying turn false one second after Play.
        foreach (GameObject sound in Many("explosionAudio scoredAudio coinCollectedAudio", typeof(AudioSource))) sound.GetComponent<AudioSource>().length = 1;
        Many("playerPlusOne enemyPlusOne", typeof(RectTransform), typeof(Animator));
        new GameObject("powerLevel", typeof(RectTransform), typeof(Slider));
        new GameObject("btnFire", typeof(RectTransform), typeof(Button));
        new GameObject("cursor");
        if (scene == "Game_SP")
        {
            new GameObject("LevelManager", typeof(LevelManagerSP));
            Canon("playerCanon");
            Canon("enemyCanon");
            return;
        }
        // The network match, in a new room that only this client has joined so far.
        PhotonNetwork.otherPlayers = new PhotonPlayer[0];
        PhotonNetwork.connectionState = ConnectionState.Connected;
        // A PhotonView lets RPC calls reach the LevelManager.
        var levelManager = new GameObject("LevelManager", typeof(LevelManager), typeof(PhotonView)).GetComponent<LevelManager>();
        levelManager.skill_buttons = Many("skill_1 skill_2 skill_3", typeof(RectTransform), typeof(Button)).Select(b => b.GetComponent<Button>()).ToArray();
        Many("informer myInfo logger winnerText playerScore enemyScore playerName enemyName", typeof(RectTransform), typeof(Text));
        new GameObject("getReady", typeof(RectTransform), typeof(Text), typeof(Animator));
        Many("winnerImage option_sound", typeof(RectTransform), typeof(Image));
        Many("winnerBg emoPanel optionBarBg option_quit", typeof(RectTransform));
        new GameObject("optionBarClosed", typeof(RectTransform), typeof(Animator));
        Many("btnPlayAgain btnQuit btnAngry btnCool btnLaugh btnSad", typeof(RectTransform), typeof(Button));
        Many("imgAngry imgCool imgHappy imgSad", typeof(RectTransform), typeof(Animator));
        Many("playerArrow enemyArrow", typeof(SpriteRenderer), typeof(ArrowFlicker));
        // Each sprite is named after its icon, so Show can print which one option_sound displays;
        // it starts with soundOn.
        foreach (GameObject icon in Many("soundOn soundOff", typeof(SpriteRenderer)))
            icon.GetComponent<SpriteRenderer>().sprite = new Sprite { name = icon.name };
        GameObject.Find("option_sound").GetComponent<Image>().sprite = GameObject.Find("soundOn").GetComponent<SpriteRenderer>().sprite;
        // Only this client's own canon is placed here; join adds the other one.
        Canon(PhotonNetwork.isMasterClient ? "playerCanon" : "enemyCanon");
    }

    static void Canon(string tag)
    {
        // The player canon stands at x -12 and the enemy canon at x 36, one unit up. LoadScene
        // sets loadedLevelName before building, so the prefab matches the scene, including when
        // join calls this later.
        new GameObject(tag, typeof(CanonBase)) { tag = tag }.At(tag == "playerCanon" ? -12 : 36, 1)
            .GetComponent<CanonBase>().ballPrefab = Application.loadedLevelName == "Game_SP" ? "bomberSP" : "bomber";
    }

    static void AddPrefabs()
    {
        // The two ball prefabs are the same except for their script.
        foreach (var (path, script) in new[] { ("bomber", typeof(bomber)), ("bomberSP", typeof(bomber_SP)) })
        {
            // A prefab is kept outside the scene, so its components get no Awake or Start until
            // Instantiate copies it.
            GameObject ball = Resources.Add(path);
            ball.tag = "ball";
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<SphereCollider>();
            ball.AddComponent<PhotonView>();
            AudioSource flight = ball.AddComponent<AudioSource>();
            flight.length = 1;
            // A full pull carries the ball across the field.
            dynamic controller = ball.AddComponent(script);
            controller.thrust = 85f;
            controller.flight = flight;
        }
        Resources.Add("explosion").AddComponent<explosion>();
        foreach (string effect in new[] { "EffectDead", "BlueDead", "RedDead" }) Resources.Add(effect).AddComponent<DeadTime_03>().deadTime = 1;
        GameObject coin = Resources.Add("GoldCoin_N");
        coin.tag = "skills";
        // As a trigger, the coin gets OnTriggerEnter and does not stop a ball that touches it.
        var trigger = coin.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 1;

        // Three layouts on the plane z = 32: five red buildings on the left, five blue ones mirrored on
        // the right, and breakables over a floor strip in the middle.
        for (int k = 1; k <= 3; k++)
        {
            // PlayableUnit_01 to PlayableUnit_03, the names LevelManagerSP builds from
            // Random.Range(1, 4).
            GameObject map = Resources.Add("PlayableUnit_0" + k);
            for (int i = 0; i < 5; i++)
            {
                // Heights cycle from 3 to 5. For k = 1: i = 0 gives height 4 at x -34, and i = 4
                // gives height 5 at x -18. The mirror 24 - x puts the blue ones at 58 down to 42,
                // symmetric about x 12, and each layout shifts x by 2.
                float height = 3 + (i + k) % 3, x = -34 + 4 * i + 2 * (k - 1);
                Part(map, "playerBuilding", x, height, typeof(Enemy));
                Part(map, "enemyBuilding", 24 - x, height, typeof(Enemy));
            }
            // Part places the floor at y 0.25, then its box is widened to 14 by 0.5 by 6.
            Part(map, "Floor", 12, 0.5f).GetComponent<BoxCollider>().size = new Vector3(14, 0.5f, 6);
            for (int i = -1; i <= 1; i++)
            {
                // For k = 1 the breakables stand at x 7, 11 and 15; for k = 2 at 8, 12 and 16.
                GameObject breakable = Part(map, "breakable", 12 + 4 * i + k - 2, 1.5f, typeof(Rigidbody), typeof(breakables));
                // Raised from y 0.75 by 2.75 or 3.75 (for k = 1: 3.5, 4.5, 3.5). A body sleeps
                // until a force wakes it, so they stay up.
                breakable.transform.position += Vector3.up * (2.75f + (i + k) % 2);
            }
        }
    }

    // A box of the given height standing on the ground at x.
    static GameObject Part(GameObject map, string tag, float x, float height, params Type[] types)
    {
        var part = new GameObject(tag) { tag = tag };
        // The prefab root is at the origin, so the world positions set next are also offsets from
        // wherever the map is instantiated.
        part.transform.parent = map.transform;
        // The centre at half the height puts the bottom at y 0: height 4 spans 0 to 4. Buildings
        // are 2 wide and breakables 1.5.
        part.At(x, height / 2).AddComponent<BoxCollider>().size = new Vector3(tag == "breakable" ? 1.5f : 2, height, 2);
        foreach (Type type in types) part.AddComponent(type);
        return part;
    }

    static void Show()
    {
        // A snapshot of the active, undestroyed objects, which every Line call filters.
        var objects = Engine.Objects().ToList();
        void Line(string label, Func<GameObject, bool> which, Func<GameObject, string> what)
        {
            string items = string.Join(", ", objects.Where(which).Select(what));
            // A category with no matching object prints nothing.
            if (items != "") Console.WriteLine(label + ": " + items);
        }
        var manager = Object.FindObjectOfType<LevelManager>();
        // The turn is shown only when a LevelManager or LevelManagerSP exists.
        Console.WriteLine("-- " + Application.loadedLevelName + (manager == null ? "" : ", turn " + manager.turn + (manager.isGameOver ? ", game over" : "")));
        Line("texts", g => g.GetComponent<Text>()?.text.Length > 0, g => g.name + " \"" + g.GetComponent<Text>().text + "\"");
        // Being on screen is judged by position: panels moved to x 500, winnerBg at y 0, emoPanel
        // slid to a negative x, and arrows whose renderer is enabled.
        Line("on screen", g => g.name.StartsWith("panel") && g.transform.localPosition.x == 500 || g.name == "winnerBg" && g.transform.position.y == 0
            || g.name == "emoPanel" && g.transform.localPosition.x < 0 || g.GetComponent<ArrowFlicker>() != null && g.GetComponent<SpriteRenderer>().enabled, g => g.name);
        Line("collapsed", g => g.GetComponent<RectTransform>()?.sizeDelta.x == 0, g => g.name);
        Line("enabled buttons", g => g.GetComponent<Button>()?.interactable == true, g => g.name);
        Line("power", g => g.GetComponent<Slider>() != null, g => g.GetComponent<Slider>().value.ToString("0.00", CultureInfo.InvariantCulture));
        Line("option_sound shows", g => g.name == "option_sound", g => g.GetComponent<Image>().sprite?.name ?? "nothing");
        Line("playing", g => g.GetComponent<AudioSource>()?.isPlaying == true || g.GetComponent<Animator>()?.isPlaying == true, g => g.name);
        // A line counts once its second point has been moved away from the origin.
        Line("aim lines", g => g.GetComponent<LineRenderer>() is LineRenderer line && line.GetPosition(1).magnitude > 0, g => g.GetComponent<LineRenderer>().GetPosition(0) + " to " + g.GetComponent<LineRenderer>().GetPosition(1));
        Line("balls", g => g.GetComponent<bomber>() != null || g.GetComponent<bomber_SP>() != null, g => g.tag + " " + g.transform.position);
        // Each building is shown as the first letter of its tag, p or e, and its x.
        Line("buildings", g => g.tag.EndsWith("Building"), g => g.tag[0] + "@" + g.transform.position.x);
        Line("breakables", g => g.tag == "breakable", g => g.transform.position.ToString());
        Line("coins", g => g.tag == "skills", g => g.transform.position.ToString());
        Line("test ball", g => g.GetComponent<test>() != null, g => g.transform.position.ToString());
    }
}
