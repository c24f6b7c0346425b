using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DiscUtils.Iso9660;
using Xunit;

namespace Firecracker.Tests
{
    /// <summary>Firecracker's disc and burn jobs, with the burner stand-in's drive in a folder of the test's own.</summary>
    [Collection("ics")]
    public class BurnTests
    {
        private const string Rec1 = "100001_A1234_20260105_101500_5551234567_ST01", Rec2 = "100002_B2345_20260106_111600_5552345678_ST02",
            Rec3 = "100003_C3456_20260107_121700_5553456789_ST03";

        public BurnTests() { TestEnv.Init(); }

        /// <summary>Firecracker with the records downloaded as the type given and the failed one skipped.</summary>
        private static Fc Downloaded(string type, long discSize = 0)
        {
            var fc = new Fc(discSize: discSize);
            fc.Download(type);
            fc.Click("selectAll_Click");
            fc.Click("skipBtn_Click");
            Ui.ClearMessages();
            return fc;
        }

        private static string[] Percentages(Fc fc) => Ui.Run(() => fc.List("discList").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
        private static string[] OnDisc(Fc fc, int disc) => Ui.Run(() => fc.Get<System.Collections.Generic.Dictionary<int, ListView>>("discs")[disc].Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());

        private static void BurnSelectedDisc(Fc fc)
        {
            fc.Click("burnButton_Click");
            Ui.WaitFor(() => Ui.Messages.Any(m => m.StartsWith("Burn Complete")) || fc.Text("message").StartsWith("Error"), 120, "the burn");
        }

        private static CDReader Image(Fc fc) => new CDReader(File.OpenRead(fc.Disc), true);

        private static string Read(CDReader iso, string path)
        {
            using (var reader = new StreamReader(iso.OpenFile(path, FileMode.Open)))
                return reader.ReadToEnd();
        }

        /// <summary>A disc size that holds the player files and about one WAV recording, in bytes.</summary>
        private static long OneRecordingDisc(Fc fc)
        {
            long player = Directory.GetFiles(fc.Install).Where(f => !f.EndsWith("config.xml") && !f.EndsWith("lame.exe")).Sum(f => new FileInfo(f).Length);
            return (player + 45000) * 5 / 4 + 4096;
        }

        [Fact]
        public void DetectWithNoDiscOrAWrittenDiscSaysSoAndEjects()
        {
            using (var fc = new Fc(blankDisc: false))
            {
                fc.Click("btnDetectDisc_Click");
                Assert.StartsWith("No Disc: Tray is not closed OR no disc detected", Ui.Messages.Single());
                Assert.Equal("Unknown media type", fc.Text("discType"));

                File.WriteAllText(fc.Disc, "written");
                Ui.ClearMessages();
                fc.Menu("detectToolStripMenuItem");
                Assert.Equal("Disc Not Empty: The disc is not empty.  Please insert an empty disc.", Ui.Messages.Single());
                Assert.False(File.Exists(fc.Disc));
            }
        }

        [Fact]
        public void DetectWithABlankDiscSplitsTheRecordsOverDiscsBySize()
        {
            long size;
            using (var probe = new Fc()) size = OneRecordingDisc(probe);
            using (var fc = Downloaded("wav", size))
            {
                fc.Click("btnDetectDisc_Click");
                Assert.Empty(Ui.Messages);
                Assert.Equal(new[] { Rec1 }, OnDisc(fc, 1));
                Assert.Equal(new[] { Rec2, Rec3 }, OnDisc(fc, 2));
                Assert.All(Percentages(fc), p => Assert.EndsWith("%", p));
                Assert.Equal("DVD+R", fc.Text("discType"));
            }
        }

        [Fact]
        public void DiscsCanBeAddedRenamedDeletedAndFilledByDragging()
        {
            using (var fc = Downloaded("wav"))
            {
                fc.Click("btnDetectDisc_Click");
                fc.Click("addBtn_Click");
                fc.Click("addBtn_Click");
                Assert.Equal(new[] { "ICS_Calls_1", "ICS_Calls_2", "ICS_Calls_3" }, Ui.Run(() => fc.List("discList").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));

                // rename disc 2: an empty name and a name in use are refused
                Ui.Run(() => fc.List("discList").Items[1].Selected = true);
                foreach (string name in new[] { "", "ICS_Calls_1", "Evidence" })
                {
                    Ui.Answers.Enqueue(prompt => { Ui.Field<TextBox>(prompt, "newNameTxt").Text = name; prompt.BeginInvoke((Action)(() => prompt.AcceptButton.PerformClick())); return DialogResult.None; });
                    if (name != "Evidence")
                        Ui.Answers.Enqueue(box => DialogResult.OK);
                }
                fc.Click("renameButton_Click");
                Assert.Equal(new[] { "No Name: Please enter a name for the disc.", "Name In Use: Another disc already has that name." }, Ui.Messages.Where(m => !m.StartsWith("[")));
                Assert.Equal("Evidence", Ui.Run(() => fc.List("discList").Items[1].Text));

                // drag a record from disc 1 to disc 2: the sizes follow it
                string before = Percentages(fc)[1];
                Ui.Run(() => { ListView disc1 = fc.List("callRecs"); disc1.Items[0].Selected = true; Ui.Call(fc.Form, "listView_DragDrop", fc.Get<System.Collections.Generic.Dictionary<int, ListView>>("discs")[2], new DragEventArgs(new DataObject(disc1.SelectedItems), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move)); });
                Assert.Equal(new[] { Rec1 }, OnDisc(fc, 2));
                Assert.NotEqual(before, Percentages(fc)[1]);
                Ui.Run(() => Ui.Call(fc.Form, "listView_Click", fc.Get<System.Collections.Generic.Dictionary<int, ListView>>("discs")[2], EventArgs.Empty));
                Assert.Equal(1, Ui.Run(() => fc.List("discList").SelectedIndices[0]));

                // delete: not disc 1, not a disc holding records; an empty disc goes
                Ui.ClearMessages();
                foreach (int disc in new[] { 0, 1, 2 })
                {
                    Ui.Run(() => fc.List("discList").Items[disc].Selected = true);
                    fc.Click("deleteButton_Click");
                }
                Assert.Equal(new[] { "Cannot Delete: Sorry, Disc 1 cannot be deleted.", "Disc Not Empty?: Disc must be empty before deleting.  Drag call records to different disc before pressing the Delete Button." }, Ui.Messages);
                Assert.Equal(2, Ui.Run(() => fc.List("discList").Items.Count));
            }
        }
    }
}
