/*
 * Runs one game session of a side-scrolling shooter. The constructor loads every sprite from the
 * pics folder and resets the shared Module1 state, then Form1's timer calls process() and, while
 * game_in_progress stays true, draw() once per tick. process() turns the key flags into player
 * motion and shots, spawns one monster at a time, moves monsters and bullets and resolves their
 * collisions, and once the world offset reaches 4384 switches to a boss fight that ends with the
 * girl descending. draw() builds the whole frame in an off-screen bitmap and copies it to the
 * window in one call, and show_scr() paints the end screen after process() clears
 * game_in_progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

    /// <summary>
    /// Holds all per-game state; Form1 replaces the whole instance on Enter after a game ends, so a
    /// restart is a fresh constructor run rather than a reset of existing fields.
    /// </summary>
    class GameEnv
    {
        /// <summary>
        /// bg is the wide world image that draw() crops by Module1.left_offset; buffer is the
        /// 800x600 frame assembled each tick before it is copied to the window.
        /// </summary>
        private Bitmap bg, buffer, girl_pic;
        private Bitmap heart;
        /// <summary>
        /// Plain bullet images fly horizontally, while the "2" images are used for the diagonal
        /// shots fired by flying monsters and the boss.
        /// </summary>
        private Bitmap bullet_left, bullet_right, bullet2_left, bullet2_right;
        /// <summary>
        /// Each enemy kind gets four frames, left, left2, right and right2, passed in that order to
        /// its constructor; the same order is used for the player's images in the constructor.
        /// </summary>
        private Bitmap monster1_left, monster1_left2, monster1_right, monster1_right2;
        private Bitmap monster2_left, monster2_left2, monster2_right, monster2_right2;
        private Bitmap monster3_left, monster3_left2, monster3_right, monster3_right2;
        private Bitmap boss_left, boss_left2, boss_right, boss_right2;
        /// <summary>
        /// Replaces a monster's current picture when it is hit, and stays on screen until that
        /// monster is removed.
        /// </summary>
        private Bitmap fire_img;
        
        /// <summary>
        /// girl stays null until the boss is defeated, and process() creates her only once; player
        /// is created in the constructor and is never null.
        /// </summary>
        private Girl girl;
        private Player player;
        private Graphics g;
        /// <summary>
        /// Untyped lists, so every foreach names the element type it expects; monsters1 holds
        /// JumpingPerson, monsters2 FlyingPerson, monsters3 FiringPerson, and bullets holds both
        /// player and monster shots, told apart by Bullet.is_monsters.
        /// </summary>
        private ArrayList monsters1, monsters2, monsters3, bullets;
        private Boss boss;
        
        /// <summary>
        /// One generator per game, shared by monster spawning, random jumps and random firing.
        /// </summary>
        private Random rnd;
        /// <summary>
        /// Tick countdown before the next monster may spawn; set to 60 after each spawn, which at
        /// Form1's 25 ms timer is 1.5 seconds.
        /// </summary>
        private int monster_pause;
        /// <summary>
        /// Set when boss health first reaches 0; from then on the player can no longer fire and
        /// process() only animates the girl.
        /// </summary>
        private bool boss_defeated;

        /// <summary>
        /// Form1's key handlers write these flags and process() reads them once per tick.
        /// </summary>
        public bool game_in_progress,
            left_pressed, right_pressed, space_pressed, x_pressed;

        /// <summary>
        /// Paths are resolved against the executable's folder, so the pics directory must sit next
        /// to the program regardless of the working directory.
        /// </summary>
        private Bitmap load_pic(string filename)
        {
            return new Bitmap(System.IO.Path.Combine(Application.StartupPath, "pics", filename));
        }

        /// <summary>
        /// Resets the shared scroll offset: a value up to 3800 restarts the world at 0, anything
        /// larger restarts at 3800. For example an offset of 2000 becomes 0, while 4384 after
        /// reaching the boss becomes 3800. The offset is left untouched on the very first game only
        /// if it is already 0.
        /// </summary>
        public GameEnv(Graphics g)
        {
            // процедура инициализации игровой среды

            if (Module1.left_offset <= 3800)
                Module1.left_offset = 0;
            else
                Module1.left_offset = 3800;

            // finish must be false before the first tick, or process() would skip the normal level
            // and draw() would dereference the still-null boss.
            Module1.finish = false;
            boss_defeated = false;

            // Keys held during the previous game's end screen are not carried over; the first
            // KeyDown after this sets them again.
            x_pressed = space_pressed = right_pressed = left_pressed = false;
            monster_pause = 0;

            // boss stays null until process() reaches the finish offset; draw() reads it only
            // while Module1.finish is true, which is set in the same step that creates it.
            bullets = new ArrayList();
            boss = null;
            monsters1 = new ArrayList();
            monsters2 = new ArrayList();
            monsters3 = new ArrayList();

            rnd = new Random();
            // The same Graphics object is kept for the whole game and is the only surface written
            // to the window, by draw() and by show_scr().
            this.g = g;	// ссылка на область вывода

            // загружаем изображения

            bg = load_pic("bg.png");
            girl_pic = load_pic("girl.png");

            heart = load_pic("heart.png");

            bullet_left = load_pic("bullet_left.png");
            bullet_right = load_pic("bullet_right.png");

            bullet2_left = load_pic("bullet2_left.png");
            bullet2_right = load_pic("bullet2_right.png");

            monster1_right = load_pic("monster1_right.png");
            monster1_right2 = load_pic("monster1_right2.png");
            monster1_left = load_pic("monster1_left.png");
            monster1_left2 = load_pic("monster1_left2.png");

            monster2_right = load_pic("monster2_right.png");
            monster2_right2 = load_pic("monster2_right2.png");
            monster2_left = load_pic("monster2_left.png");
            monster2_left2 = load_pic("monster2_left2.png");

            monster3_right = load_pic("monster3_right.png");
            monster3_right2 = load_pic("monster3_right2.png");
            monster3_left = load_pic("monster3_left.png");
            monster3_left2 = load_pic("monster3_left2.png");
            
            boss_right = load_pic("boss_right.png");
            boss_right2 = load_pic("boss_right2.png");
            boss_left = load_pic("boss_left.png");
            boss_left2 = load_pic("boss_left2.png");

            fire_img = load_pic("fire.png");

            // Matches the 800x600 client size Form1 sets, so the buffer can be copied at (0,0)
            // without scaling.
            buffer = new Bitmap(800, 600);

            // создаем основных действующих персонажей

            girl = null;
            player = new Player(0, 340, 145, 250, 40, 10, 112, 0, 0,
                load_pic("pl_left.png"), load_pic("pl_left2.png"), load_pic("pl_right.png"), load_pic("pl_right2.png"));

            // Form1 reads this after every process() call; it stays true until the player dies or
            // falls.
            game_in_progress = true;
        }

        

        /// <summary>
        /// Draws back to front: background slice, player, the three monster lists, bullets, then
        /// either the boss or the girl, and finally the hearts on top. Everything goes to buffer
        /// first, so the window receives one finished image per tick instead of each sprite drawn
        /// onto it separately.
        /// </summary>
        public void draw()
        {
            // прорисовка игровой среды, а также отдельных объектов

            Graphics ng = Graphics.FromImage(buffer); // создаем универсальный графический объект

            Rectangle dest, hpos;
            Point src;

            // рисуем видимую часть виртуального игрового мира
            hpos = new Rectangle(Module1.left_offset, 0, 800, 600); // берем часть картинки со смещением от левой границы
            dest = new Rectangle(0, 0, 800, 600); // целевая область на экране - левая верхняя

            // The source rectangle starts at the scroll offset, so with left_offset 1200 the
            // background columns 1200 to 1999 fill the whole window.
            ng.DrawImage(bg, dest, hpos, GraphicsUnit.Pixel); // рисуем часть картинки на основе универсального графического объекта

            // рисуем игрока

            Rectangle p_dst = new Rectangle(player.x, player.y, player.width, player.height);
            // Sprites are drawn in screen coordinates; only the background is shifted by
            // left_offset, and entity x values are already relative to the window.
            ng.DrawImage(player.pic_cur, p_dst);

            // рисуем врагов
            Rectangle dst_m, dst_b, dst_g;

            // Dead monsters are still in these lists while their fire image plays, so they are
            // drawn here until process() removes them.
            foreach (JumpingPerson m in monsters1)
            {
                dst_m = new Rectangle(
                        m.x, m.y, m.width, m.height);
                ng.DrawImage(m.pic_cur, dst_m);

            }

            foreach (FlyingPerson m in monsters2)
            {
                dst_m = new Rectangle(
                        m.x, m.y, m.width, m.height);
                ng.DrawImage(m.pic_cur, dst_m);

            }
            foreach (FiringPerson m in monsters3)
            {
                dst_m = new Rectangle(
                        m.x, m.y, m.width, m.height);
                ng.DrawImage(m.pic_cur, dst_m);

            }

            // рисуем пули

            foreach (Bullet b1 in bullets)
            {
                dst_b = new Rectangle(
                        b1.x, b1.y, b1.width, b1.height);

                ng.DrawImage(b1.img, dst_b);
            }

            // рисуем босса или освобожденную девушку

            if (Module1.finish)
            {
                // Only one of the two is drawn: the boss while boss_defeated is false, the girl
                // afterwards; girl is non-null here because process() creates her on the first
                // tick after the boss falls.
                if (boss_defeated == false)
                {
                    dst_b = new Rectangle(boss.x, boss.y, boss.width, boss.height);
                    ng.DrawImage(boss.pic_cur, dst_b);
                }
                else
                {
                    dst_g = new Rectangle(girl.x, girl.y, girl.width, girl.height);
                    ng.DrawImage(girl.pic, dst_g);
                }
            }

            // рисуем запас здоровья

            int xpos;
            // Hearts start at x 640 and step 50 pixels, so health 3 puts them at 640, 690 and 740,
            // each 32 pixels wide; at health 0 none are drawn.
            xpos = 640;
            for (int i = 0; i < player.health; i++)
            {
                dst_b = new Rectangle(xpos + i * 50, 20, 32, 34);
                ng.DrawImage(heart, dst_b);
            }

            src = new Point(0, 0);

            // The buffer is complete only at this point, so copying it here is the one moment the
            // window changes during a frame.
            g.DrawImage(buffer, src); // копируем изображение из памяти
            ng.Dispose();
            

        }

        /// <summary>
        /// Runs one tick in a fixed order: finish check, death check, key input, player fire, then
        /// either the normal level or the boss fight, and player.move() last. The early return on
        /// death skips all later steps, so nothing moves on the tick that ends the game. Lists are
        /// never changed inside their own foreach; removals are gathered first and applied after
        /// the loop.
        /// </summary>
        public void process()
        {
            // основной игровой процесс

            int gap_x;

            // финиш

            if (!Module1.finish && Module1.left_offset >= 4384)
            {
                // запускаем финишную сцену и вываливаем босса

                Module1.finish = true;
                // Leftover monsters are dropped so the boss fight starts with only the boss;
                // bullets already in flight are kept.
                monsters1.Clear();
                monsters2.Clear();
                monsters3.Clear();
                // Health is set, not added, to 3 before the boss fight, whatever the player had
                // left.
                player.health = 3;
                boss = new Boss(15, 0, 250, 178, 30, 30, 5, 0, boss_left, boss_left2, boss_right, boss_right2);
            }

            // проверяем, не выпал ли игрок из игрового мира

            if (player.y >= 600 || player.health <= 0)
            {
                // сообщаем об окончании игры
                game_in_progress = false;
                // show_scr() draws directly to the window; Form1 then stops its timer and skips
                // draw(), so this screen stays until Enter starts a new game.
                show_scr();
                return;
            }
            else
            {
                // обрабатываем нажатия на кнопки игрока

                // в прыжке невозможно повернуться в воздухе или ускорится в горизонтальном смысле
                if (!player.is_jumping)
                {

                    // Left is checked first, so holding both arrows moves left; these checks sit
                    // inside the is_jumping test, so dx and dir keep their take-off values for the
                    // whole jump.
                    if (left_pressed)
                    {
                        player.dir = Direction.LEFT;
                        player.dx = -6;
                    }
                    else
                        if (right_pressed)
                        {
                            player.dir = Direction.RIGHT;
                            player.dx = 6;
                        }
                        else
                        {
                            // With no arrow held the player stops at once; there is no
                            // deceleration.
                            player.dx = 0;
                        }

                    // по пробелу прыгаем
                    if (space_pressed == true)
                        player.jump();
                }

                // ждем, пока игрок сделает следующий выстрел
                if (player.fire_pause > 0) player.fire_pause--;

                // обрабатываем нажатие на X (стрельба игрока), если позволено сделать выстрел и босс еще не побежден
                if (x_pressed && player.fire_pause <= 0 && !boss_defeated)
                {
                    // A right shot starts at the player's right edge and moves +7 per tick, a left
                    // shot starts at the left edge and moves -7; f_offset sets its height relative
                    // to the player's top.
                    if (player.dir == Direction.RIGHT)
                        bullets.Add(new Bullet(false, player.x + player.width, player.y + player.f_offset,
                               38, 20, 7, 0, bullet_right));
                    else
                        bullets.Add(new Bullet(false, player.x, player.y + player.f_offset,
                                38, 20, -7, 0, bullet_left));

                    // After a shot, 25 ticks must pass (about 0.6 seconds at 25 ms each) before X
                    // fires again; holding X fires once each time the pause runs out.
                    player.fire_pause = 25;
                }

                // обрабатываем демонов по одному и пули на своем поле

                // до финиша идет обычный уровень, после - бой с боссом
                if (!Module1.finish)
                {
                    // даем демонам время на перегруппировку
                    if (monster_pause > 0) monster_pause--; 
                    
                    // The count check allows a spawn only when all three lists are empty, so at
                    // most one monster of any kind is alive, and 60 ticks must also have passed
                    // since the last spawn.
                    if (monster_pause <= 0 && monsters1.Count + monsters2.Count + monsters3.Count < 1)
                    {
                        // мы можем позволить сгенерировать только одно чудовище за раз        
                        // выбираем рандомно тип нового чудовища и формируем его
                        int mtype = rnd.Next(3);

                        // rnd.Next(3) returns 0, 1 or 2, so exactly one of these cases runs and
                        // each kind has a one-in-three chance; every new monster appears at x 800,
                        // the right edge, which the "x > 800" removal test does not yet catch.
                        switch (mtype)
                        {
                            case 0:
                                monsters1.Add(
                                new JumpingPerson(800, 430, 166, 160, 10, 5, -5, 0, monster1_left, monster1_left2, monster1_right, monster1_right2));
                                break;
                            case 1:
                                monsters2.Add(
                                new FlyingPerson(800, 230, 166, 130, 30, 30, -5, 0, monster2_left, monster2_left2, monster2_right, monster2_right2));
                                break;
                            case 2:
                                monsters3.Add(
                                new FiringPerson(800, 430, 101, 160, 30, 5, 77, -5, 0, monster3_left, monster3_left2, monster3_right, monster3_right2));
                                
                                break;
                        }
                        monster_pause = 60;
                    }
                    // обрабатываем монстров

                    ArrayList dm1 = new ArrayList();
                    // Monsters to delete are collected here and removed after the loops, because
                    // removing from an ArrayList during its own foreach throws
                    // InvalidOperationException.
                    ArrayList dm2 = new ArrayList();
                    ArrayList dm3 = new ArrayList();

                    // Each monster takes exactly one of three branches per tick: removed if off
                    // screen or finished burning, hit if alive and touching the player, otherwise
                    // moved.
                    foreach (JumpingPerson m in monsters1)
                    {
                        // проверяем, не вылетели ли  наши чудовища за границы игрового мира						

                        if (
                        m.x < 0 || m.x > 800 ||
                        m.y > 600 ||
                        (m.is_alive == false && m.dis_timeout <= 0)
                        )
                        {
                            // A burnt monster is removed once dis_timeout has reached 0; before
                            // that it falls through to the movement branch and keeps showing the
                            // fire image.
                            dm1.Add(m);
                        }
                        // чудовище не вылетело, а потому проверяем встречу живого чудовища с игроком
                        else if (m.is_alive == true &&
                                    (player.x + player.width - player.h_margin >= m.x + m.h_margin) &&
                                    (player.y + player.height - player.v_margin >= m.y + m.v_margin) &&
                                    (player.x + player.h_margin < m.x + m.width - m.h_margin) &&
                                    (player.y - player.v_margin < m.y + m.height - m.v_margin)
                                    )
                        {
                            // с игроком приключилась встреча, снижаем запас здоровья
                            player.health--;

                            // A hit monster is turned into a burning one in place: stopped, drawn
                            // with fire_img at 147x166, no longer alive, and kept for a 7-tick
                            // timeout before removal.
                            m.width = 147;
                            m.height = 166;
                            m.dy = 0;
                            m.dx = 0;
                            m.pic_cur = fire_img;
                            m.is_alive = false;
                            m.dis_timeout = 7;

                        }

                        else
                        {
                            // пока что не ударили - чудовище продолжает свое движение

                            // обрабатываем обрывы, 
                            // которые ему нравятся и куда он желает прыгнуть
                            if (
                            (m.x + Module1.left_offset > 1446 && m.x + Module1.left_offset <= 1476)
                            || (m.x + Module1.left_offset > 3740 && m.x + Module1.left_offset <= 3770)
                                )
                            {
                                // The test uses the monster's world position, screen x plus scroll
                                // offset, so it fires at the same two 30-pixel world strips
                                // wherever the view is; for example at offset 1000 a monster at
                                // screen x 460 is at world 1460 and jumps.
                                m.jump();
                            }
                            // иногда чудовище также прыгает просто так в случайные моменты своей жизни
                            else
                                if (m.is_jumping == false)
                                {
                                    // On any tick a grounded monster outside those strips has a 1
                                    // in 36 chance of a random jump.
                                    if (rnd.Next(36) == 0)
                                    {
                                        m.jump();
                                    }
                                }
                            // move() runs for both live monsters and burning ones still on their
                            // timeout.
                            m.move();
                        }
                    }

                    // Flying monsters never jump; they only move and may fire a diagonal shot down
                    // and to the left.
                    foreach (FlyingPerson f in monsters2)
                    {
                        // проверяем, не вылетели ли  наши чудовища за границы игрового мира						

                        if (
                        f.x < 0 || f.x > 800 ||
                        f.y > 600 ||
                        (f.is_alive == false && f.dis_timeout <= 0)
                        )
                        {
                            dm2.Add(f);
                        }
                        // чудовище не вылетело, а потому проверяем встречу живого чудовища с игроком
                        else if (f.is_alive == true &&
                                    (player.x + player.width - player.h_margin >= f.x + f.h_margin) &&
                                    (player.y + player.height - player.v_margin >= f.y + f.v_margin) &&
                                    (player.x + player.h_margin < f.x + f.width - f.h_margin) &&
                                    (player.y - player.v_margin < f.y + f.height - f.v_margin)
                                    )
                        {
                            // с игроком приключилась встреча, снижаем запас здоровья
                            player.health--;

                            f.width = 147;
                            f.height = 166;
                            f.dy = 0;
                            f.dx = 0;
                            f.pic_cur = fire_img;
                            f.is_alive = false;
                            f.dis_timeout = 7;

                        }

                        else
                        {
                            // пока что не ударили - чудовище продолжает свое движение
                            f.move();

                            // стреляем, если чудовище выше игрока
                            if (f.is_alive && f.y < player.y)
                            {
                                // gap_x measures from the flyer's left edge to the player's right
                                // edge, and gap_y is the difference in top edges.
                                gap_x = Math.Abs(f.x - player.x - player.width); // расстояние по горизонтали
                                int gap_y = Math.Abs(f.y - player.y); // расстояние по вертикали

                                // если расстояние по горизонтали подходящее и пушка разогрелась - жахаем
                                if (
                                f.fire_timeout <= 0 &&
                                gap_x >= gap_y - 50 &&
                                gap_x <= gap_y + 50 &&
                                gap_x <= 200
                                )
                                {
                                    // The shot is allowed only when fire_timeout is 0 or less, the
                                    // flyer is within 200 pixels horizontally, and gap_x is within
                                    // 50 of gap_y, roughly a 45-degree line that matches the
                                    // bullet's (-7, 7) velocity; for example gap_y 150 with gap_x
                                    // 120 fires, gap_x 210 does not.
                                    f.fire_timeout = 100;
                                    // The bullet starts just left of the flyer and below it, so it
                                    // does not begin inside the flyer's own rectangle.
                                    bullets.Add(new Bullet(true, f.x - 33, f.y + f.height,
                                            33, 35, -7, 7, bullet2_left));
                                }
                            }
                        }
                    }
                    // Same three-branch structure as the jumping monsters, with random firing
                    // added when the monster neither leaps at a cliff strip nor jumps by chance.
                    foreach (FiringPerson m in monsters3)
                    {
                        // проверяем, не вылетели ли  наши чудовища за границы игрового мира						

                        if (
                        m.x < 0 || m.x > 800 ||
                        m.y > 600 ||
                        (m.is_alive == false && m.dis_timeout <= 0)
                        )
                        {
                            dm3.Add(m);
                        }
                        // чудовище не вылетело, а потому проверяем встречу живого чудовища с игроком
                        else if (m.is_alive == true &&
                                    (player.x + player.width - player.h_margin >= m.x + m.h_margin) &&
                                    (player.y + player.height - player.v_margin >= m.y + m.v_margin) &&
                                    (player.x + player.h_margin < m.x + m.width - m.h_margin) &&
                                    (player.y - player.v_margin < m.y + m.height - m.v_margin)
                                    )
                        {
                            // с игроком приключилась встреча, снижаем запас здоровья
                            player.health--;

                            m.width = 147;
                            m.height = 166;
                            m.dy = 0;
                            m.dx = 0;
                            m.pic_cur = fire_img;
                            m.is_alive = false;
                            m.dis_timeout = 7;

                        }

                        else
                        {
                            // пока что не ударили - чудовище продолжает свое движение

                            // обрабатываем обрывы, 
                            // которые ему нравятся и куда он желает прыгнуть

                            
                            if (
                            (m.x + Module1.left_offset > 1446 && m.x + Module1.left_offset <= 1476)
                            || (m.x + Module1.left_offset > 3740 && m.x + Module1.left_offset <= 3770)
                                )
                            {
                                m.jump();
                            }
                            // иногда чудовище также прыгает просто так в случайные моменты своей жизни,
                            // а если не прыгает - иногда стреляет
                            else
                                if (m.is_jumping == false)
                                {
                                    // Firing is tried only on ticks without a random jump; at a 1
                                    // in 60 chance and a 100-tick reload, shots come far less
                                    // often than the reload alone allows.
                                    if (rnd.Next(36) == 0)
                                    {
                                        m.jump();
                                    }
                                    // стреляем, если перезарядились и выпал случай
                                    else if (m.is_alive && m.fire_pause <= 0 && rnd.Next(60) == 0)
                                    {
                                        // The shot always goes left at -7 per tick from just
                                        // before the monster's left edge, at height f_offset.
                                        m.fire_pause = 100;
                                        bullets.Add(new Bullet(true, m.x - 38, m.y + m.f_offset,
                                        38, 20, -7, 0, bullet_left));
                                    }
                                }
                            m.move();
                        }
                    }

                    // обрабатываем пули на своем поле 

                    ArrayList db = new ArrayList();

                    // Each bullet is tested against every monster and the player, then moved; hits
                    // are recorded in db and applied after the loop. Because a bullet is moved
                    // after the bounds test, one that leaves the field this tick is only removed
                    // on the next one.
                    foreach (Bullet b1 in bullets)
                    {
                        // пуля ушла за пределы игрового поля

                        if (
                        b1.x < 0 || b1.x > 800 ||
                        b1.y < 0 || b1.y > 600
                        )
                        {
                            // A bullet can be added to db more than once, for example when off
                            // screen and hitting something in the same tick; the second
                            // ArrayList.Remove finds nothing and does nothing.
                            db.Add(b1);
                        }

                        // Only player bullets (is_monsters false) hurt monsters, and only living
                        // ones; the hit rectangle is the monster's sprite shrunk by h_margin and
                        // v_margin on each side.
                        foreach (JumpingPerson m in monsters1)
                        {
                            // пуля в монстре

                            if (b1.is_monsters == false && m.is_alive == true)
                            {
                                // проверка на коллизию прямоугольников, в которых указан спрайт пули и врага
                                if (
                                    (b1.x + b1.width >= m.x + m.h_margin) &&
                                    (b1.y + b1.height >= m.y + m.v_margin) &&
                                    (b1.x < m.x + m.width - m.h_margin) &&
                                    (b1.y < m.y + m.height - m.v_margin)
                                    )
                                {
                                    // One player bullet can burn more than one monster in the same
                                    // tick, since the inner loops keep running after a hit.
                                    db.Add(b1);

                                    m.width = 147;
                                    m.height = 166;
                                    m.dy = 0;
                                    m.dx = 0;
                                    m.pic_cur = fire_img;
                                    m.is_alive = false;
                                    m.dis_timeout = 7;
                                }
                            }
                        }

                        foreach (FlyingPerson f in monsters2)
                        {
                            // пуля в монстре

                            if (b1.is_monsters == false && f.is_alive == true)
                            {
                                // проверка на коллизию прямоугольников, в которых указан спрайт пули и врага
                                if (
                                    (b1.x + b1.width >= f.x + f.h_margin) &&
                                    (b1.y + b1.height >= f.y + f.v_margin) &&
                                    (b1.x < f.x + f.width - f.h_margin) &&
                                    (b1.y < f.y + f.height - f.v_margin)
                                    )
                                {
                                    db.Add(b1);

                                    f.width = 147;
                                    f.height = 166;
                                    f.dy = 0;
                                    f.dx = 0;
                                    f.pic_cur = fire_img;
                                    f.is_alive = false;
                                    f.dis_timeout = 7;
                                }
                            }
                        }
                        foreach (FiringPerson m in monsters3)
                        {
                            // пуля в монстре

                            if (b1.is_monsters == false && m.is_alive == true)
                            {
                                // проверка на коллизию прямоугольников, в которых указан спрайт пули и врага
                                if (
                                    (b1.x + b1.width >= m.x + m.h_margin) &&
                                    (b1.y + b1.height >= m.y + m.v_margin) &&
                                    (b1.x < m.x + m.width - m.h_margin) &&
                                    (b1.y < m.y + m.height - m.v_margin)
                                    )
                                {
                                    db.Add(b1);

                                    m.width = 147;
                                    m.height = 166;
                                    m.dy = 0;
                                    m.dx = 0;
                                    m.pic_cur = fire_img;
                                    m.is_alive = false;
                                    m.dis_timeout = 7;
                                }
                            }
                        }

                        // попадаем в игрока?
                        if (b1.is_monsters == true)
                        {
                            // Monster bullets use the same shrunk-rectangle test against the
                            // player; each hit costs one health and removes the bullet, with no
                            // invulnerability pause outside the boss fight.
                            if (
                                (b1.x + b1.width >= player.x + player.h_margin) &&
                                (b1.y + b1.height >= player.y + player.v_margin) &&
                                (b1.x < player.x + player.width - player.h_margin) &&
                                (b1.y < player.y + player.height - player.v_margin)
                                )
                            {
                                db.Add(b1);
                                player.health--;
                            }

                        }

                        // While the view scrolls, every bullet also shifts 6 pixels left on
                        // screen: a right shot at dx 7 then gains only 1 pixel per tick and a left
                        // shot moves 13.
                        if (Module1.is_scrolling)
                        {
                            // игра движется со скоростью 6 пикселей в кадр и мы двигаем выстрелы тоже
                            b1.x += b1.dx - 6;
                        }
                        else
                        {
                            b1.x += b1.dx;
                        }
                        b1.y += b1.dy;
                    }

                    // удаляем пули, вышедшие за границы игрового поля или задевшие кого надо
                    foreach (Bullet b2 in db)
                        bullets.Remove(b2);

                    // удаляем чудовищ, выходящих за границы игры, а также сгоревших

                    foreach (JumpingPerson m in dm1)
                        monsters1.Remove(m);

                    // Monsters are removed only here, after bullet processing, so a monster marked
                    // for removal this tick could still be hit by a bullet in the same tick.
                    foreach (FlyingPerson m in dm2)
                        monsters2.Remove(m);

                    foreach (FiringPerson m in dm3)
                        monsters3.Remove(m);

                }
                else
                {

                    // обрабатываем босса на стадии финального боя

                    // если босс проиграл, то убираем все пули
                    if (boss_defeated == false && boss.health <= 0)
                    {

                        // Clearing bullets on defeat removes the boss's last shots, and
                        // boss_defeated then blocks new player shots too.
                        bullets.Clear();
                        boss_defeated = true;

                    }

                    // если босс еще жив, то обрабатываем его и все, что с ним связано
                    if (boss_defeated == false)
                    {

                        // если у игрока только что был болевой шок, которые не позволяет отбирать здоровье, ждем его
                        // конца и бьем опять
                        if (player.d_pause > 0) player.d_pause--;

                        // проверка на встречу с боссом
                        if (
                        player.d_pause == 0 &&
                        (player.x + player.width - player.h_margin >= boss.x + boss.h_margin) &&
                        (player.y + player.height - player.v_margin >= boss.y + boss.v_margin) &&
                        (player.x + player.h_margin < boss.x + boss.width - boss.h_margin) &&
                        (player.y - player.v_margin < boss.y + boss.height - boss.v_margin))
                        {
                            // снижаем здоровье и даем игроку паузу
                            player.health--;
                            // After a contact hit the player cannot be hurt by touching the boss
                            // again for 100 ticks; d_pause counts down only during the boss fight
                            // and does not protect against bullets.
                            player.d_pause = 100;
                        }


                        // Bullets to delete are gathered and removed after the loop for the same
                        // reason as db. In the boss fight bullet movement ignores
                        // Module1.is_scrolling.
                        ArrayList bbul = new ArrayList();

                        foreach (Bullet b1 in bullets)
                        {
                            // As in the normal level, the bounds test runs before the move, so a
                            // bullet is removed the tick after it leaves the field.
                            if (b1.x < 0 || b1.x > 800 ||
                                b1.y < 0 || b1.y > 600)
                            {
                                bbul.Add(b1);
                            }

                            // попадаем в босса
                            if (b1.is_monsters == false && b1.x + b1.width >= boss.x + boss.h_margin &&
                                  b1.y + b1.height >= boss.y + boss.v_margin &&
                                  b1.x < boss.x + boss.width - boss.h_margin &&
                                  b1.y < boss.y + boss.height - boss.v_margin)
                            {
                                // Each player bullet that reaches the boss costs it one health
                                // point; defeat is checked at the start of the next tick.
                                bbul.Add(b1);
                                boss.health -= 1;
                                boss.dx = 0;
                                // A hit stops the boss's horizontal motion and sends it upward;
                                // since firing requires a nonzero dx, a boss just hit skips firing
                                // on this tick.
                                boss.dy = -5;
                            }

                            // попадаем в игрока?
                            if (b1.is_monsters == true)
                            {
                                if (
                                    (b1.x + b1.width >= player.x + player.h_margin) &&
                                    (b1.y + b1.height >= player.y + player.v_margin) &&
                                    (b1.x < player.x + player.width - player.h_margin) &&
                                    (b1.y < player.y + player.height - player.v_margin)
                                    )
                                {
                                    bbul.Add(b1);
                                    player.health--;
                                }

                            }


                            b1.x += b1.dx;
                            b1.y += b1.dy;
                        }

                        // удаляем пули, вышедшие за экран и задевшие кого надо 
                        foreach (Bullet b in bbul)
                        {
                            bullets.Remove(b);
                        }

                        // движущийся босс стреляет, если он выше игрока и повернут к нему
                        if (boss.dx != 0)
                            if (boss.y < player.y)
                            {
                                // gap_x > 0 means the player is left of the boss. The boss fires
                                // only when facing the player.
                                gap_x = boss.x - player.x;
                                int gap_y = Math.Abs(boss.y - player.y);
                                if ((gap_x > 0 && boss.dir == Direction.LEFT) || (gap_x < 0 && boss.dir == Direction.RIGHT))
                                {
                                    gap_x = Math.Abs(gap_x);
                                    // если расстояние по горизонтали подходящее и пушка перезарядилась - стреляем
                                    if (
                                    boss.fire_timeout <= 0 &&
                                    gap_x >= gap_y - 100 &&
                                    gap_x <= gap_y + 100
                                    )
                                    {
                                        // Same angle test as the flying monsters but with a
                                        // 100-pixel tolerance and no distance limit; the shot goes
                                        // diagonally down toward the side the boss faces, starting
                                        // 33 pixels beyond its edge.
                                        boss.fire_timeout = 100;
                                        if (boss.dir == Direction.LEFT)
                                            bullets.Add(new Bullet(true, boss.x - 33, boss.y + boss.height,
                                                    33, 35, -7, 7, bullet2_left));
                                        else
                                            bullets.Add(new Bullet(true, boss.x + boss.width + 33, boss.y + boss.height,
                                                    33, 35, 7, 7, bullet2_right));
                                    }
                                }

                            }
                        // The boss moves even on ticks when it has just been hit.
                        boss.move();
                    }
                    else
                    {
                        // босс побежден - выпускаем на сцену девушку

                        if (girl == null)
                            girl = new Girl(400, 0, 214, 400, this.girl_pic);

                        // girl.move() runs every tick after the boss falls; only dy is zeroed
                        // below, so the check keeps her from sinking further once her bottom
                        // reaches y 590.
                        girl.move();

                        // девушка опустилась на землю - останавливаем ее
                        if (girl.y >= 590 - girl.height)
                        {
                            girl.dy = 0;
                        }

                    }


                }

                // обрабатываем игрока

                player.move();

            }
        }

        /// <summary>
        /// Draws straight onto the window rather than the buffer, since draw() is no longer called
        /// once the game has ended.
        /// </summary>
        public void show_scr()
        {
            // выводим сообщения об окончании игры
            string message;

            Rectangle rct = new Rectangle(0, 0, 800, 600);
            // Fills the whole 800x600 client area, covering the last game frame.
            g.FillRectangle(Brushes.Gold, rct);

            Font f = new Font("Tahoma", 16, FontStyle.Bold);

            message = "Game over, press Enter to continue";

            int width,
            height;

            // The text is centred from its measured size: a 400-pixel-wide message is drawn at x
            // (800 - 400) / 2 = 200.
            width = (int)g.MeasureString(message, f).Width;
            height = (int)g.MeasureString(message, f).Height;

            g.DrawString(message, f, Brushes.Green,
                (800 - width) / 2,
                (600 - height) / 2);
            f.Dispose();
        }
        
    }
