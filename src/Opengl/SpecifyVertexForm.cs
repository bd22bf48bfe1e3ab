/*
 * A reusable dialog that collects a vertex as X, Y, Z, weight W and an integer multiplicity M.
 * Each spin box mirrors its value into a public Value field, and each check box mirrors its state
 * into an Update flag. The radio buttons choose between adding a vertex (AddNew true) and
 * modifying the selected one. Before showing the form, the caller sets ModifiedSelectedPoint,
 * ModifiedSelectedPoint2, TangentSelected and the old values. Closing only hides the form, so one
 * instance and its field values persist between uses.
 */
namespace Opengl
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class SpecifyVertexForm : Form
    {
        /// <summary>
        /// Must be assigned before Apply is clicked, because button1_Click calls Refresh on it
        /// without a null check.
        /// </summary>
        public Form mainForm;
        /// <summary>
        /// Starts true in the constructor and is set to false by Apply, just before mainForm is
        /// refreshed.
        /// </summary>
        public bool Valid;
        /// <summary>
        /// Each Update flag follows its check box; the constructor checks all five, so all flags
        /// start true.
        /// </summary>
        public bool UpdateX;
        public bool UpdateY;
        public bool UpdateZ;
        public bool UpdateW;
        public bool UpdateM;
        /// <summary>
        /// True for add mode, false for modify mode; the radio handlers write it.
        /// </summary>
        public bool AddNew;
        public bool TangentSelected;
        /// <summary>
        /// Mirrors of the spin boxes, kept current by the ValueChanged handlers and seeded once in
        /// the constructor.
        /// </summary>
        public double ValueX;
        public double ValueY;
        public double ValueZ;
        public double ValueW;
        public int ValueM;
        /// <summary>
        /// -1 means no point is selected, which forces add mode; the field defaults to 0 until the
        /// caller sets it.
        /// </summary>
        public int ModifiedSelectedPoint;
        public int ModifiedSelectedPoint2;
        /// <summary>
        /// The old values are only shown in the modify radio label, rounded to two decimals.
        /// </summary>
        public double oldx;
        public double oldy;
        public double oldz;
        public double oldw;
        public int oldm;
        private Button button1;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private NumericUpDown numericUpDown3;
        private NumericUpDown numericUpDown4;
        private NumericUpDown numericUpDown5;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private Panel panel1;
        private RadioButton radioButton2;
        private Button button2;
        private RadioButton radioButton1;
        private IContainer components;

        public SpecifyVertexForm()
        {
            try
            {
                this.InitializeComponent();
                // Setting Checked here raises the CheckedChanged handlers, which is how the Update
                // flags get set.
                this.checkBox1.Checked = true;
                this.checkBox2.Checked = true;
                this.checkBox3.Checked = true;
                this.checkBox4.Checked = true;
                this.checkBox5.Checked = true;
                this.radioButton1.Checked = true;
                this.Valid = true;
                // Seeds the fields from the designer defaults (0 for X, Y and Z, 1 for W and M),
                // because ValueChanged does not fire for values that are never changed.
                this.ValueX = Convert.ToDouble(this.numericUpDown1.Value);
                this.ValueY = Convert.ToDouble(this.numericUpDown2.Value);
                this.ValueZ = Convert.ToDouble(this.numericUpDown3.Value);
                this.ValueW = Convert.ToDouble(this.numericUpDown4.Value);
                this.ValueM = Convert.ToInt16(this.numericUpDown5.Value);
            }
            catch
            {
                // If initialization fails, the partly built form is disposed before the exception
                // is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// The coordinate minimums are decimal(100, 0, 0, sign bit), that is -100, with the default
        /// maximum of 100 and 16 decimal places. Multiplicity is a whole number from 1 to 100.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.numericUpDown1 = new NumericUpDown();
            this.numericUpDown2 = new NumericUpDown();
            this.numericUpDown3 = new NumericUpDown();
            this.numericUpDown4 = new NumericUpDown();
            this.numericUpDown5 = new NumericUpDown();
            this.checkBox1 = new CheckBox();
            this.checkBox2 = new CheckBox();
            this.checkBox3 = new CheckBox();
            this.checkBox4 = new CheckBox();
            this.checkBox5 = new CheckBox();
            this.panel1 = new Panel();
            this.radioButton2 = new RadioButton();
            this.radioButton1 = new RadioButton();
            this.button2 = new Button();
            this.numericUpDown1.BeginInit();
            this.numericUpDown2.BeginInit();
            this.numericUpDown3.BeginInit();
            this.numericUpDown4.BeginInit();
            this.numericUpDown5.BeginInit();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            this.button1.Location = new Point(0x5d, 210);
            this.button1.Name = "button1";
            this.button1.Size = new Size(100, 0x17);
            this.button1.TabIndex = 0;
            this.button1.Text = "Apply and close";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.numericUpDown1.DecimalPlaces = 0x10;
            this.numericUpDown1.Location = new Point(12, 12);
            this.numericUpDown1.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new Size(120, 20);
            this.numericUpDown1.TabIndex = 1;
            this.numericUpDown1.ValueChanged += new EventHandler(this.numericUpDown1_ValueChanged);
            this.numericUpDown2.DecimalPlaces = 0x10;
            this.numericUpDown2.Location = new Point(12, 0x26);
            this.numericUpDown2.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
            this.numericUpDown2.Name = "numericUpDown2";
            this.numericUpDown2.Size = new Size(120, 20);
            this.numericUpDown2.TabIndex = 2;
            this.numericUpDown2.ValueChanged += new EventHandler(this.numericUpDown2_ValueChanged);
            this.numericUpDown3.DecimalPlaces = 0x10;
            this.numericUpDown3.Location = new Point(12, 0x40);
            this.numericUpDown3.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
            this.numericUpDown3.Name = "numericUpDown3";
            this.numericUpDown3.Size = new Size(120, 20);
            this.numericUpDown3.TabIndex = 3;
            this.numericUpDown3.ValueChanged += new EventHandler(this.numericUpDown3_ValueChanged);
            this.numericUpDown4.DecimalPlaces = 0x10;
            this.numericUpDown4.Location = new Point(12, 0x5a);
            this.numericUpDown4.Name = "numericUpDown4";
            this.numericUpDown4.Size = new Size(120, 20);
            this.numericUpDown4.TabIndex = 4;
            this.numericUpDown4.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown4.ValueChanged += new EventHandler(this.numericUpDown4_ValueChanged);
            this.numericUpDown5.Location = new Point(12, 0x74);
            this.numericUpDown5.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown5.Name = "numericUpDown5";
            this.numericUpDown5.Size = new Size(120, 20);
            this.numericUpDown5.TabIndex = 5;
            this.numericUpDown5.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown5.ValueChanged += new EventHandler(this.numericUpDown5_ValueChanged);
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(0x8a, 15);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(0x7c, 0x11);
            this.checkBox1.TabIndex = 6;
            this.checkBox1.Text = "Specify X coordinate";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new Point(0x8a, 0x29);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new Size(0x7c, 0x11);
            this.checkBox2.TabIndex = 7;
            this.checkBox2.Text = "Specify Y coordinate";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new EventHandler(this.checkBox2_CheckedChanged);
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new Point(0x8a, 0x43);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new Size(0x7c, 0x11);
            this.checkBox3.TabIndex = 8;
            this.checkBox3.Text = "Specify Z coordinate";
            this.checkBox3.UseVisualStyleBackColor = true;
            this.checkBox3.CheckedChanged += new EventHandler(this.checkBox3_CheckedChanged);
            this.checkBox4.AutoSize = true;
            this.checkBox4.Location = new Point(0x8a, 0x5d);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new Size(0x62, 0x11);
            this.checkBox4.TabIndex = 9;
            this.checkBox4.Text = "Specify Weight";
            this.checkBox4.UseVisualStyleBackColor = true;
            this.checkBox4.CheckedChanged += new EventHandler(this.checkBox4_CheckedChanged);
            this.checkBox5.AutoSize = true;
            this.checkBox5.Location = new Point(0x8a, 0x77);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new Size(0x6f, 0x11);
            this.checkBox5.TabIndex = 10;
            this.checkBox5.Text = "Specify multiplicity";
            this.checkBox5.UseVisualStyleBackColor = true;
            this.checkBox5.CheckedChanged += new EventHandler(this.checkBox5_CheckedChanged);
            this.panel1.Controls.Add(this.radioButton2);
            this.panel1.Controls.Add(this.radioButton1);
            this.panel1.Location = new Point(12, 0x8e);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x112, 0x3e);
            this.panel1.TabIndex = 11;
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new Point(5, 3);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(0x6c, 0x11);
            this.radioButton2.TabIndex = 12;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "Add a new vertex";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton2_CheckedChanged);
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new Point(5, 0x16);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(0xe8, 30);
            this.radioButton1.TabIndex = 12;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Modify an exisitng vertex with coordinates\\n\r\n (x, y, z, w) and multiplicity m";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            this.button2.Location = new Point(12, 210);
            this.button2.Name = "button2";
            this.button2.Size = new Size(0x4b, 0x17);
            this.button2.TabIndex = 12;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x123, 0xee);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.checkBox5);
            base.Controls.Add(this.checkBox4);
            base.Controls.Add(this.checkBox3);
            base.Controls.Add(this.checkBox2);
            base.Controls.Add(this.checkBox1);
            base.Controls.Add(this.numericUpDown5);
            base.Controls.Add(this.numericUpDown4);
            base.Controls.Add(this.numericUpDown3);
            base.Controls.Add(this.numericUpDown2);
            base.Controls.Add(this.numericUpDown1);
            base.Controls.Add(this.button1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "SpecifyVertexForm";
            base.ShowInTaskbar = false;
            this.Text = "Specify vertex";
            base.FormClosing += new FormClosingEventHandler(this.SpecifyVertexForm_FormClosing);
            base.Load += new EventHandler(this.SpecifyVertexForm_Load);
            base.VisibleChanged += new EventHandler(this.SpecifyVertexForm_VisibleChanged);
            this.numericUpDown1.EndInit();
            this.numericUpDown2.EndInit();
            this.numericUpDown3.EndInit();
            this.numericUpDown4.EndInit();
            this.numericUpDown5.EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void SpecifyVertexForm_Load(object sender, EventArgs e)
        {
        }

        private void SpecifyVertexForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close and hiding the form instead keeps the instance alive, so Close
            // in the button handlers only hides it.
            e.Cancel = true;
            base.Visible = false;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Apply clears Valid, redraws the owner, then hides the dialog through FormClosing.
            this.Valid = false;
            this.mainForm.Refresh();
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Cancel hides the form without touching Valid, but any Value and Update fields
            // already edited keep their new values.
            this.Close();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateX = this.checkBox1.Checked;
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateY = this.checkBox2.Checked;
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateZ = this.checkBox3.Checked;
        }

        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateW = this.checkBox4.Checked;
        }

        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateM = this.checkBox5.Checked;
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            this.AddNew = true;
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            // Modify mode is refused without a selection: the label is replaced and the choice
            // falls back to add mode.
            if (this.ModifiedSelectedPoint == -1)
            {
                this.radioButton1.Text = "No point selected to be modified";
                this.radioButton1.Checked = false;
                this.radioButton2.Checked = true;
            }
            else
            {
                this.AddNew = false;
            }
        }

        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            this.ValueX = Convert.ToDouble(this.numericUpDown1.Value);
        }

        private void numericUpDown2_ValueChanged(object sender, EventArgs e)
        {
            this.ValueY = Convert.ToDouble(this.numericUpDown2.Value);
        }

        private void numericUpDown3_ValueChanged(object sender, EventArgs e)
        {
            this.ValueZ = Convert.ToDouble(this.numericUpDown3.Value);
        }

        private void numericUpDown4_ValueChanged(object sender, EventArgs e)
        {
            this.ValueW = Convert.ToDouble(this.numericUpDown4.Value);
        }

        private void numericUpDown5_ValueChanged(object sender, EventArgs e)
        {
            // The spin box range of 1 to 100 fits in Int16, so the conversion cannot overflow.
            this.ValueM = Convert.ToInt16(this.numericUpDown5.Value);
        }

        private void SpecifyVertexForm_VisibleChanged(object sender, EventArgs e)
        {
            // Runs on every show and hide, and rebuilds the modify label from the caller's
            // selection. A tangent shows one index, a second index of -1 shows one index, and
            // otherwise both are shown. For example, oldx = 1.2345 appears as 1.23.
            if (this.ModifiedSelectedPoint != -1)
            {
                if (this.TangentSelected)
                {
                    this.radioButton1.Text = "Modify a tangent [" + Convert.ToString(this.ModifiedSelectedPoint) + "] with coordinates \n (" + Convert.ToString(Math.Round(this.oldx, 2)) + ", " + Convert.ToString(Math.Round(this.oldy, 2)) + ", " + Convert.ToString(Math.Round(this.oldz, 2)) + ", " + Convert.ToString(Math.Round(this.oldw, 2)) + ") and multiplicity " + Convert.ToString(this.oldm);
                }
                else if (this.ModifiedSelectedPoint2 != -1)
                {
                    this.radioButton1.Text = "Modify an existing vertex [" + Convert.ToString(this.ModifiedSelectedPoint) + "][" + Convert.ToString(this.ModifiedSelectedPoint2) + "] with coordinates \n (" + Convert.ToString(Math.Round(this.oldx, 2)) + ", " + Convert.ToString(Math.Round(this.oldy, 2)) + ", " + Convert.ToString(Math.Round(this.oldz, 2)) + ", " + Convert.ToString(Math.Round(this.oldw, 2)) + ") and multiplicity " + Convert.ToString(this.oldm);
                }
                else
                {
                    this.radioButton1.Text = "Modify an existing vertex [" + Convert.ToString(this.ModifiedSelectedPoint) + "] with coordinates \n (" + Convert.ToString(Math.Round(this.oldx, 2)) + ", " + Convert.ToString(Math.Round(this.oldy, 2)) + ", " + Convert.ToString(Math.Round(this.oldz, 2)) + ", " + Convert.ToString(Math.Round(this.oldw, 2)) + ") and multiplicity " + Convert.ToString(this.oldm);
                }
            }
            else
            {
                // With no selection, add mode is forced each time visibility changes.
                this.radioButton1.Text = "No point selected to be modified";
                this.radioButton2.Checked = true;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // A managed dispose first frees the designer container, and the finally block still
            // runs base disposal if that throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
