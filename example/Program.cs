/*
 * Runs the game from the console without a screen. Scene.Build clears every object, then creates
 * and wires the UI, ads, skins, collision map, names, game manager, player and bot prefab, and
 * returns the GameManager. Main runs one frame so every Start runs. It then reads one command per
 * line, turns it into a name change, a start, or a key pressed or released for the next frame, and
 * runs one frame (or the number given to wait). After each command it prints a one-line view: the
 * menu while its panel is active, otherwise the player's head, score, length, step and the other
 * snakes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The engine's part of the game and no more: builds the scene the scripts expect.
public static class Scene
{
    public static GameManager Build()
    {
        // Inactive objects are included, so a repeated Build, as the tests do before each round,
        // starts from an empty scene.
        foreach (var old in Object.FindObjectsOfType<GameObject>(true))
        {
            Object.Destroy(old);
        }
        var camera = new GameObject("Main Camera").AddComponent<Camera>();

        var ui = new GameObject("UI").AddComponent<UIManager>();
        ui.menuPanel = new GameObject("MenuPanel");
        ui.ingamePanel = new GameObject("InGamePanel");
        // Only the menu panel starts active; Main and Screen read menuPanel.activeSelf to tell the
        // menu from a round.
        ui.ingamePanel.SetActive(false);
        ui.videoButton = new GameObject("VideoButton");
        ui.bestScoreTxt = Text("BestScore");

        new GameObject("Ads").AddComponent<adController>();
        var skins = new GameObject("Skins").AddComponent<SkinManager>();
        skins.skinColors = new List<Color> { new Color(1, 0.3f, 0.3f), new Color(0.3f, 1, 0.3f), new Color(0.3f, 0.3f, 1) };
        var map = new GameObject("CollisionMap").AddComponent<CollisionMap>();
        // Given a SpriteRenderer so every clone that putCollectable makes carries one.
        map.collectablePrefab = Prefab("Collectable");
        map.collectablePrefab.AddComponent<SpriteRenderer>();
        var names = new GameObject("Names").AddComponent<NameScript>();
        names.nameText = Text("NameField");

        // Its fields are filled after its Awake but before its Start, which runs on the first
        // frame and reads nameScript, adController.current and CollisionMap.Instance, so the
        // objects above must exist by then.
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.nameScript = names;
        gm.scoreText = Text("Score");
        gm.openMouth = new Sprite();
        gm.closedMouth = new Sprite();

        // One head prefab serves the player and every bot.
        var head = Prefab("Head");
        head.AddComponent<SpriteRenderer>();
        var snake = new GameObject("Player");
        snake.AddComponent<LineRenderer>();
        gm.player = snake.AddComponent<Player>();
        gm.player.headPrefab = head;
        gm.player._camera = camera;

        // The bot prefab stays inactive, so its own Bot gets no frames; GameManager.Start spawns
        // the bots as clones of it.
        gm.botPrefab = Prefab("Bot");
        gm.botPrefab.AddComponent<LineRenderer>();
        gm.botPrefab.AddComponent<Bot>().headPrefab = head;
        return gm;
    }

    // prefabs are inactive objects, which frames skip
    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    static Text Text(string name)
    {
        return new GameObject(name).AddComponent<Text>();
    }
}

public static class Program
{
    public static void Main()
    {
        GameManager gm = Scene.Build();
        Engine.RunFrame();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            // At most two parts, the command word and the rest as its argument: "name Big Cat"
            // gives "name" and "Big Cat". An empty line gives one empty word and falls to unknown
            // command.
            string[] words = line.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1] : "";
            int frames = 1;
            // Read before the command runs, so play and video act only from the menu.
            bool menu = UIManager.instance.menuPanel.activeSelf;
            switch (words[0])
            {
                case "quit": return;
                case "name": gm.nameScript.nameText.text = argument; break;
                case "play": if (menu) gm.startGame(false); break;
                case "video": if (menu && UIManager.instance.videoButton.activeSelf) gm.watchVideo(); break;
                // A pressed key is seen only by the next frame, which the loop below runs.
                case "up": Input.PressKey(KeyCode.UpArrow); break;
                case "down": Input.PressKey(KeyCode.DownArrow); break;
                case "left": Input.PressKey(KeyCode.LeftArrow); break;
                case "right": Input.PressKey(KeyCode.RightArrow); break;
                case "fast": Input.PressKey(KeyCode.Space); break;
                case "slow": Input.ReleaseKey(KeyCode.Space); break;
                // A failed parse sets frames to 0, so wait with no number, a non-number or zero is
                // reported as unknown.
                case "wait" when int.TryParse(argument, out frames) && frames > 0: break;
                default:
                    System.Console.WriteLine("unknown command: " + line);
                    // Skips the frames and the status line.
                    continue;
            }
            for (int i = 0; i < frames; i++)
            {
                Engine.RunFrame();
            }
            System.Console.WriteLine(Screen(gm));
        }
    }

    static string Screen(GameManager gm)
    {
        string ads = " | ads " + adController.current.adsShown;
        if (UIManager.instance.menuPanel.activeSelf)
        {
            return "menu | best " + UIManager.instance.bestScoreTxt.text + " | name " + gm.nameScript.nameText.text
                + " | video button " + (UIManager.instance.videoButton.activeSelf ? "shown" : "hidden") + ads;
        }
        Player p = gm.player;
        // The last captured cell is the head, as CollisionMap also reads it.
        Vector3 head = p.capturedGrids[p.capturedGrids.Count - 1];
        var others = gm.playerList.Where(o => !o.isMyPlayer).ToList();
        return p.playerName + " | score " + gm.scoreText.text + " | head (" + head.x + ", " + head.y + ") " + p.direction
            + " | cells " + p.capturedGrids.Count + " | step " + p.step + " | other snakes " + others.Count
            + ", trails shown " + others.Count(o => o.GetComponent<LineRenderer>().enabled) + ads;
    }
}
