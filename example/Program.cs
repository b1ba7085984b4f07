/*
 * Drives the game from standard input. It registers two scene builders, loads the first scene, and
 * steps fixed 0.02-second frames for each typed command, printing a status line after every one.
 * The builders create every object and wire its fields through Set by reflection. They keep
 * handles in the static fields, so Status can read the player, GameManager and spells. Status
 * reads gameManager and player, which only BuildGame assigns, so Open must run first.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the two scenes in code, sets their serialized fields as the
/// engine's loading does, and runs frames from typed commands.
/// </summary>
public static class Program
{
    /// <summary>
    /// 50 frames make one second of Time.time.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// Bonus items go on this layer, and the player's bonusMask is 1 &lt;&lt; 8 = 256. A query with
    /// that mask finds only layer-8 objects, which here are only bonuses.
    /// </summary>
    public const int BonusLayer = 8;

    // Scene 1's parts, for the status line and the tests.
    public static GameObject player, shield, gift, popup;
    public static GameObject[] enemies, bonuses, bonusEffects, coinSounds;
    public static SwapPointManager[] swapPoints;
    public static GameManager gameManager;
    public static ItemManager itemManager;
    public static AudioSource giftSound, musicIntro, musicMain;

    public static void Main(string[] args)
    {
        // A given seed makes UnityEngine.Random repeat its sequence across runs; without one, the
        // tick count is used. A non-numeric argument makes int.Parse throw.
        Open(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            // Runs no frame, but the status line still follows.
            if (words[0] == "gizmos")
            {
                player.SendMessage("OnDrawGizmos");
            }
            else if (words[0] == "touch")
            {
                // For "touch 1 -0.5 20", the same delta (1, -0.5) is applied on each of 20 frames,
                // and no key is held.
                Run(int.Parse(words[3]), "", new Vector2(float.Parse(words[1]), float.Parse(words[2])));
            }
            else
            {
                // For "wd 25", w and d are held for 25 frames, which is half a second. "- 10" runs
                // 10 frames with no key.
                Run(int.Parse(words[1]), words[0]);
            }
            Console.WriteLine(Status());
        }
    }

    // Opens scene 0, which loads the game, and runs frames until the game is there.
    public static void Open(int seed)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        SceneManager.scenes[0] = BuildLoader;
        SceneManager.scenes[1] = BuildGame;
        // Cleared so that a player left from an earlier Open cannot end the wait below at once.
        player = null;
        SceneManager.LoadSceneAsync(0);
        // BuildGame assigns player when scene 1 is built, which ends the loop. At most 10 frames
        // are tried.
        for (int frame = 0; frame < 10 && player == null; frame++)
        {
            Engine.RunFrame(FrameTime);
        }
    }

    // Holds the keys (w, a, s, d; - for none) or drags one finger by the delta for the frames.
    public static void Run(int frames, string keys = "", Vector2? drag = null)
    {
        Input.heldKeys.Clear();
        // Each character becomes one key name, so keys are single letters.
        Input.heldKeys.UnionWith(keys.Replace("-", "").Select(k => k.ToString()));
        Input.touches.Clear();
        if (drag != null)
        {
            Input.touches.Add(new Touch { deltaPosition = drag.Value });
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.RunFrame(FrameTime);
        }
    }

    public static string Status()
    {
        var game = gameManager;
        // If several flags are set, only one spell is named, in this order of precedence.
        var spell = game.slowerSpell ? "slower" : game.armorSpell ? "armor" : game.megaBonus ? "mega" : "none";
        // The tag search skips inactive objects, so the inactive popup template is never listed.
        var popups = GameObject.FindGameObjectsWithTag("Popup").Select(p => p.GetComponent<Text>().text);
        return $"t={Time.time:F2} player={(Vector2)player.transform.position} {(player.activeInHierarchy ? "alive" : "gone")}"
            + $" score={game.currentScore} speed={game.gameSpeed:F2} spell={(game.isSpell ? "on" : "off")}:{spell}"
            + $" shield={(shield.activeInHierarchy ? "on" : "off")} enemies={Active("Enemy")} bonuses={Active("Bonus")}"
            + $" gift={(gift.activeInHierarchy ? "on" : "off")} popups=[{string.Join(" ", popups)}]";
    }

    private static int Active(string tag)
    {
        return GameObject.FindGameObjectsWithTag(tag).Length;
    }

    private static void BuildLoader()
    {
        var loader = new GameObject("LevelLoader");
        loader.AddComponent<LevelLoader>();
        loader.AddComponent<PlayGames>();
    }

    private static void BuildGame()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.orthographicSize = 5;
        camera.aspect = 16f / 9f;
        // 5 * 16 / 9 ≈ 8.89 world units from the centre to either side edge.
        float halfWidth = camera.orthographicSize * camera.aspect;

        // Prefabs sit under an inactive holder, so they are neither updated nor found.
        var prefabs = Inactive(new GameObject("Prefabs"));
        var pointer = Under(new GameObject("SwapPointer") { tag = "SwapPointer" }, prefabs);
        // The four points sit at the top, bottom, left and right edges of the view, each holding
        // the same inactive pointer.
        swapPoints = new[] { new Vector3(0, 5), new Vector3(0, -5), new Vector3(-halfWidth, 0), new Vector3(halfWidth, 0) }
            .Select(edge => Set(At(new GameObject("SwapPointManager"), edge).AddComponent<SwapPointManager>(), ("swapPointer", pointer)))
            .ToArray();

        player = new GameObject("Player");
        player.AddComponent<Renderer>().bounds = new Bounds { size = new Vector3(1, 1, 0) };
        // PlayerHit's end calls PlayerDestroy, and PlayerStart's end calls SetCanMove. Neither is
        // set as the activation clip, so they play only when Animation.Play asks for them by name.
        var playerHit = new AnimationClip { name = "PlayerHit", length = 1, endEvent = "PlayerDestroy" };
        player.AddComponent<Animation>().clips.AddRange(new[] { new AnimationClip { name = "PlayerStart", length = 1, endEvent = "SetCanMove" }, playerHit });
        var gameOverSound = Sound(player, 1, false);
        shield = Under(new GameObject("Shield"), player);
        bonusEffects = Pool(3, "BonusEffect", effect => Under(effect, player).AddComponent<Animation>().clip = new AnimationClip { name = "PlayerPick", length = 0.3f });
        coinSounds = Pool(3, "CoinSound", sound => Sound(sound, 0.5f, true));
        giftSound = Sound(new GameObject("GiftFX"), 1, false);
        musicIntro = Sound(new GameObject("MusicIntro"), 5, true);
        musicMain = Sound(new GameObject("MusicMain"), 60, true);
        musicMain.loop = true;

        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        // The inactive bonus-text template. Its clip runs for one second after each activation and
        // then sends Destory.
        popup = Inactive(new GameObject("BonusTxt") { tag = "Popup" });
        Set(popup.AddComponent<BonusTxt>(), ("txt", popup.AddComponent<Text>()), ("parent", canvas.transform));
        popup.AddComponent<Animation>().clip = new AnimationClip { name = "BonusTxt", length = 1, endEvent = "Destory" };

        // The values are boxed and set as they are, so each must match its field's type, as 4f
        // does for a float. This runs while the scene is loading, so Awake and OnEnable come only
        // after every field is set.
        gameManager = Set(new GameObject("GameManager").AddComponent<GameManager>(),
            ("gameSpeed", 4f), ("musicOn", 0), ("soundOn", 0), ("player", player),
            ("spellDuration", 8f), ("speedIncrease", 0.05f), ("leaderboardId", "leaderboard"));

        var movement = Set(player.AddComponent<PlayerMovement>(),
            ("GameManager", gameManager), ("shield", shield), ("bonusEffect", bonusEffects), ("GiftFX", giftSound),
            ("gameOverSound", gameOverSound), ("mainUI", canvas), ("bonusTxt", popup),
            ("bonusMask", new LayerMask { value = 1 << BonusLayer }), ("playerHitAnim", playerHit),
            ("mainMusicIntro", musicIntro), ("mainMusicMain", musicMain), ("bonusSoundFX", coinSounds.ToList()),
            ("coinSounds", coinSounds.Select(s => s.GetComponent<AudioSource>().clip).ToList()), ("turnSpeed", 100f),
            ("minBonus", 5f), ("maxBonus", 10f), ("colliderSize", 0.5f), ("moveSpeed", 5f), ("bonusPullingSize", 2f));

        // Ten enemies and six bonuses, named Enemy0 to Enemy9 and Bonus0 to Bonus5. Only bonuses
        // take BonusLayer.
        enemies = Pool(10, "Enemy", item => Item(item, "Enemy", movement));
        bonuses = Pool(6, "Bonus", item => Item(item, "Bonus", movement).layer = BonusLayer);
        gift = Item(new GameObject("Gift"), "Gift", movement);
        itemManager = Set(new GameObject("ItemManager").AddComponent<ItemManager>(),
            ("player", player), ("GameManager", gameManager), ("enemies", enemies), ("bonusItems", bonuses),
            ("swapPointsMain", swapPoints.Select(s => s.gameObject).ToArray()), ("giftItem", gift), ("swapOffset", 2f));
    }

    // A pooled item: inactive until ItemManager sends it from a pointer.
    private static GameObject Item(GameObject item, string tag, PlayerMovement movement)
    {
        item.tag = tag;
        // The collider is a circle of 0.3 around the item's position for the overlap queries.
        item.AddComponent<Collider2D>().radius = 0.3f;
        var trail = item.AddComponent<ParticleSystem>();
        trail.startLifetime = 1;
        Set(item.AddComponent<ItemMovement>(), ("playerMovement", movement), ("GameManager", gameManager), ("trail", trail));
        return Inactive(item);
    }

    private static GameObject[] Pool(int count, string name, Action<GameObject> build)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            // Deactivated before build, so behaviours added to it do not wake while it is half
            // wired.
            var member = Inactive(new GameObject(name + i));
            build(member);
            return member;
        }).ToArray();
    }

    private static AudioSource Sound(GameObject owner, float length, bool playOnAwake)
    {
        var source = owner.AddComponent<AudioSource>();
        source.clip = new AudioClip { length = length };
        // True for the coin sounds and both music sources, which start playing whenever their
        // object turns active. Only musicMain loops.
        source.playOnAwake = playOnAwake;
        return source;
    }

    private static GameObject Inactive(GameObject target)
    {
        target.SetActive(false);
        return target;
    }

    private static GameObject Under(GameObject child, GameObject parent)
    {
        child.transform.parent = parent.transform;
        return child;
    }

    private static GameObject At(GameObject target, Vector3 position)
    {
        target.transform.position = position;
        return target;
    }

    // Sets serialized fields by name, as the engine's loading does.
    private static T Set<T>(T target, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
        {
            // GetField finds public fields at any level, but private ones only where the runtime
            // type itself declares them. A name it cannot find gives null, and the SetValue call
            // then throws.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }
}
