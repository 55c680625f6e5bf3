/*
 * Moves one grid-based snake, either the local player or a bot. Its body is a list of axis-aligned
 * turning points from tail (index 0) to head (last index), drawn by a LineRenderer. Each in-game
 * frame, Update moves the head by step and asks CollisionMap about each newly entered cell, which
 * it then claims. Meanwhile the tail walks toward the next turning point and releases the cells it
 * leaves. Turns requested through changeDirectionRequested are applied only when the head nears a
 * whole cell line, where changingDirection adds a corner. born lays out and claims the starting
 * body, and die releases the claimed cells.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Player : MonoBehaviour {

    public GameObject headPrefab;
    public Camera _camera;

    protected LineRenderer lineRenderer;
    public string playerName;
    public Direction direction;
    [NonSerialized]
    public float step;
    public float score = 0;

    public bool isChangeDirectionRequested = false; // when you assign direction variable to nextDirection, you need to make this true

    /// <summary>
    /// Number of cells between tail and head at spawn; born claims initial_Length + 1 cells.
    /// </summary>
    public int initial_Length = 3;
    public bool isMyPlayer = false;
    public int PLAYER_ID = -1;

    /// <summary>
    /// Cell the head was in when the last turn was applied; isTappingAllowed compares the head
    /// against it.
    /// </summary>
    public int lastClickedI = -1;
    public int lastClickedJ = -1;

    protected bool isInSpecialMode = false;
    protected Transform headTransform;    
    /// <summary>
    /// Last whole cells of head and tail as computed by getCorrectedVersion; -1 until born runs.
    /// </summary>
    protected int headLastVisitedI = -1;
    protected int headLastVisitedJ = -1;
    protected int tailLastVisitedI = -1;
    protected int tailLastVisitedJ = -1;

    /// <summary>
    /// Fraction of a cell a coordinate must pass before getCorrectedVersion counts it as the next
    /// cell.
    /// </summary>
    protected float squareDimension = 0.6f;
    /// <summary>
    /// Cells this player holds in CollisionMap, stored with z = -10, so die can release each of
    /// them.
    /// </summary>
    public List<Vector3> capturedGrids = new List<Vector3>();
    /// <summary>
    /// Head angles in degrees; SetRotation eases ForwardAngle toward TargetForward.
    /// </summary>
    public float ForwardAngle = 0, TargetForward;
    public Direction nextDirection = Direction.NONE;
    /// <summary>
    /// One buffered turn, stored when a request arrives while nextDirection is still pending.
    /// </summary>
    public Direction nextNextDirection = Direction.NONE;
    /// <summary>
    /// Maximum head rotation speed in degrees per second.
    /// </summary>
    private float TurnRate = 750;

    /// <summary>
    /// Extra distance the tail shrinks on the next tail step only; Update sets it back to 0 every
    /// in-game frame.
    /// </summary>
    public float ONE_TIME_EAT_EXTRA_FROM_TAIL = 0f;
    /// <summary>
    /// Frames left during which the tail stays put so the snake grows; each collectable adds 10.
    /// </summary>
    public float DO_NOT_EAT_FROM_TAIL_FRAME = 0f;
    public int FRAME_INDEX = 0;

    /// <summary>
    /// Corners of the body, tail first and head last; Update reads indexes 0 and 1 so it needs at
    /// least two.
    /// </summary>
    public List<Vector3> turningPoints = new List<Vector3>();
    public bool IsPlayer;

    [NonSerialized]
    public bool showLineRenderer = false;
    [NonSerialized]
    public Vector3 targetGrid = Vector3.zero;

    private SpriteRenderer headSprite;
    private bool isOpenMouth = false;

    /// <summary>
    /// Marks this as the local player and spawns it 15 or 3 cells long; born gives the long version
    /// a starting score of 200.
    /// </summary>
    public void startPlayer(bool isLong)
    {
        isMyPlayer = true;
        if (isLong)
        {
            initial_Length = 15;
        }
        else
        {
            initial_Length = 3;
        }
        born();
    }
	
	void Start ()
    {
        // The player GameManager references gets id 1, the owner value it writes into
        // CollisionMap.
        if (this == GameManager.Instance.player)
        {
            isMyPlayer = true;
            PLAYER_ID = 1;
        }
    }

    /// <summary>
    /// Spawns or respawns the snake. Bots get length 8 to 14 and score 500 to 749 (integer
    /// Random.Range excludes the max) plus a random name; the local player keeps its length and
    /// takes the name typed in the UI.
    /// </summary>
    public void born()
    {
        headTransform = Instantiate(headPrefab).transform;

        score = 0;
        if (!isMyPlayer)
        {
            initial_Length = UnityEngine.Random.Range(8, 15);
            score = UnityEngine.Random.Range(500, 750);   
            playerName = GameManager.Instance.nameScript.getRandomName(false);
            name = playerName;
        }
        else
        {
            if (initial_Length==15)
            {
                score = 200;
            }
            playerName = GameManager.Instance.nameScript.nameText.text;
            GameManager.Instance.setMyPlayerScore((int)score);
        }

        targetGrid = Vector3.zero;

        turningPoints.Clear();
        setMode(false);
        step = Constants.NORMAL_STEP_VALUE;
        nextDirection =  Direction.NONE;
        direction = Direction.RIGHT;
        isChangeDirectionRequested = false;
        TargetForward = 90;

        lineRenderer = GetComponent<LineRenderer>();
        // The body is laid straight to the left of a random empty position: head at (20,5) with
        // length 3 puts the tail at (17,5).
        Vector3 headPosition =   GameManager.Instance.getARandomEmptyPosition(1);
        Vector3 tailPosition = new Vector3(headPosition.x - initial_Length, headPosition.y, headPosition.z);

        headLastVisitedI = (int)headPosition.x;
        headLastVisitedJ = (int)headPosition.y;

        tailLastVisitedI = (int)tailPosition.x;
        tailLastVisitedJ = (int)tailPosition.y;

        capturedGrids.Clear();

        // Claims each cell from tail to head inclusive, 4 cells for length 3, and records it for
        // later release.
        for (int i = (int)tailPosition.x; i <= headPosition.x; i++)
        {
            CollisionMap.Instance.getGrid(i, (int)headPosition.y, PLAYER_ID);
            capturedGrids.Add(new Vector3(i, (int)headPosition.y, -10));
        }
        headSprite = headTransform.GetComponent<SpriteRenderer>();

        var color = SkinManager.instance.GetRandomColorSkin();
        headSprite.color = color;
        this.GetComponent<LineRenderer>().material.color = color;
        // Two points make one straight segment, matching direction RIGHT and TargetForward 90 set
        // above.
        turningPoints.Add(tailPosition);
        turningPoints.Add(headPosition);
    }

    /// <summary>
    /// Turns by the shorter way, at most TurnRate * deltaTime degrees per frame: from 90 toward 180
    /// at 0.02 s per frame it moves 15 degrees to 105.
    /// </summary>
    public void SetRotation()
    {
        if (ForwardAngle != mod(TargetForward, 360))
        {
            float deltaAngle = Mathf.DeltaAngle(ForwardAngle, TargetForward);
            float angle = Mathf.Min(Mathf.Abs(deltaAngle), TurnRate * Time.deltaTime) * Mathf.Sign(deltaAngle);
            ForwardAngle += angle;
            ForwardAngle = mod(ForwardAngle, 360);
            headTransform.localRotation = Quaternion.Euler(0, 0, ForwardAngle);
        }
    }

    /// <summary>
    /// Modulo kept in [0, b) for positive b, unlike %: mod(-15, 360) = -15 - 360 * floor(-0.04) =
    /// 345.
    /// </summary>
    protected float mod(float a, float b)
    {
        return a - b * Mathf.Floor(a / b);
    }

    /// <summary>
    /// Destroys the head object and releases every claimed cell. The local player may set a new
    /// best score and returns to the menu, while a bot calls born to respawn at once.
    /// </summary>
    public void die()
    {
        Destroy(headTransform.gameObject);
        foreach (var item in capturedGrids)
        {
            CollisionMap.Instance.release((int)item.x, (int)item.y);
        }

        if (isMyPlayer)
        {
            if (score > Items.bestScore)
            {
                Items.bestScore = (int)score;
                UIManager.instance.bestScoreTxt.text = ((int)score).ToString();
            }
            GameManager.Instance.gameState = GameState.MENU;
            UIManager.instance.SetMenuPanel();
            adController.current.showAd();
        }
        else
        {
            born();
        }


    }

	/// <summary>
	/// Runs one frame: head cell check and claim, tail advance and release, head advance with any
	/// pending turn, then redraw.
	/// </summary>
	void Update ()
    {
        // Counted before the game-state check, so the nearby-renderer refresh also runs every 20
        // frames outside the game.
        FRAME_INDEX++;

        if (isMyPlayer && FRAME_INDEX % 20 == 0)
        {
            if (headLastVisitedI != -1 || headLastVisitedJ != -1)
                enableDisableNearPlayersLineRenderers();
        }

        // Nothing moves in the menu state.
        if (GameManager.Instance.gameState != GameState.INGAME)
        {
            return;
        }

        int turningPointsCount = turningPoints.Count;

        Vector3 tailPlace = turningPoints[0];
        Vector3 beforeTailPlace = turningPoints[1];

        Vector3 headPlace = turningPoints[turningPointsCount - 1];
        // The head cell comes from the moving head point, the last turning point.
        Vector3 correctedVersion = getCorrectedVersion(headPlace);

        int x = (int)correctedVersion.x;
        int y = (int)correctedVersion.y;

        // Leaving the map kills the player before any cell is checked.
        if (x >= Constants.MAP_SIZE || x < 0 || y >= Constants.MAP_SIZE || y < 0)
        {
            // you are out of the save positions, you DIED!!!
            die();
            return;
        }

        // Works only when the head enters a new cell, so each cell is checked and claimed once.
        if (x != headLastVisitedI || y != headLastVisitedJ)
        {
            CloseMouth();
            headLastVisitedI = x;
            headLastVisitedJ = y;
            CollisionResultType result = CollisionMap.Instance.checkIfHitSomething(x, y, this);
            if (result == CollisionResultType.HIT_AND_DIED)
            {
                // After a fatal hit the cell is not claimed.
                return;
            }
            else if (result == CollisionResultType.HIT_A_COLLECTABLE)
            {
                // A collectable holds the tail for 10 frames and adds 10 points.
                DO_NOT_EAT_FROM_TAIL_FRAME += 10;
                score += 10;

                OpenMouth();

                if (isMyPlayer)
                {
                    GameManager.Instance.setMyPlayerScore((int)score);

                    adController.current.showAd();
                }

            }
            CollisionMap.Instance.getGrid(headLastVisitedI, headLastVisitedJ, PLAYER_ID);
            capturedGrids.Add(new Vector3(headLastVisitedI, headLastVisitedJ, -10));

        }

        // The tail moves only once the grow counter has run out; otherwise the counter drops by
        // one this frame.
        if (DO_NOT_EAT_FROM_TAIL_FRAME <= 0)
        {
            DO_NOT_EAT_FROM_TAIL_FRAME = 0;
            if (turningPointsCount >= 2)
            {
                float EXTRA_WHILE_FAST = 0;
                // Fast mode drains score at 25 per second times score/300 rounded down, minimum 1:
                // score 900 drains 75 per second, 450 drains 25. Reaching 0 ends fast mode.
                if (isInSpecialMode)
                {
                    int val = 1;
                    if (score/300 > 1)
                    {
                        val = (int)(score / 300);
                    }
                    score -= (Time.deltaTime * 25) * val;
                    if (score < 0)
                    {
                        score = 0;
                        setMode(false);
                    }
                    GameManager.Instance.setMyPlayerScore((int)score);

                    // Bodies longer than 3 also shrink half a normal step extra each fast frame.
                    if (calculateTotalLength() > 3)
                    {
                        EXTRA_WHILE_FAST = Constants.NORMAL_STEP_VALUE /  2;
                    }
                }

                // Same x means a vertical tail segment. When the remaining gap is below the extra
                // amount, the tail jumps onto the next corner instead of passing it.
                if (tailPlace.x == beforeTailPlace.x)
                {
                    //vertical
                    if (Mathf.Abs(tailPlace.y - beforeTailPlace.y) < ONE_TIME_EAT_EXTRA_FROM_TAIL + EXTRA_WHILE_FAST)
                    {
                        tailPlace.y = beforeTailPlace.y;
                    }
                    else if (tailPlace.y >= beforeTailPlace.y)
                    {
                        tailPlace.y -= (step + ONE_TIME_EAT_EXTRA_FROM_TAIL + EXTRA_WHILE_FAST);
                    }
                    else
                    {
                        tailPlace.y += (step + ONE_TIME_EAT_EXTRA_FROM_TAIL + EXTRA_WHILE_FAST);
                    }
                    // Releases the previous tail cell once the tail's corrected cell changes.
                    if (tailLastVisitedJ != getCorrectedVersion(tailPlace).y)
                    {
                        removeCapturedGrid(tailLastVisitedI, tailLastVisitedJ);
                        CollisionMap.Instance.release(tailLastVisitedI, tailLastVisitedJ);
                    }
                    // Within one step of the next corner the tail corner is dropped, making that
                    // corner the new tail.
                    if (Mathf.Abs(tailPlace.y - beforeTailPlace.y) <= step)
                    {
                        turningPoints.RemoveAt(0);
                    }
                    else
                    {
                        turningPoints[0] = tailPlace;
                    }
                }
                else
                {
                    //horizontal
                    if (Mathf.Abs(tailPlace.x - beforeTailPlace.x) < ONE_TIME_EAT_EXTRA_FROM_TAIL + EXTRA_WHILE_FAST)
                    {
                        tailPlace.x = beforeTailPlace.x;
                    }
                    else if (tailPlace.x >= beforeTailPlace.x)
                    {
                        tailPlace.x -= (step + ONE_TIME_EAT_EXTRA_FROM_TAIL + EXTRA_WHILE_FAST);
                    }
                    else
                    {
                        tailPlace.x += (step + ONE_TIME_EAT_EXTRA_FROM_TAIL + EXTRA_WHILE_FAST);
                    }

                    if (tailLastVisitedI != getCorrectedVersion(tailPlace).x)
                    {
                        removeCapturedGrid(tailLastVisitedI, tailLastVisitedJ);
                        CollisionMap.Instance.release(tailLastVisitedI, tailLastVisitedJ);
                    }
                    if (Mathf.Abs(tailPlace.x - beforeTailPlace.x) <= step)
                    {
                        turningPoints.RemoveAt(0);
                    }
                    else
                    {
                        turningPoints[0] = tailPlace;
                    }
                }
            }
        }
        else
        {
            DO_NOT_EAT_FROM_TAIL_FRAME--;
        }

        if (ONE_TIME_EAT_EXTRA_FROM_TAIL != 0)
        {
            ONE_TIME_EAT_EXTRA_FROM_TAIL = 0;
        }

        // Recomputed even when the tail did not move this frame.
        Vector3 tailPlaceCorrectedVersion = getCorrectedVersion(tailPlace);

        tailLastVisitedI = (int)tailPlaceCorrectedVersion.x;
        tailLastVisitedJ = (int)tailPlaceCorrectedVersion.y;

        // Turns happen only at the next cell line ahead. Moving down with step 0.1, y falling to
        // 4.05 leaves remainder 0.05 within 0.11, so y snaps to 4 and the new direction applies.
        if (direction == Direction.DOWN)
        {
            headPlace.y -= step;
            if (isChangeDirectionRequested)
            {
                float r = Mathf.Floor(headPlace.y);
                float remainder = Mathf.Abs(r - headPlace.y);
                if (remainder <= 0.11f)
                {
                    headPlace.y = r;
                    isChangeDirectionRequested = false;
                    direction = nextDirection;
                    nextDirection = Direction.NONE;
                    changingDirection();
                }

            }
        }
        else if (direction == Direction.UP)
        {
            // Moving up, the next line ahead is the ceiling.
            headPlace.y += step;
            if (isChangeDirectionRequested)
            {
                float r = Mathf.Ceil(headPlace.y);
                float remainder = Mathf.Abs(r - headPlace.y);
                if (remainder <= 0.11f)
                {
                    headPlace.y = r;
                    isChangeDirectionRequested = false;
                    direction = nextDirection;
                    nextDirection = Direction.NONE;
                    changingDirection();
                }
            }
        }
        else if (direction == Direction.RIGHT)
        {
            headPlace.x += step;
            if (isChangeDirectionRequested)
            {
                float r = Mathf.Ceil(headPlace.x);
                float remainder = Mathf.Abs(r - headPlace.x);
                if (remainder <= 0.11f)
                {
                    headPlace.x = r;
                    isChangeDirectionRequested = false;
                    direction = nextDirection;
                    nextDirection = Direction.NONE;
                    changingDirection();
                }
            }
        }
        else if (direction == Direction.LEFT)
        {
            headPlace.x -= step;
            if (isChangeDirectionRequested)
            {
                // Moving left, the next line ahead is the floor.
                float r = Mathf.Floor(headPlace.x);
                float remainder = Mathf.Abs(r - headPlace.x);
                if (remainder <= 0.11f)
                {
                    headPlace.x = r;
                    isChangeDirectionRequested = false;
                    direction = nextDirection;
                    nextDirection = Direction.NONE;
                    changingDirection();
                }
            }
        }


        // The last point takes the moved head before drawing, so the drawn body ends at the head.
        lineRenderer.positionCount = turningPoints.Count;
        turningPoints[turningPoints.Count - 1] = headPlace;
        lineRenderer.SetPositions(turningPoints.ToArray());


        headTransform.position = headPlace;
        SetRotation();
        if (isMyPlayer)
        {
            // The camera follows the local head with a -10 z offset.
            _camera.transform.position = headPlace + new Vector3(0, 0, -10);
        }
    }

    /// <summary>
    /// Enables line renderers of other players owning any cell within 15 cells of the head, a
    /// window up to 31 by 31 clamped to the map. It hides, with zero positions, every other
    /// non-local player's line.
    /// </summary>
    private void enableDisableNearPlayersLineRenderers()
    {
        int i = headLastVisitedI;
        int j = headLastVisitedJ;
        int range = 15;

        int minI = Mathf.Clamp(i - range, 0, Constants.MAP_SIZE - 1);
        int maxI = Mathf.Clamp(i + range, 0, Constants.MAP_SIZE - 1);
        int minJ =  Mathf.Clamp(j - range, 0, Constants.MAP_SIZE - 1);
        int maxJ =  Mathf.Clamp(j + range, 0, Constants.MAP_SIZE - 1);

        HashSet<int> set = new HashSet<int>();

        for (int I = minI; I <= maxI; I++)
        {
            for (int J = minJ; J <= maxJ; J++)
            {
                // -1 marks an unowned cell.
                int playerID = CollisionMap.Instance.map[I, J];
                if (playerID != -1 && playerID != PLAYER_ID)
                {
                    Player player = GameManager.Instance.getIfThereIsAPlayer(playerID);
                    if (player != null)
                    {
                        player.lineRenderer.enabled = true;
                        player.showLineRenderer = true;
                        set.Add(playerID);
                    }
                }
            }
        }

        foreach (var item in GameManager.Instance.playerList)
        {
            if (!item.isMyPlayer && !set.Contains(item.PLAYER_ID))
            {
                item.lineRenderer.enabled = false;
                item.lineRenderer.positionCount = 0;
                item.showLineRenderer = false;
            }
        }

    }

    /// <summary>
    /// After a turn is applied, promotes the buffered turn to the pending slot.
    /// </summary>
    private void checkForNextNextDirection()
    {
        if (nextNextDirection != Direction.NONE)
        {
            isChangeDirectionRequested = true;
            nextDirection = nextNextDirection;
            nextNextDirection = Direction.NONE;
        }
    }

    /// <summary>
    /// Only one turn can be pending; a request made while one waits overwrites the buffered
    /// nextNextDirection. Otherwise it sets the target angle (UP 180, DOWN 0, RIGHT 90, LEFT 270)
    /// and leaves the turn for Update at the next cell line.
    /// </summary>
    public void changeDirectionRequested(Direction nextDirection)
    {
        //stop tapping
        if (this.nextDirection != Direction.NONE)
        {
            nextNextDirection = nextDirection;
            return;
        }
  

        switch (nextDirection)
        {
            case Direction.UP:
                TargetForward = 180;
                break;
            case Direction.DOWN:
                TargetForward = 0;
                break;
            case Direction.RIGHT:
                TargetForward = 90;
                break;
            case Direction.LEFT :
                TargetForward = 270;
                break;
            case Direction.NONE:
                break;
            default:
                break;
        }

        isChangeDirectionRequested = true;
        this.nextDirection = nextDirection;
    }

    // this can be called outside
    public void changingDirection()
    {
        // The corner goes on the whole cell the head was last counted in, and a copy is appended
        // as the new moving head point.
        Vector3 headPosition = new Vector3(headLastVisitedI, headLastVisitedJ, -10);

        turningPoints[turningPoints.Count - 1] = headPosition;
        turningPoints.Add(headPosition);

        // Records the turn cell so isTappingAllowed can refuse a second tap there.
        lastClickedI = headLastVisitedI;
        lastClickedJ = headLastVisitedJ;
        checkForNextNextDirection();
    }

    /// <summary>
    /// Returns a copy without the first element; expects at least one element.
    /// </summary>
    protected Vector3[] shiftArray(Vector3[] array)
    {
        Vector3[] newArray = new Vector3[array.Length - 1];

        for (int i = 1; i < array.Length; i++)
        {
            newArray[i - 1] = array[i];
        }

        return newArray;
    }

    /// <summary>
    /// Maps a point to a cell: floor each coordinate, then add 1 if its fraction is at least 0.6.
    /// (3.7, 2.5) gives (4, 2); z is kept.
    /// </summary>
    public Vector3 getCorrectedVersion(Vector3 position)
    {
        Vector3 correctedV = Vector3.zero;

        float x = Mathf.Floor(position.x);
        float y = Mathf.Floor(position.y);

        float xRemainder = Mathf.Abs(position.x - x);
        float yRemainder = Mathf.Abs(position.y - y);

        if (xRemainder >= squareDimension)
        {
            x += 1;
        }

        if (yRemainder >= squareDimension)
        {
            y += 1;
        }

        correctedV.x = x;
        correctedV.y = y;
        correctedV.z = position.z;

        return correctedV;
    }


    /// <summary>
    /// Removes the first matching entry; the break is needed because changing the list inside
    /// foreach would make the next iteration throw.
    /// </summary>
    protected void removeCapturedGrid(int x, int y)
    {
        foreach (var item in capturedGrids)
        {
            if (item.x == x && item.y == y)
            {
                capturedGrids.Remove(item);
                break;
            }
        }

    }

    //fast or regular
    public void setMode(bool isFast)
    {
        // Fast mode starts only with a positive score; otherwise the request leaves the mode
        // unchanged.
        if (isFast)
        {
            if (score > 0)
            {
                isInSpecialMode = true;
                step = Constants.FAST_STEP_VALUE;
            }
        }
        else
        {
            isInSpecialMode = false;
            step = Constants.NORMAL_STEP_VALUE;
        }
    }

    /// <summary>
    /// Refuses a new tap while the head is still in the cell where the last turn happened.
    /// </summary>
    public bool isTappingAllowed()
    {
        if (headLastVisitedI == lastClickedI && headLastVisitedJ == lastClickedJ)
        {
            return false;   //check the difference because it is you
        }
        return true;
    }

    /// <summary>
    /// Sums Manhattan distances of consecutive corners, the body length for axis-aligned segments:
    /// (0,0),(3,0),(3,2) gives 5.
    /// </summary>
    public float calculateTotalLength()
    {
        float length = 0;
        for (int i = 0; i < turningPoints.Count - 1; i++)
        {
            length += Mathf.Abs((turningPoints[i].x - turningPoints[i + 1].x))
                + Mathf.Abs((turningPoints[i].y - turningPoints[i + 1].y));
        }
        return length;
    }

    /// <summary>
    /// Shows the open sprite; Update closes it again when the head enters the next cell.
    /// </summary>
    public void OpenMouth()
    {
        isOpenMouth = true;
        if (headSprite != null)
        {
            headSprite.sprite = GameManager.Instance.openMouth;
        }
    }

    /// <summary>
    /// Swaps the sprite only if the mouth was open, so it is not reassigned on every new cell.
    /// </summary>
    public void CloseMouth()
    {
        if (isOpenMouth)
        {
            isOpenMouth = false;
            if (headSprite != null)
            {
                headSprite.sprite = GameManager.Instance.closedMouth;
            }
        }
        isOpenMouth = false;
    }
}
