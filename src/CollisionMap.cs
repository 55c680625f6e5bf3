/*
 * Keeps the board as a MAP_SIZE by MAP_SIZE grid of ints: -1 for empty, COLLECTABLE for food,
 * otherwise the owner's player ID. A matching grid holds the spawned collectable objects.
 * checkIfHitSomething resolves a head entering a cell.
 */
using UnityEngine;

public class CollisionMap : MonoBehaviour
{
    public static CollisionMap Instance;

    public int[,] map;
    public GameObject collectablePrefab;

    private GameObject[,] collectables;

    void Awake()
    {
        Instance = this;
        // An int array starts at 0, which is COLLECTABLE, hence the fill with -1 below.
        map = new int[Constants.MAP_SIZE, Constants.MAP_SIZE];
        collectables = new GameObject[Constants.MAP_SIZE, Constants.MAP_SIZE];
        for (int i = 0; i < Constants.MAP_SIZE; i++)
        {
            for (int j = 0; j < Constants.MAP_SIZE; j++)
            {
                map[i, j] = -1;
            }
        }
    }

    public void getGrid(int i, int j, int playerID)
    {
        map[i, j] = playerID;
    }

    public void release(int i, int j)
    {
        map[i, j] = -1;
    }

    public void putCollectable(int i, int j)
    {
        map[i, j] = Constants.COLLECTABLE;
        collectables[i, j] = Instantiate(collectablePrefab);
        collectables[i, j].transform.position = new Vector3(i, j, -10);
    }

    public void putCollectableOnARandomEmptyCell()
    {
        int i, j;
        // Retries random cells until one is empty; on a full board it never ends.
        do
        {
            i = Random.Range(0, Constants.MAP_SIZE);
            j = Random.Range(0, Constants.MAP_SIZE);
        } while (map[i, j] != -1);
        putCollectable(i, j);
    }

    // called when the head of player enters cell (i, j)
    public CollisionResultType checkIfHitSomething(int i, int j, Player player)
    {
        int id = map[i, j];
        if (id == -1)
        {
            return CollisionResultType.NOTHING;
        }
        if (id == Constants.COLLECTABLE)
        {
            Destroy(collectables[i, j]);
            // The eaten cell still holds COLLECTABLE while the new cell is drawn, so it cannot be
            // picked again.
            putCollectableOnARandomEmptyCell();
            return CollisionResultType.HIT_A_COLLECTABLE;
        }
        // Only another player's head on this cell is a head-on hit that kills that player; any
        // other owned cell, own body included, or an ID with no player kills the mover.
        Player other = GameManager.Instance.getIfThereIsAPlayer(id);
        if (other != null && other != player)
        {
            Vector3 otherHead = other.capturedGrids[other.capturedGrids.Count - 1];
            if (otherHead.x == i && otherHead.y == j)
            {
                other.die();
                return CollisionResultType.HIT_AND_KILLED;
            }
        }
        player.die();
        return CollisionResultType.HIT_AND_DIED;
    }
}
