/*
 * Builds a fixed-size About dialog in code: one label shows the product name, version and company
 * from Application's properties, and an OK button closes the dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ISOBurner
{
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Label info = new Label
            {
                Text = string.Format("{0}{1}Version {2}{1}{3}", Application.ProductName, System.Environment.NewLine, Application.ProductVersion, Application.CompanyName),
                Location = new Point(12, 12),
                Size = new Size(300, 60)
            };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(237, 80) };
            Controls.Add(info);
            Controls.Add(ok);
            // OK carries DialogResult.OK, so clicking it or pressing Enter closes a dialog shown
            // with ShowDialog.
            AcceptButton = ok;
            Text = "About " + Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(324, 115);
        }
    }
}
