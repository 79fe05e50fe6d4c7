/*
 * Shows a fixed-size About dialog with an icon, two text labels and a Close button; when it loads,
 * it rewrites the second label so that its first line ends with a version number.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NS5000Z
{
	public class AboutPanel : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.Container components = null;

		public AboutPanel()
		{
			InitializeComponent();


		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで修正しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutPanel));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(67, 22);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(280, 72);
			this.label1.TabIndex = 1;
			this.label1.Text = "ASCOM Telescope Driver for NS-5000\r\n\r\nCopyright(C) 2015-2016  ixdelio\r\n           " +
    "            All Rights Reserved\r\n";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 22);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(43, 40);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label2.Location = new System.Drawing.Point(16, 110);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Padding = new System.Windows.Forms.Padding(4, 6, 0, 0);
			this.label2.Size = new System.Drawing.Size(330, 94);
			this.label2.TabIndex = 2;
			this.label2.Text = "\u3000\u3000バージョン情報\u3000\u3000\u3000:\u3000Ver. \r\n\r\n\u3000\u3000自動導入システム\u3000:\u3000DOG NS-5000\r\n\r\n\u3000\u3000架台\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000:\u3000ドイツ式赤道儀" +
    "\r\n";
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.Location = new System.Drawing.Point(147, 220);
			this.button1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 29);
			this.button1.TabIndex = 0;
			this.button1.Text = "Close";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// AboutPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(365, 261);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.MaximizeBox = false;
			this.Name = "AboutPanel";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "About";
			this.Load += new System.EventHandler(this.AboutPanel_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Splits the label text on '\n' and drops the last character of each non-empty piece,
		/// which is the '\r' of each \r\n pair. It then appends "1.01" to the first line and
		/// rejoins the pieces with \r\n. The text ends in \r\n, so the final piece is empty and
		/// still gets its own \r\n.
		/// </summary>
		private void AboutPanel_Load(object sender, System.EventArgs e)
		{
			string[] strs = null;
            string str = null;
            int i;

            str = label2.Text;

            strs = str.Split('\n');
            for (i = 0; i < strs.Length; i++)
            {
                string temp = strs[i];
                int length = temp.Length;
                if (length != 0)
                {
                    strs[i] = temp.Substring(0, length - 1);
                }
            }            
            strs[0] += "1.01";

            str = "";
            for (i = 0; i < strs.Length; i++)
            {
                str += strs[i] + "\r\n";
            }

            label2.Text = str;
        }

		private void button1_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
