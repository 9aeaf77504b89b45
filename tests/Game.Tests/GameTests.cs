/*
 * Runs GameEnv directly: one process() call is one tick, and draw() paints an 800x600 bitmap whose
 * pixels are then read. Chance is fixed by putting a Rolls into GameEnv's rnd. A roll with bound 3
 * picks the monster kind: 0 gives a walker in monsters1, 1 gives a flyer in monsters2 and 2 gives
 * a gunner. A gunner fires when its roll with bound 60 comes up 0. Private fields such as the
 * monster lists, bullets, boss and girl are reached through Env's helpers, and shot() places
 * bullets by hand so hits land where a test needs them.
 */
using System.Collections;
using System.Drawing;
using Xunit;
using static Env;

// The game keeps its scroll state in the static Module1, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // Spawn a walker or a flyer; no other roll comes up 0, so nothing jumps or fires by chance.
    static Rolls walker = new Rolls(max => max == 3 ? 0 : max - 1);

    static Rolls flyer = new Rolls(max => max == 3 ? 1 : max - 1);

    [Fact]
    public void Start_draws_background_player_and_three_hearts()
    {
        var screen = new Bitmap(800, 600);
        var gm = new_game(screen);
        gm.process();
        gm.draw();
        // The sky colour shows at (400,100) and the player's blue at (70,465), with a red pixel in
        // each of three hearts set 50 px apart.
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
        var gm = new_game(rolls: walker);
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
        gm = new_game(rolls: flyer);
        gm.process();
        var f = (FlyingPerson)get<ArrayList>(gm, "monsters2")[0];
        f.x = 400;
        // A goal of 1000 makes sure the flyer heads down on this tick.
        f.goal_y = 1000;
        shot(gm, false, 420, f.y + 5 + 20 - 20);
        gm.process();
        Assert.True(f.is_alive);
        shot(gm, false, 420, f.y + 65);
        gm.process();
        Assert.False(f.is_alive);
    }


    static int monster_count(GameEnv gm)
    {
        // Counts all three monster lists together, so a test can check that there are none, or
        // exactly one.
        return get<ArrayList>(gm, "monsters1").Count + get<ArrayList>(gm, "monsters2").Count + get<ArrayList>(gm, "monsters3").Count;
    }

    [Fact]
    public void Scrolling_stops_at_the_level_end_and_the_player_walks_on_to_the_edge()
    {
        var gm = new_game();
        var p = player(gm);
        Module1.left_offset = 4380;
        p.x = 402;
        gm.right_pressed = true;
        run(gm, 50);
        // From 4380 the view scrolls two ticks of 6 px to 4392 and then stops. The player walks on
        // from 402 to 660, which is 258 px or 43 ticks, well inside the 50.
        Assert.Equal(4392, Module1.left_offset);
        Assert.Equal(660, p.x);
        // The view stood still, so the next game's first monster moves only its own 5 px.
        p.health = 0;
        gm.process();
        // is_scrolling is static in Module1, so the stopped view at game over is what the new
        // game's first tick sees.
        gm = new_game(rolls: walker);
        gm.process();
        Assert.Equal(795, ((JumpingPerson)get<ArrayList>(gm, "monsters1")[0]).x);
    }

    [Fact]
    public void Walking_into_a_pit_falls_through_and_ends_the_game()
    {
        var gm = new_game();
        var p = player(gm);
        Module1.left_offset = 1200;
        gm.right_pressed = true;
        // At offset 1200, walking right reaches a pit within 60 ticks; the fall ends the game with
        // all three hearts left.
        run(gm, 60);
        Assert.False(gm.game_in_progress);
        Assert.True(p.y >= 600);
        Assert.Equal(3, p.health);
    }

    [Fact]
    public void A_hit_monster_burns_for_7_ticks_and_is_then_removed_with_the_bullet()
    {
        var gm = new_game(rolls: walker);
        gm.process();
        var monsters = get<ArrayList>(gm, "monsters1");
        var w = (JumpingPerson)monsters[0];
        w.x = 400;
        shot(gm, false, 420, w.y + 70);
        gm.process();
        // On the hit tick the walker's picture becomes fire_img, and the bullet is gone at once.
        Assert.Same(get<Bitmap>(gm, "fire_img"), w.pic_cur);
        Assert.Empty(bullets(gm));
        run(gm, 7);
        // Seven more ticks leave it in the list; the eighth process() takes it out.
        Assert.Same(w, Assert.Single(monsters));
        gm.process();
        Assert.Empty(monsters);
    }

    [Fact]
    public void One_monster_comes_at_a_time_and_only_after_the_60_tick_pause()
    {
        var gm = new_game(rolls: walker);
        gm.process();
        var w = (JumpingPerson)get<ArrayList>(gm, "monsters1")[0];
        // It spawns at x 795, walking left 5 px a tick.
        Assert.Equal(795, w.x);
        Assert.Equal(-5, w.dx);
        run(gm, 70);
        Assert.Equal(1, monster_count(gm));
        // Once it is gone, the pause has long run out, so the next comes on the tick after.
        w.x = -10;
        // This is tick 72: the walker is pushed off and removed, and tick 73 spawns the next one.
        gm.process();
        Assert.Equal(0, monster_count(gm));
        gm.process();
        var next = (JumpingPerson)get<ArrayList>(gm, "monsters1")[0];
        next.x = -10;
        // The monster spawned at tick 73 is removed at tick 74. Ticks up to 132 stay empty, and
        // tick 133, 60 ticks after that spawn, brings a new one.
        run(gm, 59);
        Assert.Equal(0, monster_count(gm));
        gm.process();
        Assert.Equal(1, monster_count(gm));
    }

    [Fact]
    public void A_walker_jumps_at_the_cliff_edges_and_by_chance()
    {
        var gm = new_game(rolls: walker);
        gm.process();
        var w = (JumpingPerson)get<ArrayList>(gm, "monsters1")[0];
        Assert.False(w.is_jumping);
        Module1.left_offset = 1000;
        // At offset 1000, x 465 is at a cliff edge, so the walker jumps on this tick.
        w.x = 465;
        gm.process();
        Assert.True(w.is_jumping);

        // With every roll at 0, a walker spawns and jumps by chance on its first tick.
        gm = new_game(rolls: new Rolls(max => 0));
        gm.process();
        Assert.True(((JumpingPerson)get<ArrayList>(gm, "monsters1")[0]).is_jumping);
    }

    static void assert_one_monster_shot(GameEnv gm, int dx, int dy)
    {
        var b = (Bullet)Assert.Single(bullets(gm));
        Assert.True(b.is_monsters);
        Assert.Equal(dx, b.dx);
        Assert.Equal(dy, b.dy);
    }

    [Fact]
    public void A_flyer_fires_a_diagonal_shot_only_from_above_at_the_right_distance()
    {
        var gm = new_game(rolls: flyer);
        gm.process();
        var f = (FlyingPerson)get<ArrayList>(gm, "monsters2")[0];
        // Level with its goal at 200 it stays there, 140 above the player.
        f.y = f.goal_y = 200;
        // At x 705 the flyer is too far to fire. At 305 it fires down and to the left, at 7 px a
        // tick on each axis.
        f.x = 705;
        gm.process();
        Assert.Empty(bullets(gm));
        f.y = f.goal_y = 200;
        f.x = 305;
        gm.process();
        assert_one_monster_shot(gm, -7, 7);
    }

    [Fact]
    public void A_gunner_fires_a_level_shot_by_chance_and_then_reloads()
    {
        // Bound 3 gives 2 for a gunner, bound 60 gives 0 so it fires at once, and every other roll
        // gives 1.
        var gm = new_game(rolls: new Rolls(max => max == 3 ? 2 : max == 60 ? 0 : 1));
        gm.process();
        assert_one_monster_shot(gm, -7, 0);
        gm.process();
        Assert.Single(bullets(gm));
    }

    [Fact]
    public void Touching_a_monster_or_its_shot_costs_one_heart()
    {
        var gm = new_game(rolls: walker);
        gm.process();
        var p = player(gm);
        ((JumpingPerson)get<ArrayList>(gm, "monsters1")[0]).x = 50;
        run(gm, 3);
        Assert.Equal(2, p.health);
        // A monster shot on the player costs one more heart and is removed.
        shot(gm, true, 50, 400);
        gm.process();
        Assert.Equal(1, p.health);
        Assert.Empty(bullets(gm));
    }

    [Fact]
    public void Game_over_shows_the_gold_screen_freezes_and_picks_the_restart_offset()
    {
        var screen = new Bitmap(800, 600);
        var gm = new_game(screen);
        var p = player(gm);
        p.health = 0;
        gm.right_pressed = true;
        gm.process();
        Assert.False(gm.game_in_progress);
        // Gold fills the screen at game over, and a further tick moves nothing though Right is
        // held.
        Assert.Equal(Color.FromArgb(255, 215, 0), screen.GetPixel(10, 10));
        gm.process();
        Assert.Equal(0, p.x);
        Module1.left_offset = 3800;
        // These GameEnvs are built only for their effect on left_offset: 3800 restarts at 0, while
        // anything above 3800 restarts at 3800.
        new GameEnv(Graphics.FromImage(screen));
        Assert.Equal(0, Module1.left_offset);
        Module1.left_offset = 3801;
        new GameEnv(Graphics.FromImage(screen));
        Assert.Equal(3800, Module1.left_offset);
    }

    /// <summary>
    /// A game with monsters held off, moved to 4384 and given one tick, so the boss stage is
    /// already running.
    /// </summary>
    static GameEnv boss_stage(Bitmap screen = null)
    {
        var gm = new_game(screen);
        Module1.left_offset = 4384;
        gm.process();
        return gm;
    }

    [Fact]
    public void The_boss_stage_starts_once_at_4384_clearing_monsters_and_refilling_health()
    {
        var screen = new Bitmap(800, 600);
        var gm = new_game(screen, walker);
        var p = player(gm);
        Module1.left_offset = 4383;
        // 4383 is one short, so there is no boss yet; the walker spawned on this tick is cleared
        // once 4384 is reached.
        gm.process();
        Assert.Null(get<Boss>(gm, "boss"));
        Module1.left_offset = 4384;
        p.health = 1;
        gm.process();
        var boss = get<Boss>(gm, "boss");
        Assert.Equal(0, monster_count(gm));
        Assert.Equal(3, p.health);
        gm.draw();
        Assert.Equal(Color.FromArgb(128, 0, 128), screen.GetPixel(boss.x + 100, boss.y + 100));
        p.health = 2;
        // 70 more ticks keep the same boss, bring no monsters and give no second refill of health.
        run(gm, 70);
        Assert.Same(boss, get<Boss>(gm, "boss"));
        Assert.Equal(2, p.health);
        Assert.Equal(0, monster_count(gm));
    }

    [Fact]
    public void The_boss_turns_at_the_edges_climbs_back_and_fires_only_facing_the_player()
    {
        var gm = boss_stage();
        var boss = get<Boss>(gm, "boss");
        boss.x = 548;
        boss.y = 412;
        boss.dy = 5;
        // At x 548 the boss turns left at 5 px a tick, and going down from y 412 it climbs back 5
        // to 407.
        gm.process();
        Assert.Equal(Direction.LEFT, boss.dir);
        Assert.Equal(-5, boss.dx);
        Assert.Equal(407, boss.y);
        // 400 px right of the player and 340 above it: in the window, but facing away.
        boss.x = 400;
        boss.y = 0;
        boss.dir = Direction.RIGHT;
        boss.dx = 5;
        gm.process();
        Assert.Empty(bullets(gm));
        boss.x = 400;
        boss.y = 0;
        boss.dir = Direction.LEFT;
        boss.dx = -5;
        gm.process();
        assert_one_monster_shot(gm, -7, 7);
    }

    [Fact]
    public void Touching_the_boss_costs_a_heart_then_100_ticks_of_grace_but_its_shots_always_cost()
    {
        var gm = boss_stage();
        var boss = get<Boss>(gm, "boss");
        var p = player(gm);
        boss.x = 20;
        boss.y = 300;
        boss.dx = boss.dy = 0;
        // Overlapping the player at (20,300) costs one heart on the first tick.
        gm.process();
        Assert.Equal(2, p.health);
        shot(gm, true, 50, 400);
        gm.process();
        Assert.Equal(1, p.health);
        // Tick 2 is the shot, and ticks 3 to 100 are grace while the boss still overlaps; tick 101
        // costs the last heart.
        run(gm, 98);
        Assert.Equal(1, p.health);
        gm.process();
        Assert.Equal(0, p.health);
    }

    [Fact]
    public void Fifteen_hits_beat_the_boss_then_firing_stops_and_the_girl_comes_down()
    {
        var screen = new Bitmap(800, 600);
        var gm = boss_stage(screen);
        var boss = get<Boss>(gm, "boss");
        // A hit sends a diving boss back up.
        boss.y = 200;
        boss.dy = 5;
        int hits = 0;
        while (boss.health > 0 && hits < 20)
        {
            // Each tick a fresh player bullet goes 100 px right of and 80 px below the boss's
            // corner, so every one hits.
            shot(gm, false, boss.x + 100, boss.y + 80);
            gm.process();
            if (hits++ == 0)
                Assert.Equal(195, boss.y);
        }
        Assert.Equal(15, hits);
        // Neither a monster shot parked at (700,100) nor X held through 150 ticks leaves a bullet
        // in the list.
        shot(gm, true, 700, 100);
        gm.x_pressed = true;
        run(gm, 150);
        Assert.Empty(bullets(gm));
        var girl = get<Girl>(gm, "girl");
        Assert.Equal(0, girl.dy);
        // The girl ends at rest with her bottom between 590 and 592, and her pink shows at
        // (500,400).
        Assert.InRange(girl.y + girl.height, 590, 592);
        gm.draw();
        Assert.Equal(Color.FromArgb(255, 105, 180), screen.GetPixel(500, 400));
    }
}
