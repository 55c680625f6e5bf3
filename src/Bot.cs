/*
 * Steers a bot from LateUpdate, after Player's Update in the same frame, only in a round with no
 * turn pending and turning allowed. Within four cells of the edge ahead it always turns toward the
 * middle; otherwise each frame has a 1 in 60 chance of a random sideways turn.
 */
using UnityEngine;

// another snake, steered by the game; it moves with Player's Update
public class Bot : Player
{
    void LateUpdate()
    {
        if (GameManager.Instance.gameState != GameState.INGAME || isChangeDirectionRequested || !isTappingAllowed())
        {
            return;
        }
        int half = Constants.MAP_SIZE / 2;
        int last = Constants.MAP_SIZE - 4;
        Direction toMiddle, away;
        bool nearEdge;
        if (direction == Direction.UP || direction == Direction.DOWN)
        {
            toMiddle = headLastVisitedI < half ? Direction.RIGHT : Direction.LEFT;
            away = toMiddle == Direction.RIGHT ? Direction.LEFT : Direction.RIGHT;
            // Moving UP at i 10, j 47: toMiddle is RIGHT since 10 < 25, and 47 ≥ 46 puts it near
            // the edge, so it turns RIGHT.
            nearEdge = direction == Direction.UP ? headLastVisitedJ >= last : headLastVisitedJ <= 3;
        }
        else
        {
            toMiddle = headLastVisitedJ < half ? Direction.UP : Direction.DOWN;
            away = toMiddle == Direction.UP ? Direction.DOWN : Direction.UP;
            nearEdge = direction == Direction.RIGHT ? headLastVisitedI >= last : headLastVisitedI <= 3;
        }

        if (nearEdge)
        {
            changeDirectionRequested(toMiddle);
        }
        else if (Random.Range(0, 60) == 0)
        {
            changeDirectionRequested(Random.Range(0, 2) == 0 ? toMiddle : away);
        }
    }
}
