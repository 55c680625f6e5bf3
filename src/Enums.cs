/// <summary>
/// Shared enums: move directions plus NONE, game states, and collision outcomes.
/// </summary>
public enum Direction
{
    UP,
    DOWN,
    RIGHT,
    LEFT,
    NONE
}

public enum GameState
{
    MENU,
    INGAME
}


public enum CollisionResultType
{
    NOTHING,
    HIT_A_COLLECTABLE,
    HIT_AND_KILLED,
    HIT_AND_DIED
}
