using System.Collections;
using System.Drawing;
using Xunit;
using static Env;

// The game keeps its scroll state in the static Module1, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    [Fact]
    public void Start_draws_background_player_and_three_hearts()
    {
        var screen = new Bitmap(800, 600);
        var gm = new_game(screen);
        gm.process();
        gm.draw();
        Assert.Equal(Color.FromArgb(135, 206, 235), screen.GetPixel(400, 100));
        Assert.Equal(Color.FromArgb(0, 0, 255), screen.GetPixel(70, 465));
        foreach (int x in new[] { 656, 706, 756 })
            Assert.Equal(Color.FromArgb(255, 0, 0), screen.GetPixel(x, 37));
    }

    [Fact]
    public void Bullets_hit_monsters_only_inside_the_vertical_margin()
    {
        // A walker (v_margin 5) stands still in y; a bullet whose bottom is 2 px into its picture
        // misses, one level with its middle burns it.
        var gm = new_game(rolls: new Rolls(max => max == 3 ? 0 : max - 1));
        gm.process();
        var w = (JumpingPerson)get<ArrayList>(gm, "monsters1")[0];
        w.x = 400;
        shot(gm, false, 420, w.y + 2 - 20);
        gm.process();
        Assert.True(w.is_alive);
        shot(gm, false, 420, w.y + 70);
        gm.process();
        Assert.False(w.is_alive);

        // A flyer (v_margin 30) heading for a low goal moves 5 down before the hit test; the
        // bullet's bottom is 20 px into its moved picture.
        gm = new_game(rolls: new Rolls(max => max == 3 ? 1 : max - 1));
        gm.process();
        var f = (FlyingPerson)get<ArrayList>(gm, "monsters2")[0];
        f.x = 400;
        f.goal_y = 1000;
        shot(gm, false, 420, f.y + 5 + 20 - 20);
        gm.process();
        Assert.True(f.is_alive);
        shot(gm, false, 420, f.y + 65);
        gm.process();
        Assert.False(f.is_alive);
    }
}
