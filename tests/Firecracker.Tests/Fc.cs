/*
 * Starts the firecracker form inside the test process, the same way the ics handler starts it.
 * Each instance gets a fresh install folder, temp folder and drive folder, and the ICS, TEMP,
 * FIRECRACKER_DRIVE and FIRECRACKER_DISC_SIZE environment variables are pointed at them before the
 * form is built by reflection from the comma-joined argument. The helpers reach the form's private
 * fields and handlers by name, always through Ui.Run, so tests read lists, labels and menus and
 * press buttons without touching the form directly. Dispose closes the form unless it is already
 * disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Firecracker.Tests
{
    /// <summary>A Firecracker window started in the test process as the handler starts it, with its own install folder, temp folder and drive.</summary>
    public class Fc : IDisposable
    {
        /// <summary>The player files Firecracker puts on each disc, then its config, its encoder and the player's decoder.</summary>
        private static readonly string[] InstallFiles = ((System.Collections.Generic.List<string>)Type.GetType("ISOBurner.ISOBurnerForm, firecracker")
            .GetField("advancedPlayerFiles", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))
            .Concat(new[] { "config.xml", "lame.exe", "lib/speexdec.exe" }).ToArray();

        public readonly Form Form;
        public readonly string Install, Temp, Drive;

        /// <summary>
        /// Folders and environment variables are prepared before Ui.Run builds the form, because
        /// these process-wide variables are the only channel this constructor uses to hand them on.
        /// </summary>
        public Fc(string argument = null, string install = null, long discSize = 0, bool blankDisc = true, string temp = "temp")
        {
            Install = install ?? NewInstall();
            Temp = TestEnv.NewFolder(temp);
            Drive = TestEnv.NewFolder("drive");
            // The empty file sits at Disc, inside this instance's Drive folder.
            if (blankDisc)
                File.WriteAllBytes(Disc, new byte[0]);
            Environment.SetEnvironmentVariable("ICS", Install);
            Environment.SetEnvironmentVariable("TEMP", Temp);
            Environment.SetEnvironmentVariable("FIRECRACKER_DRIVE", Drive);
            // A discSize of zero or less passes null, which removes the variable from the process
            // environment instead of leaving one from an earlier instance.
            Environment.SetEnvironmentVariable("FIRECRACKER_DISC_SIZE", discSize > 0 ? discSize.ToString() : null);
            // The default argument is User, Key, ManifestUrl and "False" joined by commas; reading
            // ManifestUrl also starts the server if it is not running.
            argument = argument ?? string.Join(",", IcsServer.User, IcsServer.Key, IcsServer.ManifestUrl, "False");
            // Clearing here means a test's assertions on Ui.Messages only see what this form
            // produced.
            Ui.ClearMessages();
            Form = Ui.Run(() =>
            {
                var form = (Form)Activator.CreateInstance(Type.GetType("ISOBurner.ISOBurnerForm, firecracker"), argument);
                form.Show();
                return form;
            });
        }

        public static string NewInstall()
        {
            // The trailing separator lets the lines below build paths by plain concatenation, such
            // as install + "lib".
            string install = TestEnv.NewFolder("install") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(install + "lib");
            foreach (string file in InstallFiles)
                File.Copy(Path.Combine(TestEnv.BinFolder, file), install + file);
            TestEnv.MakeExecutable(install + "speexdec.exe");
            TestEnv.MakeExecutable(install + "lame.exe");
            TestEnv.MakeExecutable(install + "lib/speexdec.exe");
            return install;
        }

        public string Disc => Path.Combine(Drive, "disc");
        public string WorkingFolder => CommonUtils.GlobalVariables.workingFolder;
        /// <summary>
        /// Single throws unless exactly one .Log file exists under Temp/ICS, so a test fails loudly
        /// if logging is missing or duplicated.
        /// </summary>
        public string LogFile => Directory.GetFiles(Path.Combine(Temp, "ICS"), "*.Log").Single();

        /// <summary>The record list of disc N (disc 1 is callRecs).</summary>
        public ListView DiscRecords(int number) => Get<System.Collections.Generic.Dictionary<int, ListView>>("discs")[number];

        /// <summary>What a drag of a list's selected records carries to the drop handler.</summary>
        public static DragEventArgs Drag(ListView from) =>
            new DragEventArgs(new DataObject(from.SelectedItems), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);

        /// <summary>
        /// Reads a field of the form by name; every other helper that needs a control goes through
        /// this.
        /// </summary>
        public T Get<T>(string field) => Ui.Run(() => Ui.Field<T>(Form, field));
        public ListView List(string name) => Get<ListView>(name);
        public string[] Names(string list) => Ui.Run(() => List(list).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
        /// <summary>
        /// Each entry is the item text, a colon, then its second column, e.g. a record name
        /// followed by ": Duplicate".
        /// </summary>
        public string[] Reasons(string list) => Ui.Run(() => List(list).Items.Cast<ListViewItem>().Select(i => i.Text + ": " + i.SubItems[1].Text).ToArray());
        public string Text(string control) => Ui.Run(() => Ui.Field<Control>(Form, control).Text);
        public void Click(string handler) => Ui.Run(() => Ui.Click(Form, handler));
        public void Menu(string item) => Ui.Run(() => Ui.Field<ToolStripMenuItem>(Form, item).PerformClick());

        /// <summary>Answers the audio type prompt with the type and button given, then waits for the downloads to end.</summary>
        public void Download(string type, DialogResult button = DialogResult.OK, bool annotations = false, bool wait = true)
        {
            // The answer is queued before the click so the prompt that the handler opens finds it
            // waiting.
            Ui.Answers.Enqueue(prompt =>
            {
                foreach (Control c in prompt.Controls)
                {
                    if (c is RadioButton r && r.Text == type) r.Checked = true;
                    if (c is CheckBox b && b.Text == "Download annotations") b.Checked = annotations;
                }
                return button;
            });
            Click("changeAudioTypeBtn_Click");
            // The wait only happens for OK with wait set; it ends on either the complete or the
            // partly-failed message, with 120 as the limit passed to WaitFor.
            if (button == DialogResult.OK && wait)
                Ui.WaitFor(() => Text("message").StartsWith("Download Complete") || Text("message").StartsWith("Some Call Records failed"), 120, "the downloads");
        }

        public void Dispose()
        {
            // The IsDisposed check lets Dispose run after a test or the form itself has already
            // closed it.
            Ui.Run(() => { if (!Form.IsDisposed) Form.Close(); });
        }
    }
}
