public static class Constants
{
    public const int MAP_SIZE = 50;
    /// <summary>
    /// At this step a head moves one cell in ten frames.
    /// </summary>
    public const float NORMAL_STEP_VALUE = 0.1f;
    public const float FAST_STEP_VALUE = 0.2f;
    public const int COLLECTABLE = 0; // the map value of a cell that holds a collectable; players are 1 and up, -1 is empty
}
