/*
 * Shows a fixed-size dialog for the mount's declination and right ascension backlash. On load it
 * reads both values from the driver into two spinners, OK writes them back, and Cancel closes
 * without writing. The driver, the profile and the last values read or written sit in static
 * fields, so every Backlash form uses the ones given to the most recently constructed instance.
 */
namespace NS5000Z
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class Backlash : Form
    {
        private Button button1;
        private Button button2;
        private static int DecBack;
        private Container components;
        private static TeleScope.DriverLib DrvH;
        private Label label1;
        private Label label2;
        private static TeleScope.MyProfile MyPro;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private static int RABack;

        public Backlash(TeleScope.MyProfile profile, TeleScope.DriverLib driver)
        {
            // If building the controls or storing the references throws, the flag stays false and
            // the half-built form is disposed before the exception leaves the constructor.
            bool flag = false;
            try
            {
                this.InitializeComponent();
                DrvH = driver;
                MyPro = profile;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Lays out the two labelled spinners and the two buttons. Each spinner has a maximum of
        /// 1000 and the default minimum of 0, so values sent to the driver fall between 0 and 1000.
        /// The Load event is wired to Backlash_Load here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager=null;
            int[] bits=null;
            int[] numArray=null;
            manager = new ComponentResourceManager(typeof(Backlash));
            this.label1 = new Label();
            this.numericUpDown1 = new NumericUpDown();
            this.button1 = new Button();
            this.button2 = new Button();
            this.numericUpDown2 = new NumericUpDown();
            this.label2 = new Label();
            this.numericUpDown1.BeginInit();
            this.numericUpDown2.BeginInit();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(15, 0x10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x25, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "赤緯";
            this.numericUpDown1.BorderStyle = BorderStyle.FixedSingle;
            this.numericUpDown1.Location = new Point(0x47, 14);
            Padding padding = new Padding(3, 2, 3, 2);
            this.numericUpDown1.Margin = padding;
            bits = new int[4];
            bits[0] = 0x3e8;
            this.numericUpDown1.Maximum = new decimal(bits);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new Size(0x56, 0x16);
            this.numericUpDown1.TabIndex = 1;
            this.numericUpDown1.TextAlign = HorizontalAlignment.Right;
            this.button1.FlatStyle = FlatStyle.Flat;
            this.button1.Location = new Point(0xbb, 50);
            padding = new Padding(3, 2, 3, 2);
            this.button1.Margin = padding;
            this.button1.Name = "button1";
            this.button1.Size = new Size(0x61, 0x1d);
            this.button1.TabIndex = 2;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.FlatStyle = FlatStyle.Flat;
            this.button2.Location = new Point(0xbb, 10);
            padding = new Padding(3, 2, 3, 2);
            this.button2.Margin = padding;
            this.button2.Name = "button2";
            this.button2.Size = new Size(0x61, 0x1d);
            this.button2.TabIndex = 3;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            this.numericUpDown2.BorderStyle = BorderStyle.FixedSingle;
            this.numericUpDown2.Location = new Point(0x47, 0x37);
            padding = new Padding(3, 2, 3, 2);
            this.numericUpDown2.Margin = padding;
            numArray = new int[4];
            numArray[0] = 0x3e8;
            this.numericUpDown2.Maximum = new decimal(numArray);
            this.numericUpDown2.Name = "numericUpDown2";
            this.numericUpDown2.Size = new Size(0x56, 0x16);
            this.numericUpDown2.TabIndex = 5;
            this.numericUpDown2.TextAlign = HorizontalAlignment.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(15, 0x39);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x25, 15);
            this.label2.TabIndex = 4;
            this.label2.Text = "赤経";
            base.AutoScaleDimensions = new SizeF(8f, 15f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x12b, 0x5b);
            base.Controls.Add(this.numericUpDown2);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.numericUpDown1);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            padding = new Padding(3, 2, 3, 2);
            base.Margin = padding;
            base.MaximizeBox = false;
            this.Name = "Backlash";
            this.Text = "Backlash";
            base.Load += new EventHandler(this.Backlash_Load);
            this.numericUpDown1.EndInit();
            this.numericUpDown2.EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Reads both axes from the driver when the form loads. On any failure the user is warned,
        /// both boxes are left empty and OK is disabled, so nothing unread can be written back.
        /// </summary>
        private void Backlash_Load(object sender, EventArgs e)
        {
            try
            {
                // Declination is read first, so if only the right ascension read fails the
                // declination box is emptied as well.
                DecBack = DrvH.GetDecBacklash();
                this.numericUpDown1.Text = DecBack.ToString();
                RABack = DrvH.GetRABacklash();
                this.numericUpDown2.Text = RABack.ToString();
            }
            catch (Exception exception)
            {
                this.numericUpDown1.Text = "";
                this.numericUpDown2.Text = "";
                this.button1.Enabled = false;
                DrvH.MessageWarning(exception.Message);
            }
        }

        /// <summary>
        /// Writes declination and then right ascension. If a write throws, the user is warned and
        /// the dialog stays open; it closes with OK only when both writes went through.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // Convert.ToInt32 rounds the spinner's decimal value to a whole number before it
                // is sent.
                DecBack = Convert.ToInt32(this.numericUpDown1.Value);
                DrvH.SetDecBacklash(DecBack);
                RABack = Convert.ToInt32(this.numericUpDown2.Value);
                DrvH.SetRABacklash(RABack);
            }
            catch (Exception exception)
            {
                DrvH.MessageWarning(exception.Message);
                return;
            }
            this.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Cancel writes nothing, so the driver keeps the values it already held.
            this.DialogResult = DialogResult.Cancel;
            base.Close();
        }
    }
}
