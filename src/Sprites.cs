/*
 * Defines the game's moving sprites: a falling figure, walkers that can drop into gaps, fliers, a
 * boss, bullets and the player, each with public position, speed and size fields. Each class
 * except Bullet has a move() that advances it by one frame. Player.move writes the shared
 * Module1.left_offset and Module1.is_scrolling. The walker and flier classes read these to shift
 * themselves and to find gaps, so they use whatever values the player's last move left. Boss,
 * FiringPerson and Player declare their own move, which hides rather than overrides the base one,
 * so the version that runs depends on the variable's declared type.
 */
using System;
using System.Drawing;
/// <summary>
/// Falls straight down 3 pixels per move, with no limit on y.
/// </summary>
class Girl
{
  public int x;
  
  public int y;
  
  public int dy;
  
  public int width;
  
  public int height;
  
  public Bitmap pic;
  
  public Girl(int x, int y, int width, int height, Bitmap pic)
  {
    this.x = x;
    this.y = y;
    dy = 3;
    this.width = width;
    this.height = height;
    this.pic = pic;
  }
  
  public void move()
  {
    y += dy;
  }
}






class JumpingPerson
{
  public int x;
  
  public int y;
  
  public int width;
  
  public int height;
  
  public int dx;
  
  public int dy;
  
  /// <summary>
  /// Added to x in get_depth, so gap tests are made at x + left_offset + h_margin rather than at
  /// the sprite's left edge.
  /// </summary>
  public int h_margin;
  
  public int v_margin;
  
  public bool is_jumping;
  
  public Bitmap pic_cur;
  
  public bool is_alive;
  
  /// <summary>
  /// Counts down by one on every move once is_alive is false, with no lower bound in this class.
  /// </summary>
  public int dis_timeout;
  
  public Bitmap[] pic_left;
  
  public Bitmap[] pic_right;
  
  public int pic_i;
  
  public int step_counter;
  
  /// <summary>
  /// Gravity built up during the current jump or fall, and reset to 0 on landing.
  /// </summary>
  public float jumping_sum;
  
  public JumpingPerson(int x, int y, int width, int height, int h_margin, int v_margin, int dx, int dy, Bitmap left, Bitmap left2, Bitmap right, Bitmap right2)
  {
    this.x = x;
    this.y = y;
    this.width = width;
    this.height = height;
    this.h_margin = h_margin;
    this.v_margin = v_margin;
    this.dx = dx;
    this.dy = dy;
    is_jumping = false;
    pic_i = 0;
    is_alive = true;
    dis_timeout = 0;
    pic_left = new Bitmap[2];
    pic_right = new Bitmap[2];
    pic_left[0] = left;
    pic_left[1] = left2;
    pic_right[0] = right;
    pic_right[1] = right2;
    if (dx < 0)
      pic_cur = pic_left[0];
    else
      pic_cur = pic_right[0];
    step_counter = 0;
    jumping_sum = 0f;
  }

  public void move()
  {
    if (!is_alive)
      dis_timeout--;
    else
    {
      // A sprite standing on a gap starts falling at 24 pixels per frame and takes the jumping
      // path below.
      if (dy == 0 && get_depth(x) < 0)
      {
        dy = 24;
        is_jumping = true;
      }

      // While the view scrolls, the world moves left under the sprite, so it is shifted 6 pixels
      // further left on top of its own speed.
      if (Module1.is_scrolling)
        x += dx - 6;
      else
        x += dx;
      
      y += dy;
      if (!is_jumping)
      {
        if (dx != 0)
        {
          step_counter++;
          if (step_counter >= 5)
          {
            step_counter = 0;
            // The addition binds tighter than &, so this is (pic_i + 1) & 1, which toggles between
            // frames 0 and 1 every fifth walking move.
            pic_i = pic_i + 1 & 1;
            if (dx < 0)
              pic_cur = pic_left[pic_i];
            else
              pic_cur = pic_right[pic_i];
          }
        }
      }
      else
      {
        // Math.Round gives 0 while the sum is under about 0.5, so for roughly the first 25 frames
        // dy stays unchanged; after that it grows by 1 per frame, then by 2 once the sum passes
        // about 1.5.
        jumping_sum = (float) (jumping_sum + 0.02);
        dy += (int) Math.Round(jumping_sum);
        // Landing needs solid ground, downward motion and feet (y + height) inside the 580 to 600
        // band. A sprite over a gap, or one that skips past the band in a single step, keeps
        // falling.
        if (get_depth(x) >= 0 && dy > 0 && y + height >= 580 && y + height <= 600)
        {
          dy = 0;
          is_jumping = false;
          jumping_sum = 0;
        }
      }
    }
  }
  
