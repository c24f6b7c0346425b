using System;
using System.Drawing;
using System.Windows.Forms;

namespace ISOBurner
{
    /// <summary>Asks for the audio type to download. Yes = download and burn, OK = download only, Cancel.</summary>
    public class audioTypePrompt : Form
    {
        public audioType selection;
        public bool defaulted;
        public bool dl_annotation;

        private readonly RadioButton[] typeButtons;
        private readonly CheckBox defaultBox = new CheckBox { Text = "Use this type by default", Location = new Point(12, 96), AutoSize = true };
        private readonly CheckBox annotationBox = new CheckBox { Text = "Download annotations", Location = new Point(12, 120), AutoSize = true };

        public audioTypePrompt(audioType selection, bool defaulted, bool annotationsFeature, bool downloadAnnotation)
        {
            this.selection = selection;
            Controls.Add(new Label { Text = "Audio file type to download:", Location = new Point(12, 8), AutoSize = true });
            audioType[] types = { audioType.spx, audioType.wav, audioType.mp3 };
            typeButtons = new RadioButton[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                typeButtons[i] = new RadioButton { Text = types[i].ToString(), Tag = types[i], Location = new Point(12, 28 + i * 22), AutoSize = true, Checked = types[i] == selection };
                Controls.Add(typeButtons[i]);
            }
            defaultBox.Checked = defaulted;
            annotationBox.Checked = downloadAnnotation;
            annotationBox.Visible = annotationBox.Enabled = annotationsFeature;
            Controls.Add(defaultBox);
            Controls.Add(annotationBox);

            Button burn = new Button { Text = "Download and Burn", DialogResult = DialogResult.Yes, Location = new Point(12, 150), Width = 120 };
            Button download = new Button { Text = "Download Only", DialogResult = DialogResult.OK, Location = new Point(138, 150), Width = 100 };
            Button cancelBtn = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(244, 150) };
            Controls.Add(burn);
            Controls.Add(download);
            Controls.Add(cancelBtn);
            CancelButton = cancelBtn;
            FormClosing += prompt_FormClosing;
            Text = "Download Audio File Type";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(330, 185);
        }

        private void prompt_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.Yes && DialogResult != DialogResult.OK)
                return;
            foreach (RadioButton button in typeButtons)
                if (button.Checked)
                    selection = (audioType)button.Tag;
            defaulted = defaultBox.Checked;
            dl_annotation = annotationBox.Enabled && annotationBox.Checked;
        }
    }
}
