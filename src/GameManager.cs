/*
 * Holds the game state and the list of snakes. Start, on the first frame, writes a random name
 * into the name field and sets the video button. It lists the player, then botCount bots, and
 * scatters collectableCount collectables. Update, only in a round, turns arrow keys into turn
 * requests and Space into the speed mode. startGame and watchVideo begin a round, and
 * getARandomEmptyPosition finds room for a new body.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public GameState gameState = GameState.MENU;
    public NameScript nameScript;
    public Player player;
    public GameObject botPrefab;
    public int botCount = 5;
    public int collectableCount = 40;
    public Text scoreText;
    public Sprite openMouth;
    public Sprite closedMouth;
    public List<Player> playerList = new List<Player>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        nameScript.getRandomName(true);
        UIManager.instance.SetVideoButton(adController.current.isRewardedVideoLoaded);
        playerList.Add(player);
        for (int i = 0; i < botCount; i++)
        {
            Bot bot = Instantiate(botPrefab).GetComponent<Bot>();
            // Bots take IDs from 2: the map reserves -1 and 0, and the tests count the player's
            // cells as ID 1.
            bot.PLAYER_ID = i + 2;
            bot.born();
            playerList.Add(bot);
        }
        // Placed after the bots are born, so they only take cells still empty then.
        for (int i = 0; i < collectableCount; i++)
        {
            CollisionMap.Instance.putCollectableOnARandomEmptyCell();
        }
    }

    void Update()
    {
        if (gameState != GameState.INGAME)
        {
            return;
        }
        Direction d = Direction.NONE;
        // One arrow a frame, checked in the order Up, Down, Left, Right.
        if (Input.GetKeyDown(KeyCode.UpArrow)) d = Direction.UP;
        else if (Input.GetKeyDown(KeyCode.DownArrow)) d = Direction.DOWN;
        else if (Input.GetKeyDown(KeyCode.LeftArrow)) d = Direction.LEFT;
        else if (Input.GetKeyDown(KeyCode.RightArrow)) d = Direction.RIGHT;

        // A key for the current direction is ignored.
        if (d != Direction.NONE && d != player.direction && player.isTappingAllowed())
        {
            player.changeDirectionRequested(d);
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            player.setMode(true);
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            player.setMode(false);
        }
    }

    // the menu's Play button
    public void startGame(bool isLong)
    {
        gameState = GameState.INGAME;
        UIManager.instance.SetInGamePanel();
        player.startPlayer(isLong);
    }

    // the menu's video button: the reward is a long start
    public void watchVideo()
    {
        // The reward callback starts a long round.
        adController.current.showRewardedVideo(() => startGame(true));
    }

    public void setMyPlayerScore(int score)
    {
        scoreText.text = score.ToString();
    }

    public Player getIfThereIsAPlayer(int id)
    {
        foreach (var item in playerList)
        {
            if (item.PLAYER_ID == id)
            {
                return item;
            }
        }
        return null;
    }

    // a random cell (x, y, -10) with room for the longest starting body, from x-15 to x, in rows y-range to y+range
    public Vector3 getARandomEmptyPosition(int range)
    {
        while (true)
        {
            // x from 15 to 49 keeps x-15 on the map. With range 7, y runs 7 to 42 and the check
            // covers 16 columns by 15 rows. It loops until such an area is found.
            int x = Random.Range(15, Constants.MAP_SIZE);
            int y = Random.Range(range, Constants.MAP_SIZE - range);
            bool empty = true;
            for (int i = x - 15; i <= x; i++)
            {
                for (int j = y - range; j <= y + range; j++)
                {
                    empty = empty && CollisionMap.Instance.map[i, j] == -1;
                }
            }
            if (empty)
            {
                return new Vector3(x, y, -10);
            }
        }
    }
}