  /// <summary>
  /// Gives an upward speed of 6 and turns on gravity, without checking whether the sprite is
  /// already in the air.
  /// </summary>
  public void jump()
  {
    dy = -6;
    is_jumping = true;
  }
  
  /// <summary>
  /// Converts screen x to world x and reports -1 inside the two gap ranges and 10 elsewhere;
  /// callers test only the sign. For example, left_offset 1300, h_margin 20 and x 30 give 1350,
  /// which falls in a gap.
  /// </summary>
  public int get_depth(int x)
  {
    x += Module1.left_offset + h_margin;
    if (x >= 1336 && x <= 1446 || x >= 3670 && x <= 3740)
      return -1;
    else
      return 10;
  }
}





/// <summary>
/// Facing is kept apart from the sign of dx, so Player and Boss keep facing a way while dx is 0.
/// </summary>
public enum Direction
{
  LEFT,
  RIGHT
}

class FlyingPerson
{
  public int x;
  
  public int y;
  
  public int width;
  
  public int height;
  
  public int dx;
  
  public int dy;
  
  public int h_margin;
  
  public int v_margin;
  
  public Bitmap pic_cur;
  
  public bool is_alive;
  
  public int dis_timeout;
  
  public int fire_timeout;
  
  /// <summary>
  /// -1 means there is no vertical target, and the next move then picks a new one.
  /// </summary>
  public int goal_y;
  
  public Bitmap[] pic_left;
  
  public Bitmap[] pic_right;
  
  public int pic_i;
  
  public int step_counter;
  
  public FlyingPerson(int x, int y, int width, int height, int h_margin, int v_margin, int dx, int dy, Bitmap left, Bitmap left2, Bitmap right, Bitmap right2)
  {
    this.x = x;
    this.y = y;
    this.width = width;
    this.height = height;
    this.h_margin = h_margin;
    this.v_margin = v_margin;
    this.dx = dx;
    this.dy = dy;
    pic_i = 0;
    fire_timeout = 0;
    is_alive = true;
    dis_timeout = 0;
    goal_y = -1;
    pic_left = new Bitmap[2];
    pic_right = new Bitmap[2];
    pic_left[0] = left;
    pic_left[1] = left2;
    pic_right[0] = right;
    pic_right[1] = right2;
    if (dx < 0)
      pic_cur = pic_left[0];
    else
      pic_cur = pic_right[0];
    step_counter = 0;
  }
  
  public void move()
  {
    if (!is_alive)
      dis_timeout--;
    else
    {
      if (fire_timeout > 0)
        fire_timeout--;
      if (Module1.is_scrolling)
        x += dx - 6;
      else
        x += dx;
      if (goal_y < 0)
      {
        Random random = new Random();
        // Next(660) returns 0 to 659.
        goal_y = random.Next(660);
      }
      else if (y >= goal_y - 5 && y <= goal_y + 5)
        goal_y = -1;
      // The speed is always 5 toward the target, or 0 when level with it or with no target.
      if (goal_y < 0)
        dy = 0;
      else
        dy = Math.Sign(goal_y - y) * 5;
      y += dy;
      step_counter++;
      if (step_counter >= 5)
      {
        step_counter = 0;
        pic_i = pic_i + 1 & 1;
        if (dx < 0)
          pic_cur = pic_left[pic_i];
        else
          pic_cur = pic_right[pic_i];
      }
    }
  }
}




/// <summary>
/// Bounces between the screen edges with its own move, which ignores is_alive and scrolling and
/// starts with 15 health.
/// </summary>
class Boss : FlyingPerson
{
  public Direction dir;
  
  public int health;
  
  public Boss(int x, int y, int width, int height, int h_margin, int v_margin, int dx, int dy, Bitmap left, Bitmap left2, Bitmap right, Bitmap right2) : base(x, y, width, height, h_margin, v_margin, dx, dy, left, left2, right, right2)
  {
    health = 15;
    dir = Direction.RIGHT;
  }
  
