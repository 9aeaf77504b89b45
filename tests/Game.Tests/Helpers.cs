using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Answers every roll of GameEnv's rnd with the given function of its bound, so chance is
/// repeatable.
/// </summary>
class Rolls : Random
{
    private Func<int, int> roll;

    public Rolls(Func<int, int> roll)
    {
        this.roll = roll;
    }

    public override int Next(int max)
    {
        return roll(max);
    }
}

/// <summary>
/// Form1 as the program builds it, with its key handlers, timer tick and game reachable.
/// </summary>
class TestForm : Game.Form1
{
    public void key_down(Keys k) { OnKeyDown(new KeyEventArgs(k)); }

    public void key_up(Keys k) { OnKeyUp(new KeyEventArgs(k)); }

    public void tick(int n = 1)
    {
        for (int i = 0; i < n; i++)
            typeof(Game.Form1).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(this, new object[] { null, EventArgs.Empty });
    }

    public bool running
    {
        get { return ((Timer)typeof(Game.Form1).GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).Enabled; }
    }

    public GameEnv gm
    {
        get { return (GameEnv)typeof(Game.Form1).GetField("gm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
    }
}

static class Env
{
    /// <summary>
    /// A new game at offset 0 drawing on an 800x600 bitmap. With no rolls given, monsters are held
    /// off; with rolls, the first process() spawns the monster they choose.
    /// </summary>
    public static GameEnv new_game(Bitmap screen = null, Rolls rolls = null)
    {
        Module1.left_offset = 0;
        GameEnv gm = new GameEnv(Graphics.FromImage(screen ?? new Bitmap(800, 600)));
        if (rolls == null)
            set(gm, "monster_pause", 1000000);
        else
            set(gm, "rnd", rolls);
        return gm;
    }

    public static T get<T>(GameEnv gm, string name)
    {
        return (T)typeof(GameEnv).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gm);
    }

    public static void set(GameEnv gm, string name, object value)
    {
        typeof(GameEnv).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gm, value);
    }

    public static Player player(GameEnv gm) { return get<Player>(gm, "player"); }

    public static ArrayList bullets(GameEnv gm) { return get<ArrayList>(gm, "bullets"); }

    public static void run(GameEnv gm, int ticks)
    {
        for (int i = 0; i < ticks; i++)
            gm.process();
    }

    /// <summary>
    /// Puts a bullet that does not move at (x, y): a player's (38x20) or a monster's shot (33x35).
    /// </summary>
    public static void shot(GameEnv gm, bool is_monsters, int x, int y)
    {
        bullets(gm).Add(is_monsters ? new Bullet(true, x, y, 33, 35, 0, 0, null) : new Bullet(false, x, y, 38, 20, 0, 0, null));
    }
}

static class Program
{
    /// <summary>
    /// xunit's runner leaves a watchdog starting on the thread pool as it returns, and Mono can
    /// abort at exit while that thread is still setting up its timer; a short wait lets it settle.
    /// </summary>
    static int Main(string[] args)
    {
        int result = Xunit.Runner.InProc.SystemConsole.ConsoleRunner.Run(args).GetAwaiter().GetResult();
        System.Threading.Thread.Sleep(200);
        return result;
    }
}
