using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Game
{
	/// <summary>
	/// Hosts the game. A 25 ms timer drives GameEnv, and key events set its input flags.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Static so KeyDown can replace it with a fresh GameEnv on restart.
        /// </summary>
        static GameEnv gm;

        /// <summary>
        /// The window's graphics, made once and handed to every new game.
        /// </summary>
        private Graphics g;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // CreateGraphics draws straight onto the client area, and each GameEnv keeps this
            // object for its whole run.
            g = this.CreateGraphics();
            gm = new GameEnv(g);
			
			timer1.Enabled = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 25;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Text = "The story of Mike and his love (player@mail.example)";

            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.ResumeLayout(false);

		}
		#endregion

		

		

		/// <summary>
		/// Runs about 40 ticks per second. process() runs first, and after a game over draw() is
		/// skipped so the game-over screen is not painted over.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// рисуем кадр игры и производим все необходимые вычисления над объектами
			gm.process();
            if (!gm.game_in_progress)
                timer1.Enabled = false;
            else
                gm.draw();
		}

        /// <summary>
        /// Enter restarts only after a game over. During play it falls through and matches none of
        /// the keys below.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            // новая игра после окончания предыдущей
            if (e.KeyCode == Keys.Return && gm.game_in_progress == false)
            {
                // The timer was stopped in timer1_Tick, and a new GameEnv resets all game state.
                gm = new GameEnv(g);
                timer1.Enabled = true;
            }
            else
            {
                if (e.KeyCode == Keys.X)
                    gm.x_pressed = true;
                if (e.KeyCode == Keys.Left)
                    gm.left_pressed = true;
                if (e.KeyCode == Keys.Right)
                    gm.right_pressed = true;
                if (e.KeyCode == Keys.Space)
                    gm.space_pressed = true;
            }
        }

        /// <summary>
        /// Releasing a key always clears its flag, even after a game over.
        /// </summary>
        private void Form1_KeyUp(object sender, KeyEventArgs e)
        {
            // считываем состояния кнопок, изменение на false означает отпущение кнопки
            if (e.KeyCode == Keys.X)
                gm.x_pressed = false;
            if (e.KeyCode == Keys.Left)
                gm.left_pressed = false;
            if (e.KeyCode == Keys.Right)
                gm.right_pressed = false;
            if (e.KeyCode == Keys.Space)
                gm.space_pressed = false;
        }
	}
}
