/*
 * Checks that the main window and its toolbar stay side by side whichever one is moved. Closing
 * from the toolbar must dispose the form, save settings and release UDP port 514.
 */
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace brariNo.Tests
{
    public class ToolbarTests
    {
        [Fact]
        public void ToolbarAndWindowFollowEachOther()
        {
            using (FormHost host = new FormHost())
            {
                Toolbar toolbar = host.Field<Toolbar>("toolbar");
                int width = host.Form.Width;

                host.Do(() => host.Form.Location = new Point(200, 150));
                // The toolbar sits one pixel right of the window's edge and two pixels lower, so a
                // 300-wide window puts it at (501, 152).
                Assert.Equal(new Point(200 + width + 1, 152), host.Ui(() => toolbar.Location));

                // Dragging the toolbar activates it and takes the focus from the window.
                host.Do(() => { toolbar.Activate(); toolbar.Focus(); });
                // The move below is made only once the window has lost focus, so it comes from the
                // toolbar side.
                Assert.True(FormHost.WaitUntil(() => !host.Ui(() => host.Form.Focused)));
                host.Do(() => toolbar.Location = new Point(400, 300));
                Assert.Equal(new Point(400 - width - 1, 298), host.Ui(() => host.Form.Location));
            }
        }

        [Fact]
        public void ToolbarCloseEndsTheProgramSavingSettingsAndFreeingThePort()
        {
            // This is not in a using block because the form is checked after Dispose.
            FormHost host = new FormHost();
            FormHost.Persist(new lorreVioSettings { Interval = 7000 });

            host.Do(() => FormHost.RaiseClick(host.Field<Toolbar>("toolbar").Controls.Find("panelClose", true)[0]));
            host.Dispose();

            Assert.True(host.Form.IsDisposed);
            // The 7000 persisted before the close reads back as 10000, so closing writes the
            // program's settings over it.
            Assert.Equal(10000, new lorreVioPersistedSettings().Settings.Interval);
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                // This exclusive bind throws if the closed program still holds the port.
                socket.Bind(new IPEndPoint(IPAddress.Any, 514));
            }
        }
    }
}
