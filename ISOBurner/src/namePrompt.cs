using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ISOBurner
{
    /// <summary>Asks for a disc's new name: not empty, and not one of the names already in use.</summary>
    public class namePrompt : Form
    {
        public TextBox newNameTxt = new TextBox { Location = new Point(12, 32), Width = 260 };
        private readonly ArrayList namesInUse;

        public namePrompt(ArrayList namesInUse)
        {
            this.namesInUse = namesInUse;
            Button ok = new Button { Text = "OK", Location = new Point(116, 64) };
            Button cancelBtn = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 64) };
            ok.Click += ok_Click;
            Controls.Add(new Label { Text = "New disc name:", Location = new Point(12, 12), AutoSize = true });
            Controls.Add(newNameTxt);
            Controls.Add(ok);
            Controls.Add(cancelBtn);
            AcceptButton = ok;
            CancelButton = cancelBtn;
            Text = "Rename Disc";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(284, 99);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            string name = newNameTxt.Text.Trim();
            if (name == string.Empty)
                MessageBox.Show(this, "Please enter a name for the disc.", "No Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (namesInUse.Contains(name))
                MessageBox.Show(this, "Another disc already has that name.", "Name In Use", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
            {
                newNameTxt.Text = name;
                DialogResult = DialogResult.OK;
            }
        }
    }
}
