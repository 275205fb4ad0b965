/*
 * Starts the program, sends it syslog datagrams over UDP from different loopback source addresses
 * and checks the per-sender tiles it builds. The checks cover the alarm counters, the light
 * images, the panel order of the busiest senders, the new-message light, the context-menu actions
 * and tile equality. Every wait polls, because messages arrive on a listener thread and the window
 * updates on its own thread.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace brariNo.Tests
{
    public class AlarmTests
    {
        [Fact]
        public void ReceivedMessageCreatesThenUpdatesItsSendersTile()
        {
            using (FormHost host = new FormHost())
            {
                // Priority 11 is facility 1 (User) times 8 plus severity 3 (Error); the assertions
                // below show that Error counts as a major alarm.
                FormHost.Send("<11>Oct 11 22:14:15 host su: authentication failure for root", "127.0.0.2");
                NetworkVitalsElement tile = null;
                // The assignment inside the lambda captures the tile that the first message
                // creates, so the next message can be checked against that same object.
                Assert.True(FormHost.WaitUntil(() => (tile = host.Tile("127.0.0.2")) != null));
                FormHost.Send("<11>Oct 11 22:14:16 host su: authentication failure for root", "127.0.0.2");
                // A second message from the same address updates the existing tile rather than
                // creating a new one.
                Assert.True(FormHost.WaitUntil(() => tile.TotalAlarmCount == 2));

                Assert.Equal(2, tile.MajorCount);
                Assert.True(host.Ui(() => host.Find<Panel>("panelNetworkVitals").Controls.Contains(tile)));
                Assert.True(host.Ui(() => FormHost.Shows(FormHost.Light(tile, "pictureBoxMajor"), "light_orange_on")
                    && FormHost.Shows(FormHost.Light(tile, "pictureBoxCritical"), "light_red_off")));
                Assert.True(host.Ui(() => FormHost.Shows(host.Find<PictureBox>("pictureBoxNewMessageLight"), "button_message_on")));
                // The tooltip text is waited on, since it can lag behind the counters.
                Assert.True(FormHost.WaitUntil(() => host.Ui(() => tile.TextToolTip).StartsWith("127.0.0.2 has 2 total alarms.")));
            }
        }

        [Fact]
        public void SeveritiesMapToAlarmLights()
        {
            using (FormHost host = new FormHost())
            {
                // Priorities 8 to 15 are the user facility with severities Emergency to Debug; a
                // negative priority leaves a severity that has no name.
                foreach (int priority in new[] { 8, 9, 10, 11, 12, 13, 14, 15, -1 })
                    FormHost.Send("<" + priority + ">Oct 11 22:14:15 host app: severity test message", "127.0.0.3");
                NetworkVitalsElement tile = null;
                Assert.True(FormHost.WaitUntil(() => (tile = host.Tile("127.0.0.3")) != null && tile.TotalAlarmCount == 9));

                // Emergency, Alert and Critical count as critical, Error as major and Warning as
                // warning. Notice, Informational and Debug count as minor, and the nameless
                // severity from -1 counts as indeterminate: 3+1+1+3+1 = 9.
                Assert.Equal(3, tile.CriticalCount);
                Assert.Equal(1, tile.MajorCount);
                Assert.Equal(1, tile.WarningCount);
                Assert.Equal(3, tile.MinorCount);
                Assert.Equal(1, tile.IndeterminateCount);
            }
        }

        [Fact]
        public void RefreshShowsTheFiveMostAlarmedSendersInOrder()
        {
            using (FormHost host = new FormHost())
            {
                for (int sender = 1; sender <= 6; sender++)
                    for (int i = 0; i < sender; i++)
                        FormHost.Send("<11>Oct 11 22:14:15 host su: authentication failure", "127.0.0.1" + sender);
                Assert.True(FormHost.WaitUntil(() => host.Tile("127.0.0.16") != null && host.Tile("127.0.0.16").TotalAlarmCount == 6));

                // Arrival filled the five rows; the busiest sender came sixth and waits for the refresh.
                Panel panel = host.Find<Panel>("panelNetworkVitals");
                Assert.True(FormHost.WaitUntil(() => host.Ui(() => panel.Controls.Contains(host.Tile("127.0.0.16")))));

                // Rows are sorted by their Top position; a tile's Text is its sender address.
                string[] shown = host.Ui(() => panel.Controls.Cast<Control>().OrderBy(c => c.Top).Select(c => c.Text).ToArray());
                Assert.Equal(new[] { "127.0.0.16", "127.0.0.15", "127.0.0.14", "127.0.0.13", "127.0.0.12" }, shown);
            }
        }

        [Fact]
        public void ClickingTheNewMessageLightAcknowledges()
        {
            using (FormHost host = new FormHost())
            {
                PictureBox light = host.Find<PictureBox>("pictureBoxNewMessageLight");
                Label time = host.Find<Label>("labelLastUpdateTime");
                FormHost.Send("<11>Oct 11 22:14:15 host su: authentication failure for root");
                Assert.True(FormHost.WaitUntil(() => host.Ui(() => FormHost.Shows(light, "button_message_on"))));
                // The time label is blanked so that the match below proves the click rewrote it.
                host.Do(() => time.Text = string.Empty);

                host.Click(light);

                Assert.True(host.Ui(() => FormHost.Shows(light, "button_message_off")));
                // The label is expected to show month/day and a 12-hour time with no space before
                // AM or PM, such as 10/11 9:05PM.
                Assert.Matches(new Regex(@"^\d{1,2}/\d{2} \d{1,2}:\d{2}(AM|PM)$"), host.Ui(() => time.Text));
            }
        }

        [Fact]
        public void AlarmsAreClearedPerAgentOrAllAndAgentsDeleted()
        {
            using (FormHost host = new FormHost())
            {
                foreach (string sender in new[] { "127.0.0.4", "127.0.0.5", "127.0.0.6" })
                    FormHost.Send("<8>Oct 11 22:14:15 host kernel: panic in the network stack", sender);
                Assert.True(FormHost.WaitUntil(() => host.Tile("127.0.0.6") != null && host.Tile("127.0.0.6").TotalAlarmCount == 1));
                NetworkVitalsElement four = host.Tile("127.0.0.4"), five = host.Tile("127.0.0.5"), six = host.Tile("127.0.0.6");

                // The first menu item clears only this tile's alarms; the neighbouring tile keeps
                // its count.
                host.Do(() => Menu(four).Items[0].PerformClick());
                Assert.Equal(0, four.TotalAlarmCount);
                Assert.Equal(1, five.CriticalCount);
                Assert.True(host.Ui(() => FormHost.Shows(FormHost.Light(four, "pictureBoxCritical"), "light_red_off")));

                // The second menu item deletes the agent: its tile leaves the list and the panel,
                // and it is disposed.
                host.Do(() => Menu(five).Items[1].PerformClick());
                Assert.Null(host.Tile("127.0.0.5"));
                Assert.True(five.IsDisposed);
                Assert.False(host.Ui(() => host.Find<Panel>("panelNetworkVitals").Controls.Contains(five)));

                // The clear picture zeroes every remaining tile and also turns the new-message
                // light off.
                host.Click(host.Find<PictureBox>("pictureBoxClear"));
                Assert.Equal(0, six.TotalAlarmCount);
                Assert.True(host.Ui(() => FormHost.Shows(FormHost.Light(six, "pictureBoxCritical"), "light_red_off")));
                Assert.True(host.Ui(() => FormHost.Shows(host.Find<PictureBox>("pictureBoxNewMessageLight"), "button_message_off")));
            }
        }

        [Fact]
        public void TilesCompareByKeyAndDisposeThroughTheInterface()
        {
            // Before its owner gives it a key, a tile can be hashed, and it compares unequal to
            // what is no tile.
            NetworkVitalsElement tile = new NetworkVitalsElement();
            // Two fresh tiles with no key are equal and hash alike, so the set keeps only one.
            Assert.Single(new System.Collections.Generic.HashSet<NetworkVitalsElement> { tile, new NetworkVitalsElement() });
            Assert.False(tile.Equals(null) || tile.Equals(new Label()));

            // A tile is disposable through IDisposable, which it has as a Control.
            using (tile) { }
            Assert.True(tile.IsDisposed);
        }

        private static ContextMenuStrip Menu(Control tile)
        {
            // The tile's context menu hangs on its address label.
            return tile.Controls.Find("labelAgentAddress", true).Single().ContextMenuStrip;
        }
    }
}
