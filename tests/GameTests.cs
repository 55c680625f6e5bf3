/*
 * Drives the example's scene through the stub engine frame by frame. It checks starting, moving,
 * turning, eating, boosting, dying, collisions, bot rebirth and trail visibility. Each test calls
 * Play, which rebuilds the scene and starts a round. The singletons and PlayerPrefs are static, so
 * state such as the saved best score outlives a test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One class: the engine stand-in is static, so these run one at a time.
public class GameTests
{
    GameManager gm;
    Player player;
    int[,] map => CollisionMap.Instance.map;

    // the example's scene, loaded; a round started with room ahead of the head
    void Play(bool isLong, int bots = 0)
    {
        // Rebuilt until the head's x is at most 35, leaving at least 14 cells before the right
        // edge at x 49, the way the tests expect the snake to move.
        do
        {
            gm = Scene.Build();
            // Set before the first frame, because Start reads botCount and collectableCount then;
            // the name is set after Start has written a random one.
            gm.botCount = bots;
            gm.collectableCount = 0;
            Engine.RunFrame();
            player = gm.player;
            gm.nameScript.nameText.text = "Ann";
            if (isLong)
            {
                gm.watchVideo();
            }
            else
            {
                gm.startGame(false);
            }
        } while (Head().x > 35);
    }

    Vector3 Head() => player.capturedGrids[player.capturedGrids.Count - 1];

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.RunFrame();
        }
    }

    /// <summary>
    /// Counts map cells holding a value, such as the player's cells under ID 1.
    /// </summary>
    int Cells(int id) => map.Cast<int>().Count(v => v == id);

    [Fact]
    public void PlayStartsARound()
    {
        Play(false);
        Assert.Equal(GameState.INGAME, gm.gameState);
        Assert.True(UIManager.instance.ingamePanel.activeSelf);
        Assert.Equal(4, Cells(1));
        Assert.Equal("Ann", player.playerName);
        Assert.Equal("0", gm.scoreText.text);
    }

    [Fact]
    public void VideoGivesALongStart()
    {
        Play(true);
        Assert.Equal(16, Cells(1));
        Assert.Equal("200", gm.scoreText.text);
    }

    [Fact]
    public void SnakeMovesACellInTenFrames()
    {
        Play(false);
        Vector3 head = Head();
        // At NORMAL_STEP_VALUE 0.1 a frame, ten frames make one cell: the head enters x+1 and the
        // tail cell x-3 is freed, keeping four cells.
        Frames(10);
        Assert.Equal(1, map[(int)head.x + 1, (int)head.y]);
        Assert.Equal(-1, map[(int)head.x - 3, (int)head.y]);
        Assert.Equal(4, Cells(1));
    }

    [Fact]
    public void TurnsAtTheNextCellOnePerCell()
    {
        Play(false);
        int x = (int)Head().x, y = (int)Head().y;
        Input.PressKey(KeyCode.UpArrow);
        Frames(1);
        Input.PressKey(KeyCode.LeftArrow); // taken after the pending turn
        // The Up turn is taken at the next cell (x+1, y) by frame 9, and Left, queued meanwhile,
        // at (x+1, y+1) by frame 18.
        Frames(8);
        Assert.Equal(Direction.UP, player.direction);
        Assert.Equal((x + 1, y), (player.lastClickedI, player.lastClickedJ));
        Frames(9);
        Assert.Equal(Direction.LEFT, player.direction);
        Assert.Equal((x + 1, y + 1), (player.lastClickedI, player.lastClickedJ));
        Input.PressKey(KeyCode.DownArrow); // same cell as the last turn
        Frames(10);
        Assert.Equal(Direction.LEFT, player.direction);
        Assert.Equal(Direction.NONE, player.nextDirection);
    }

    [Fact]
    public void EatingScoresAndPutsANewCollectable()
    {
        Play(false);
        Vector3 head = Head();
        // A collectable right ahead is eaten within ten frames, giving 10 points and one ad. Its
        // cell becomes the player's, and the replacement keeps one collectable on the map.
        CollisionMap.Instance.putCollectable((int)head.x + 1, (int)head.y);
        Frames(10);
        Assert.Equal("10", gm.scoreText.text);
        Assert.Equal(1, adController.current.adsShown);
        Assert.Equal(1, map[(int)head.x + 1, (int)head.y]);
        Assert.Equal(1, Cells(Constants.COLLECTABLE));
    }

    [Fact]
    public void BoostCostsScoreUntilZero()
    {
        Play(false);
        Vector3 head = Head();
        Input.PressKey(KeyCode.Space);
        Frames(1);
        Assert.Equal(Constants.NORMAL_STEP_VALUE, player.step); // no boost without score
        CollisionMap.Instance.putCollectable((int)head.x + 1, (int)head.y);
        Frames(10);
        // c walks every cell as (c / n, c % n); with n 50, c 51 is (1, 1).
        int n = Constants.MAP_SIZE;
        for (int c = 0; c < n * n; c++)
        {
            if (map[c / n, c % n] == Constants.COLLECTABLE) CollisionMap.Instance.release(c / n, c % n); // the new one is not in the way
        }
        Input.PressKey(KeyCode.Space);
        // Twenty fast frames leave the 10 points partly spent; twenty more empty them, and the
        // step falls back to normal.
        Frames(20);
        Assert.Equal(Constants.FAST_STEP_VALUE, player.step);
        Assert.InRange(player.score, 0.1f, 9.9f);
        Frames(20);
        Assert.Equal(0, player.score);
        Assert.Equal(Constants.NORMAL_STEP_VALUE, player.step);
    }

    [Fact]
    public void DeathOffTheMapSavesTheBestScore()
    {
        Play(true);
        // 400 frames at a cell per ten frames is 40 cells, more than the room to the edge, so the
        // snake dies. The long start's 200 becomes the best score, and its cells are freed.
        Frames(400);
        Assert.Equal(GameState.MENU, gm.gameState);
        Assert.True(UIManager.instance.menuPanel.activeSelf);
        Assert.False(UIManager.instance.ingamePanel.activeSelf);
        Assert.Equal(200, Items.bestScore);
        Assert.Equal("200", UIManager.instance.bestScoreTxt.text);
        Assert.Equal(0, Cells(1));
        Assert.Equal(1, adController.current.adsShown);
    }

    [Fact]
    public void CollisionRules()
    {
        Play(false, 1);
        var collisionMap = CollisionMap.Instance;
        Player bot = gm.getIfThereIsAPlayer(2);
        Assert.Equal(CollisionResultType.NOTHING, collisionMap.checkIfHitSomething(0, 0, player));

        collisionMap.putCollectable(0, 0);
        Assert.Equal(CollisionResultType.HIT_A_COLLECTABLE, collisionMap.checkIfHitSomething(0, 0, player));
        // The eaten cell keeps COLLECTABLE and a replacement is added, so two cells count.
        Assert.Equal(2, Cells(Constants.COLLECTABLE));

        Vector3 botTail = bot.capturedGrids[0];
        Assert.Equal(CollisionResultType.HIT_AND_DIED, collisionMap.checkIfHitSomething((int)botTail.x, (int)botTail.y, player));
        Assert.Equal(GameState.MENU, gm.gameState);

        // Each death returns to the menu, so each case starts a new round.
        gm.startGame(false);
        Vector3 myTail = player.capturedGrids[0];
        Assert.Equal(CollisionResultType.HIT_AND_DIED, collisionMap.checkIfHitSomething((int)myTail.x, (int)myTail.y, player));
        Assert.Equal(GameState.MENU, gm.gameState);

        gm.startGame(false);
        // The bot entering the player's head cell kills the player, which ends the round and
        // clears ID 1.
        Assert.Equal(CollisionResultType.HIT_AND_KILLED, collisionMap.checkIfHitSomething((int)Head().x, (int)Head().y, bot));
        Assert.Equal(GameState.MENU, gm.gameState);
        Assert.Equal(0, Cells(1));
    }

    [Fact]
    public void ABotThatDiesIsBackElsewhere()
    {
        Play(false, 1);
        Frames(1); // the bot's first frame
        Player bot = gm.getIfThereIsAPlayer(2);
        var oldCells = bot.capturedGrids.ToList();
        bot.die();
        Assert.NotEqual(oldCells, bot.capturedGrids);
        Assert.All(oldCells.Except(bot.capturedGrids), c => Assert.Equal(-1, map[(int)c.x, (int)c.y]));
        Assert.All(bot.capturedGrids, c => Assert.Equal(2, map[(int)c.x, (int)c.y]));
        Assert.InRange(bot.capturedGrids.Count, 9, 15);
        Assert.False(string.IsNullOrEmpty(bot.playerName));
    }

    [Fact]
    public void OnlyTrailsNearMyHeadShow()
    {
        Play(false, 2);
        Player near = gm.getIfThereIsAPlayer(2), far = gm.getIfThereIsAPlayer(3);
        // Runs frames until FRAME_INDEX % 20 is 19, so the single frame below is the one where the
        // trails are expected to be updated. The bots are then made to die until one is near the
        // head and one is not.
        while (player.FRAME_INDEX % 20 != 19)
        {
            Frames(1);
        }
        while (!IsNear(near))
        {
            near.die();
        }
        while (IsNear(far))
        {
            far.die();
        }
        Frames(1);
        Assert.True(near.GetComponent<LineRenderer>().enabled);
        Assert.False(far.GetComponent<LineRenderer>().enabled);
        // Disabling its Player stops its frames, so its cells stay where they are.
        far.enabled = false; // stands still
        Frames(19);
        Assert.True(near.GetComponent<LineRenderer>().enabled); // no other snake's check hides it
    }

    bool IsNear(Player other)
    {
        // Near means some cell within 15 of the head on both axes, a square box.
        return other.capturedGrids.Any(c => System.Math.Abs(c.x - Head().x) <= 15 && System.Math.Abs(c.y - Head().y) <= 15);
    }
}