  public void move()
  {
    if (fire_timeout > 0)
      fire_timeout--;
    step_counter++;
    if (step_counter >= 5)
    {
      step_counter = 0;
      pic_i = pic_i + 1 & 1;
      if (dir == Direction.LEFT)
        pic_cur = pic_left[pic_i];
      else
        pic_cur = pic_right[pic_i];
    }
    // At or above the top, each frame has a 1 in 36 chance of starting a dive at 5 pixels per
    // frame. dy then stays 5 until the floor band 590 - height ± 5 turns it to -5, and it climbs
    // back up.
    if (y <= 0)
    {
      Random random = new Random();
      if (random.Next(36) == 0)
        dy = 5;
      else
        dy = 0;
      // With no horizontal speed, a random direction is chosen at 5 pixels per frame.
      if (dx == 0)
      {
        if (random.Next(2) == 0)
        {
          dir = Direction.RIGHT;
          dx = 5;
        }
        else
        {
          dir = Direction.LEFT;
          dx = -5;
        }
      }
    }
    else if (y >= 590 - height - 5 && y <= 590 - height + 5)
      dy = -5;
    // Reverses within 5 pixels of either edge. With width 100 the right band is 695 to 705.
    if (x >= -5 && x <= 5 || x >= 800 - width - 5 && x <= 800 - width + 5)
    {
      if (dir == Direction.LEFT)
        dir = Direction.RIGHT;
      else
        dir = Direction.LEFT;
      dx = -dx;
    }
    x += dx;
    y += dy;
  }
}




class Bullet
{
  public int x;
  
  public int y;
  
  public int dx;
  
  public int dy;
  
  public int width;
  
  public int height;
  
  public Bitmap img;
  
  /// <summary>
  /// Tells whose bullet this is; the class itself only holds data.
  /// </summary>
  public bool is_monsters;
  
  public Bullet(bool is_monsters, int x, int y, int width, int height, int dx, int dy, Bitmap img)
  {
    this.x = x;
    this.y = y;
    this.is_monsters = is_monsters;
    this.width = width;
    this.height = height;
    this.dx = dx;
    this.dy = dy;
    this.img = img;
  }
}




class FiringPerson : JumpingPerson
{
  public int f_offset;
  
  public int fire_pause;
  
  public FiringPerson(int x, int y, int width, int height, int h_margin, int v_margin, int f_offset, int dx, int dy, Bitmap left, Bitmap left2, Bitmap right, Bitmap right2) : base(x, y, width, height, h_margin, v_margin, dx, dy, left, left2, right, right2)
  {
    this.f_offset = f_offset;
    fire_pause = 0;
  }
  
  /// <summary>
  /// Cools the fire delay by one frame after the inherited movement, stopping at 0.
  /// </summary>
  public void move()
  {
    base.move();
    if (fire_pause > 0)
      fire_pause--;
  }
}




class Player : JumpingPerson
{
  public int health;
  
  public Direction dir;
  
  public int f_offset;
  
  public int fire_pause;
  
  public int d_pause;
  
  public Player(int x, int y, int width, int height, int h_margin, int v_margin, int f_offset, int dx, int dy, Bitmap left, Bitmap left2, Bitmap right, Bitmap right2) : base(x, y, width, height, h_margin, v_margin, dx, dy, left, left2, right, right2)
  {
    this.f_offset = f_offset;
    d_pause = 0;
    fire_pause = 0;
    health = 3;
    if (dx < 0)
      dir = Direction.LEFT;
    else
      dir = Direction.RIGHT;
  }
  
  public void move()
  {
    // Uses !is_jumping rather than dy == 0 to start a fall into a gap.
    if (!is_jumping && get_depth(x) < 0)
    {
      dy = 24;
      is_jumping = true;
    }
    // Moving right past the screen middle (x 400) scrolls the world instead of moving the player.
    if (x > 400 && dx > 0)
    {
      // The view scrolls instead of the player only while the right edge (left_offset + 800) is
      // short of 5187. After that, the view stands still and the player walks on until x reaches
      // 800 - width.
      if (Module1.left_offset + 800 < 5187)
      {
        Module1.left_offset += dx;
        Module1.is_scrolling = true;
      }
      else
      {
        Module1.is_scrolling = false;
        if (dx <= 0 || x <= 800 - width)
          x += dx;
      }
    }
    else
    {
      // Leftward movement still applies while x >= -6. For example, x -5 with dx -6 moves to -11,
      // and then the player stops.
      Module1.is_scrolling = false;
      if (dx >= 0 || x >= -6)
        x += dx;
    }
    y += dy;
    // The picture is reset from dir every frame, so facing follows dir even when dx is 0.
    if (dir == Direction.LEFT)
      pic_cur = pic_left[pic_i];
    else
      pic_cur = pic_right[pic_i];
    if (!is_jumping)
    {
      if (dx != 0)
      {
        step_counter++;
        if (step_counter >= 5)
        {
          step_counter = 0;
          pic_i = pic_i + 1 & 1;
        }
      }
    }
    else
    {
      // Uses the same gravity and landing rule as JumpingPerson.move.
      jumping_sum = (float) (jumping_sum + 0.02);
      dy += (int) Math.Round(jumping_sum);
      if (get_depth(x) >= 0 && dy > 0 && y + height >= 580 && y + height <= 600)
      {
        dy = 0;
        is_jumping = false;
        jumping_sum = 0;
      }
    }
  }
}
