/*
 * Opens the program's settings dialog from its toolbar, checks that it shows the saved settings,
 * and changes and saves them. The test then checks that the running program applies the new
 * settings at once and that the next start loads them. Closing without Save is shown to change
 * nothing.
 */
using System.Windows.Forms;
using Xunit;

namespace brariNo.Tests
{
    public class SettingsTests
    {
        private static Settings OpenDialog(FormHost host)
        {
            // The settings button is the panelSettings control inside the toolbar.
            Control button = host.Field<Toolbar>("toolbar").Controls.Find("panelSettings", true)[0];
            // ShowDialog holds the form's thread in the dialog's own loop, so the click is posted.
            host.Form.BeginInvoke((MethodInvoker)(() => FormHost.RaiseClick(button)));
            Settings dialog = null;
            // Only a visible Settings form counts, so a closed dialog is not found again.
            Assert.True(FormHost.WaitUntil(() => (dialog = (Settings)FormHost.OpenForm(f => f is Settings && f.Visible)) != null));
            return dialog;
        }

        private static T In<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true)[0];
        }

        [Fact]
        public void SavedSettingsAreUsedAndLoadedAtTheNextStart()
        {
            FormHost.Persist(new lorreVioSettings { EnablePing = true, Interval = 1000, EnableLogging = false, EnableArchive = true });
            using (FormHost host = new FormHost(freshSettings: false))
            {
                FormHost.Send("<13>Oct 11 22:14:15 host app: a sender to be pinged", "127.0.0.10");
                Assert.True(FormHost.WaitUntil(() => host.Tile("127.0.0.10") != null && host.Tile("127.0.0.10").Available == 1));

                Settings dialog = OpenDialog(host);
                // The dialog's controls are read and changed through its own Invoke, on the thread
                // that owns them.
                dialog.Invoke((MethodInvoker)(() =>
                {
                    Assert.True(In<CheckBox>(dialog, "checkBoxEnablePing").Checked);
                    // The persisted 1000 ms shows as 1 second.
                    Assert.Equal(1, In<NumericUpDown>(dialog, "numericUpDownInterval").Value);
                    Assert.False(In<CheckBox>(dialog, "checkBoxEnableLogging").Checked);
                    Assert.True(In<CheckBox>(dialog, "checkBoxEnableArchive").Checked);

                    In<CheckBox>(dialog, "checkBoxEnablePing").Checked = false;
                    In<NumericUpDown>(dialog, "numericUpDownInterval").Value = 2;
                    In<CheckBox>(dialog, "checkBoxEnableArchive").Checked = false;
                    FormHost.RaiseClick(In<Button>(dialog, "buttonSave"));
                }));
                Assert.True(FormHost.WaitUntil(() => !dialog.Visible));

                // The 2 seconds saved in the dialog become a 2000 ms timer interval.
                Assert.Equal(2000, host.Ui(() => host.Field<Timer>("_tmrTestAvailability").Interval));
                // With pinging off, the tile's availability goes back to unknown.
                Assert.True(FormHost.WaitUntil(() => host.Tile("127.0.0.10").Available == null));
                System.Collections.Generic.Queue<string> queue = host.Field<System.Collections.Generic.Queue<string>>("_archiveMessagesQueue");
                int queued = host.Ui(() => queue.Count);
                FormHost.Send("<13>Oct 11 22:14:15 host app: not archived any more", "127.0.0.10");
                Assert.True(FormHost.WaitUntil(() => host.Tile("127.0.0.10").TotalAlarmCount == 2));
                // With archiving off, a new message leaves the archive queue at the same length.
                Assert.Equal(queued, host.Ui(() => queue.Count));

                // Closed without Save, as its close button closes it, the dialog changes nothing.
                dialog = OpenDialog(host);
                dialog.Invoke((MethodInvoker)(() =>
                {
                    In<CheckBox>(dialog, "checkBoxEnablePing").Checked = true;
                    dialog.Close();
                }));
                Assert.True(FormHost.WaitUntil(() => !dialog.Visible));
                // The tick made before closing without Save never reached the running program.
                Assert.False(host.Ui(() => host.Field<bool>("_enablePing")));
            }

            // A second start reads the settings that Save persisted.
            using (FormHost host = new FormHost(freshSettings: false))
            {
                Assert.Equal(2000, host.Ui(() => host.Field<Timer>("_tmrTestAvailability").Interval));
                Assert.False(host.Field<bool>("_enablePing"));
                Assert.False(host.Field<bool>("_enableArchive"));
            }
        }
    }
}
