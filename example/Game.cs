// The example plays the host's part: it holds the two levels that the scene files would hold, their
// serialized fields set as a scene sets them, and feeds the input typed on stdin to the frame loop,
// one line a step: a frame count and the keys held (left right jump fire1 fire2 ctrl esc).
using System;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Layer numbers: Players and Enemies also serve as bit positions for attack layer masks (1
    /// &lt;&lt; 10, 1 &lt;&lt; 11), and Ground is the layer the player can jump from.
    /// </summary>
    const int Ground = 8, Players = 10, Enemies = 11;
    /// <summary>
    /// Level reassigns these each time it builds a level, and Play and the tests read them. In
    /// Level 1, remote and victim are null.
    /// </summary>
    public static GameObject player, target, remote, victim, platform, camera;

    public static void Main()
    {
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Play(line));
        }
    }

    /// <summary>
    /// Both flags are static, so they are reset here before every start, including the one each
    /// test runs. Each scene name is paired with the delegate that builds it.
    /// </summary>
    public static void Start()
    {
        PauseMenu.GameIsPaused = false; // as in a new play session
        PhotonNetwork.IsMasterClient = true; // this client opened the room
        Engine.Start(("Level 1", () => Level(false)), ("Level 2", () => Level(true)));
    }

    /// <summary>
    /// An empty line fails at words[0], and a first word that is not a number makes int.Parse
    /// throw. For example, "10 right" gives the count 10 and the keys ["right"].
    /// </summary>
    public static string Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Engine.Run(int.Parse(words[0]), words.Skip(1).ToArray());
        // The line is built from the fields that Level last assigned. The tag search finds only
        // active objects, so the inactive spawn prefab is never counted.
        return $"{SceneManager.GetActiveScene().name} t={Time.time:0.00} pos={player.transform.position} " +
            $"vel={player.GetComponent<Rigidbody2D>().velocity} health={player.GetComponent<Slider>().value} " +
            $"facing={(player.GetComponent<SpriteRenderer>().flipX ? "left" : "right")} anim={player.GetComponent<Animator>().currentState} " +
            $"parent={player.transform.parent?.gameObject.name ?? "none"} paused={PauseMenu.GameIsPaused} " +
            $"collectibles={GameObject.FindGameObjectsWithTag("Collectible").Length} target={target.GetComponent<Slider>().value} " +
            $"camera={camera.transform.position}";
    }

    // Level 1: single player, PUN offline, against an enemy; Level 2: against another client's player
    static void Level(bool multiplayer)
    {
        // A box's position is its centre. This ground spans x -42..12 and the next spans 22..38,
        // both with their tops at y 0. The gap between them holds the platform, and the death zone
        // lies below it.
        Box("Ground", -15, -1, 54, 2, Ground);
        Box("Ground", 30, -1, 16, 2, Ground);
        Box("Trap", 4, 0.25f, 1, 0.5f, Enemies).tag = "Trap";
        Collectible(2);
        Collectible(6);
        // The collectible at x 0 is the spawn prefab. It is deactivated so it stays out of play,
        // and it is registered under its name, "Collectible", for PhotonNetwork.Instantiate, which
        // clones and activates it.
        var prefab = Collectible(0);
        prefab.SetActive(false);
        PhotonNetwork.prefabs[prefab.name] = prefab;
        Add<mp_RandomSpawner>(Box("Spawner", -20, 10, 0, 0), ("krokkete", prefab), ("spawnCooldown", 5f), ("x", 10), ("y", 5));

        // The platform is on the Ground layer so the player can jump from it. The trigger box
        // spans y 0..0.5, the band just above the platform's solid top.
        platform = Box("Platform", 13, -0.25f, 2, 0.5f, Ground);
        Add<BoxCollider2D>(platform, ("size", new Vector2(2, 0.5f)), ("offset", new Vector2(0, 0.5f)), ("isTrigger", true));
        // The platform starts at the second waypoint (x 13), so its first trip goes to x 21.
        var waypoints = new[] { Box("Waypoint", 21, -0.25f, 0, 0), Box("Waypoint", 13, -0.25f, 0, 0) };
        Add<mp_WaypointFollower>(platform, ("waypoints", waypoints), ("speed", 2f));
        platform.AddComponent<mp_StickyPlatform>();

        var deathZone = Box("Death Zone", 17, -8, 12, 2, 0, true);
        deathZone.AddComponent<mp_death>();
        Add<PhotonView>(deathZone, ("IsMine", true));
        var finish = Box("Finish", -8, 0.5f, 1, 1, 0, true);
        Sound(finish, "finish");
        finish.AddComponent<mp_finish>();

        // ViewIDs pair the copies: target and victim share 2, while player and remote share 1.
        // Only player's view is mine.
        target = multiplayer ? Player(-2, false, 2, true) : Enemy(-2);
        remote = multiplayer ? Player(-35, false, 1, true) : null; // the other client's copy of our player
        victim = multiplayer ? Player(-30, false, 2, true) : null; // the target's copy on its own client
        player = Player(0, true, 1, multiplayer);
        camera = Box("Main Camera", 0, 0, 0, 0);
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<mp_CameraController>();
        var menu = Box("Pause Menu", 0, 0, 0, 0);
        menu.SetActive(false);
        Add<PauseMenu>(Box("Canvas", 0, 0, 0, 0), ("pauseMenuUI", menu));
    }

    /// <summary>
    /// Each animation entry is a clip name, a length in seconds and an optional method name. The
    /// death test expects "RestartLevel" to reload the level when the clip ends.
    /// </summary>
    static GameObject Player(float x, bool mine, int viewId, bool multiplayer)
    {
        var player = Body("Player", x, Players);
        player.tag = "Player";
        var controller = player.GetComponent<Animator>().controller;
        controller["attack1"] = ("player_attack 0", 0.4f, null);
        controller["attack2"] = ("player_attack 1", 0.5f, null);
        controller["jumpattack"] = ("player_jumpattack", 0.4f, null);
        controller["hurt"] = ("player_hurt", 0.2f, null);
        controller["death"] = ("player_death", 1f, "RestartLevel");
        // The order (jump, footstep, footstep) is the order in which mp_PlayerMovement receives
        // its SoundEffect array.
        var sounds = new[] { Sound(player, "jump"), Sound(player, "footstep"), Sound(player, "footstep") };
        // the attack updates before the movement, so that it stops the movement from its first frame
        var attack = new (string, object)[]
        {
            ("attackCooldown", 0.5f), ("range", 1f), ("colliderDistance", 1.2f), ("hitSound", Sound(player, "hit")),
            ("attack1Damage", 20), ("attack2Damage", 30), ("attack3Damage", 25),
        };
        // In multiplayer, the attack hits the Players layer. Alone, it hits the Enemies layer and
        // also gets the body's collider. The tests expect damage of 20 for fire1, 30 for fire2 and
        // 25 for a jump attack.
        if (multiplayer)
        {
            Add<mp_PlayerAttack>(player, attack.Append(("enemyLayer", (LayerMask)(1 << Players))).ToArray());
        }
        else
        {
            Add<PlayerAttack>(player, attack.Append(("enemyLayer", (LayerMask)(1 << Enemies)))
                .Append(("boxCollider", player.GetComponent<BoxCollider2D>())).ToArray());
        }
        // The tests expect these values as velocities: 7 when running, 14 on the first jump frame
        // and 20 while dashing.
        Add<mp_PlayerMovement>(player, ("moveSpeed", 7f), ("jumpForce", 14f), ("jumpableGround", (LayerMask)(1 << Ground)),
            ("dashSpeed", 20f), ("dashlength", 0.2f), ("dashCooldown", 1f), ("SoundEffect", sounds));
        Health(player, "player");
        Add<ItemCollector>(player, ("collectionSoundEffect", Sound(player, "collect")));
        Add<PhotonView>(player, ("ViewID", viewId), ("IsMine", mine));
        return player;
    }

    static GameObject Enemy(float x)
    {
        var enemy = Body("Enemy", x, Enemies);
        var controller = enemy.GetComponent<Animator>().controller;
        controller["hurt"] = ("enemy_hurt", 0.2f, null);
        controller["death"] = ("enemy_death", 1f, null);
        Health(enemy, "enemy");
        return enemy;
    }

    /// <summary>
    /// A 1×1 box centred at y 0.5 rests its bottom on the ground's top at y 0.
    /// </summary>
    static GameObject Body(string name, float x, int layer)
    {
        var body = Box(name, x, 0.5f, 1, 1, layer);
        Add<Rigidbody2D>(body, ("gravityScale", 3f));
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Animator>();
        return body;
    }

    /// <summary>
    /// The Slider, the health bar and the HealthSystem are added in order, since each later one
    /// holds the one before. Sound names such as "player hurt" are what the tests count as "sound:
    /// player hurt".
    /// </summary>
    static void Health(GameObject body, string who)
    {
        var healthBar = Add<mp_HealthBar>(body, ("slider", body.AddComponent<Slider>()));
        Add<HealthSystem>(body, ("deathSoundEffect", Sound(body, who + " death")), ("hurtSoundEffect", Sound(body, who + " hurt")),
            ("healthBar", healthBar), ("iFramesDuration", 1f), ("numberOfFlashes", 2f));
    }

    static GameObject Collectible(float x)
    {
        var collectible = Box("Collectible", x, 0.5f, 0.5f, 0.5f, 0, true);
        collectible.tag = "Collectible";
        return collectible;
    }

    static AudioSource Sound(GameObject owner, string clip) => Add<AudioSource>(owner, ("clip", clip));

    /// <summary>
    /// A width of 0 adds no collider, which suits the waypoints, spawner, camera, menu and canvas.
    /// </summary>
    static GameObject Box(string name, float x, float y, float width, float height, int layer = 0, bool trigger = false)
    {
        var box = new GameObject(name) { layer = layer };
        box.transform.position = new Vector3(x, y);
        if (width > 0)
        {
            Add<BoxCollider2D>(box, ("size", new Vector2(width, height)), ("isTrigger", trigger));
        }
        return box;
    }

    // Sets serialized fields, as a scene file does
    static T Add<T>(GameObject owner, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = owner.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}
