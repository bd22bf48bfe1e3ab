/*
 * Runs SpecifyVertexForm the way Program's main window does: linked to a shown main form whose
 * paints are counted, with a selected index, and worked through its named controls. The tests
 * check that Apply leaves the values and flags the main window's paint handler reads and causes a
 * repaint, that the modify label reflects the selection and the old values, that cancel and the
 * close box only hide the dialog, and that choosing modify with nothing selected falls back to
 * adding.
 */
namespace Opengl.Tests
{
    using System.Windows.Forms;
    using Xunit;

    public class SpecifyVertexFormTests
    {
        /// <summary>
        /// Counts the main form's Paint events, to show that Apply asks the main form to repaint.
        /// </summary>
        private int paints;

        private SpecifyVertexForm Open(int selected)
        {
            Form mainForm = new Form();
            mainForm.Paint += delegate { this.paints++; };
            mainForm.Show();
            SpecifyVertexForm dialog = new SpecifyVertexForm();
            dialog.mainForm = mainForm;
            // -1 means no vertex, and a second index of -1 means none.
            dialog.ModifiedSelectedPoint = selected;
            dialog.ModifiedSelectedPoint2 = -1;
            dialog.Show();
            return dialog;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; it throws when no control has the name.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ApplyingAnAddedVertexHandsItsValuesToTheRepaintedMainForm()
        {
            SpecifyVertexForm dialog = this.Open(-1);
            Find<NumericUpDown>(dialog, "numericUpDown1").Value = 1.5m;
            Find<NumericUpDown>(dialog, "numericUpDown2").Value = -2m;
            Find<NumericUpDown>(dialog, "numericUpDown3").Value = 0.25m;
            Find<NumericUpDown>(dialog, "numericUpDown4").Value = 3m;
            Find<NumericUpDown>(dialog, "numericUpDown5").Value = 2m;
            // Reset so that only the repaint from the click is counted.
            this.paints = 0;
            Find<Button>(dialog, "button1").PerformClick();
            // Valid false with AddNew true is the state the paint handler applies as a new vertex.
            Assert.False(dialog.Valid);
            Assert.True(dialog.AddNew);
            Assert.Equal(new double[] { 1.5, -2, 0.25, 3, 2 }, new double[] { dialog.ValueX, dialog.ValueY, dialog.ValueZ, dialog.ValueW, dialog.ValueM });
            Assert.NotEqual(0, this.paints);
            Assert.False(dialog.Visible);
        }

        [Fact]
        public void ModifyingASelectedVertexLabelsItAndKeepsOnlyCheckedComponents()
        {
            SpecifyVertexForm dialog = this.Open(2);
            // Hidden and shown again, so the label is built from the new old values.
            dialog.Hide();
            dialog.oldx = 1.234;
            dialog.oldy = -5;
            dialog.oldz = 0.5;
            dialog.oldw = 2.006;
            dialog.oldm = 3;
            dialog.Show();
            RadioButton modify = Find<RadioButton>(dialog, "radioButton1");
            // Values show with two decimals, 1.234 as 1.23 and 2.006 as 2.01; the multiplicity
            // shows as a whole number.
            Assert.Equal("Modify an existing vertex [2] with coordinates \n (1.23, -5, 0.5, 2.01) and multiplicity 3", modify.Text);
            Find<RadioButton>(dialog, "radioButton2").Checked = true;
            modify.Checked = true;
            // Unchecking checkBox1 clears UpdateX only; UpdateY stays set.
            Find<CheckBox>(dialog, "checkBox1").Checked = false;
            Assert.False(dialog.UpdateX);
            Assert.True(dialog.UpdateY);
            Find<Button>(dialog, "button1").PerformClick();
            Assert.False(dialog.AddNew);
            Assert.False(dialog.Valid);

            dialog.TangentSelected = true;
            dialog.Show();
            // With TangentSelected the label says tangent, and a second index shows as [2][4].
            Assert.StartsWith("Modify a tangent [2] with coordinates", modify.Text);
            dialog.Hide();
            dialog.TangentSelected = false;
            dialog.ModifiedSelectedPoint2 = 4;
            dialog.Show();
            Assert.StartsWith("Modify an existing vertex [2][4] with coordinates", modify.Text);
        }

        [Fact]
        public void CancelAndTheCloseBoxHideTheDialogWithoutApplying()
        {
            SpecifyVertexForm dialog = this.Open(0);
            Find<Button>(dialog, "button2").PerformClick();
            Assert.False(dialog.Visible);
            // Cancel keeps Valid true, so no paint applies anything.
            Assert.True(dialog.Valid);
            dialog.Show();
            dialog.Close();
            Assert.False(dialog.Visible);
            // Closing only hides the dialog, so the main window can show it again.
            Assert.False(dialog.IsDisposed);
        }

        [Fact]
        public void ModifyingWithNoVertexSelectedFallsBackToAdding()
        {
            SpecifyVertexForm dialog = this.Open(-1);
            RadioButton modify = Find<RadioButton>(dialog, "radioButton1");
            // The label is overwritten here to show that the dialog replaces it when modify is
            // chosen without a selection.
            modify.Text = "Modify";
            modify.Checked = true;
            Assert.Equal("No point selected to be modified", modify.Text);
            Assert.False(modify.Checked);
            Assert.True(Find<RadioButton>(dialog, "radioButton2").Checked);
            Assert.True(dialog.AddNew);
        }
    }
}
