/*
 * Drives Form1 as the running program does: keys go through its OnKeyDown and OnKeyUp handlers,
 * and each tick invokes its timer handler. The tests then read the player, bullets and Module1's
 * static scroll state through Env's reflection helpers. Each test builds its form through
 * new_form, which zeroes left_offset first, because a new GameEnv picks its starting offset from
 * the value left there.
 */
using System.Windows.Forms;
using Xunit;
using static Env;

/// <summary>
/// The jobs that go through keys, driven through Form1's handlers and timer tick as the program
/// runs them.
/// </summary>
public class FormTests
{
    static TestForm new_form()
    {
        Module1.left_offset = 0;
        var form = new TestForm();
        set(form.gm, "monster_pause", 1000000);
        return form;
    }

    [Fact]
    public void The_window_is_800x600_with_the_game_title()
    {
        using (var form = new_form())
        {
            Assert.Equal(new System.Drawing.Size(800, 600), form.ClientSize);
            Assert.Equal("The story of Mike and his love (player@mail.example)", form.Text);
        }
    }

    [Fact]
    public void Arrows_walk_and_scroll_past_x_400_and_stop_at_the_left_edge()
    {
        using (var form = new_form())
        {
            var p = player(form.gm);
            form.key_down(Keys.Right);
            form.tick(5);
            // Five ticks of 6 px from x 0 give 30, and the first step moves the walking picture on
            // to index 1.
            Assert.Equal(30, p.x);
            Assert.Equal(Direction.RIGHT, p.dir);
            Assert.Equal(1, p.pic_i);
            // x passes 400 at tick 67 (402); after that the view scrolls instead.
            form.tick(65);
            // After 70 ticks in all, 67 walking ticks reach 402; the 3 ticks after that scroll the
            // view 6 px each, so left_offset is 18 while x stays put.
            Assert.Equal(402, p.x);
            Assert.Equal(18, Module1.left_offset);
            form.key_up(Keys.Right);
            form.tick();
            Assert.Equal(0, p.dx);
            Assert.False(Module1.is_scrolling);
            form.key_down(Keys.Left);
            form.tick(80);
            // 80 ticks of 6 px is more than the 67 needed to walk back from 402, so the player is
            // already held at the edge; one more tick must not move it, and walking left never
            // winds left_offset back.
            int edge = p.x;
            form.tick();
            Assert.Equal(Direction.LEFT, p.dir);
            Assert.Equal(edge, p.x);
            Assert.InRange(edge, -12, 0);
            Assert.Equal(18, Module1.left_offset);
        }
    }

    [Fact]
    public void Space_jumps_only_from_the_ground_and_the_air_keeps_take_off_speed()
    {
        using (var form = new_form())
        {
            var p = player(form.gm);
            form.key_down(Keys.Right);
            form.key_down(Keys.Space);
            form.tick();
            Assert.True(p.is_jumping);
            Assert.Equal(334, p.y);
            form.key_up(Keys.Right);
            int ticks = 0, last_dy = p.dy;
            // Space stays held: it must not jump again in the air, so dy only grows.
            while (p.is_jumping && ticks++ < 200)
            {
                form.tick();
                // dx stays 6 after Right is released, because in the air the player keeps its
                // take-off speed.
                Assert.Equal(6, p.dx);
                Assert.True(p.dy >= last_dy || !p.is_jumping);
                last_dy = p.dy;
            }
            Assert.False(p.is_jumping);
            // Landing puts the player's bottom on the ground, between 580 and 600.
            Assert.InRange(p.y + p.height, 580, 600);
        }
    }

    [Fact]
    public void X_fires_from_the_facing_side_once_every_25_ticks()
    {
        using (var form = new_form())
        {
            var p = player(form.gm);
            var bullets = Env.bullets(form.gm);
            form.key_down(Keys.X);
            form.tick();
            var b = Assert.IsType<Bullet>(Assert.Single(bullets));
            // The shot starts 7 px beyond the player's right side and moves 7 px a tick.
            Assert.Equal(p.x + p.width + 7, b.x);
            Assert.Equal(7, b.dx);
            form.tick(24);
            Assert.Single(bullets);
            form.key_down(Keys.Left);
            form.tick();
            // The first tick plus 24 more make 25 ticks with one bullet. On the 26th tick, now
            // facing left, the player fires a second bullet at -7.
            Assert.Equal(2, bullets.Count);
            Assert.Equal(-7, ((Bullet)bullets[1]).dx);
            // The left shot has left the screen and is removed.
            form.tick();
            Assert.Same(b, Assert.Single(bullets));
        }
    }

    [Fact]
    public void Enter_starts_a_new_game_only_after_a_game_over_and_key_up_always_clears()
    {
        using (var form = new_form())
        {
            var gm = form.gm;
            form.key_down(Keys.Return);
            // Enter during a running game keeps the same GameEnv.
            Assert.Same(gm, form.gm);
            player(gm).health = 0;
            form.tick();
            Assert.False(gm.game_in_progress);
            Assert.False(form.running);
            form.key_down(Keys.Right);
            form.key_up(Keys.Right);
            // After game over the timer is stopped, yet key_up still clears right_pressed.
            Assert.False(gm.right_pressed);
            // The last game got past 3800, so the next one starts there.
            Module1.left_offset = 3900;
            form.key_down(Keys.Return);
            Assert.NotSame(gm, form.gm);
            Assert.True(form.gm.game_in_progress);
            Assert.True(form.running);
            Assert.Equal(3800, Module1.left_offset);
        }
    }
}
