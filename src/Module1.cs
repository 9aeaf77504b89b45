/// <summary>
/// Values shared by GameEnv and the sprites. left_offset is the scroll offset and survives
/// between games; finish marks the boss stage; is_scrolling is set when the view scrolls this tick.
/// </summary>
static class Module1
{
    public static int left_offset;

    public static bool finish;

    public static bool is_scrolling;
}
