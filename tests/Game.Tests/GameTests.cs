using System.Drawing;
using Xunit;

// The game keeps its scroll state in the static Module1, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    [Fact]
    public void Start_draws_background_player_and_three_hearts()
    {
        Module1.left_offset = 0;
        var screen = new Bitmap(800, 600);
        var gm = new GameEnv(Graphics.FromImage(screen));
        gm.process();
        gm.draw();
        Assert.Equal(Color.FromArgb(135, 206, 235), screen.GetPixel(400, 100));
        Assert.Equal(Color.FromArgb(0, 0, 255), screen.GetPixel(70, 465));
        foreach (int x in new[] { 656, 706, 756 })
            Assert.Equal(Color.FromArgb(255, 0, 0), screen.GetPixel(x, 37));
    }
}
