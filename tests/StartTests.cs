/*
 * Starts the main form through FormHost and checks what the user sees at start. With UDP port 514
 * free, the window and toolbar show and the form reports a connection. With the port already held,
 * a failure box pops up, the form stays unconnected and the new-message light turns on.
 */
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace brariNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsWindowAndToolbarAndListensOnPort514()
        {
            using (FormHost host = new FormHost())
            {
                Toolbar toolbar = host.Field<Toolbar>("toolbar");
                Assert.True(host.Ui(() => host.Form.Visible && toolbar.Visible));
                Assert.True(host.Form.Connected);
                Assert.StartsWith("Listening on UDP port 514", host.ToolTipOf(host.Find<Label>("labelMostAlarmedDevices")));
            }
        }

        [Fact]
        public void StartWithPortTakenShowsConnectionFailure()
        {
            // Mono shares ports (SO_REUSEADDR) unless told not to, as other programs are.
            using (Socket taken = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Turning address reuse off makes this bind exclusive, so the form's own bind on
                // 514 must fail.
                taken.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                taken.Bind(new IPEndPoint(IPAddress.Any, 514));
                // The host does not wait for load here; the test waits for the failure box itself.
                using (FormHost host = new FormHost(waitForLoad: false))
                {
                    Form box = null;
                    Assert.True(FormHost.WaitUntil(() => (box = FormHost.OpenForm(f => f.Text == "Connection failure!")) != null));
                    // Invoke runs Close on the box's own UI thread, and the checks below run only
                    // after the box is gone.
                    box.Invoke((MethodInvoker)box.Close);

                    Assert.False(host.Ui(() => host.Form.Connected));
                    Assert.StartsWith("Connection failure:", host.ToolTipOf(host.Find<Label>("labelMostAlarmedDevices")));
                    Assert.True(FormHost.Shows(host.Find<PictureBox>("pictureBoxNewMessageLight"), "button_message_on"));
                }
            }
        }
    }
}
