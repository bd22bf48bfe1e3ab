/*
 * Keeps a list of five-number vertices and lets a dialog add or edit them. Each time the main form
 * is first shown or double-clicked, the dialog is primed with the last vertex as the one to
 * modify. On the next paint where the dialog's Valid is false, its values are appended or merged
 * into the selected vertex and printed, and Valid is set back to true. Every paint then lists all
 * vertices.
 */
namespace Opengl
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// The main window keeps the vertices (x, y, z, w, m) and shows the Specify vertex dialog,
        /// which hands its values back by repainting the main window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            List<double[]> vertices = new List<double[]>();
            Form mainForm = new Form();
            SpecifyVertexForm dialog = new SpecifyVertexForm();
            dialog.mainForm = mainForm;
            EventHandler showDialog = delegate
            {
                // With an empty list this is -1, which the dialog treats as no vertex selected.
                dialog.ModifiedSelectedPoint = vertices.Count - 1;
                dialog.ModifiedSelectedPoint2 = -1;
                dialog.TangentSelected = false;
                if (vertices.Count != 0)
                {
                    double[] last = vertices[vertices.Count - 1];
                    dialog.oldx = last[0];
                    dialog.oldy = last[1];
                    dialog.oldz = last[2];
                    dialog.oldw = last[3];
                    // The cast truncates, so a stored multiplicity of 2.9 reaches the dialog as 2.
                    dialog.oldm = (int)last[4];
                }
                dialog.Show(mainForm);
            };
            mainForm.Shown += showDialog;
            mainForm.DoubleClick += showDialog;
            mainForm.Paint += delegate(object sender, PaintEventArgs e)
            {
                // Valid is the handshake: setting it back to true below keeps later paints from
                // applying the same result twice, e.g. appending one vertex again on each repaint.
                if (!dialog.Valid)
                {
                    int index = dialog.ModifiedSelectedPoint;
                    if (dialog.AddNew)
                    {
                        // Taken before Add, so it is the new vertex's index.
                        index = vertices.Count;
                        vertices.Add(new double[] { dialog.ValueX, dialog.ValueY, dialog.ValueZ, dialog.ValueW, dialog.ValueM });
                    }
                    else
                    {
                        double[] vertex = vertices[index];
                        // An unchecked component keeps its old value, so only the checked ones
                        // change.
                        vertex[0] = dialog.UpdateX ? dialog.ValueX : vertex[0];
                        vertex[1] = dialog.UpdateY ? dialog.ValueY : vertex[1];
                        vertex[2] = dialog.UpdateZ ? dialog.ValueZ : vertex[2];
                        vertex[3] = dialog.UpdateW ? dialog.ValueW : vertex[3];
                        vertex[4] = dialog.UpdateM ? dialog.ValueM : vertex[4];
                    }
                    // Prints the index and then the five values, e.g. "0 1.5 -2 0.25 3 2".
                    Console.WriteLine(index + " " + string.Join(" ", vertices[index]));
                    dialog.Valid = true;
                }
                for (int i = 0; i < vertices.Count; i++)
                {
                    // Rows start at y 10 and are 15 pixels apart, so vertex 3 is drawn at y 55.
                    e.Graphics.DrawString(i + ": " + string.Join(" ", vertices[i]), mainForm.Font, Brushes.Black, 10, 10 + 15 * i);
                }
            };
            Application.Run(mainForm);
        }
    }
}
