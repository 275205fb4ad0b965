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
                Toolbar toolbar = host.Field<Toolbar>("frm");
                Assert.True(host.Ui(() => host.Form.Visible && toolbar.Visible));
                Assert.True(host.Form.Connected);
                Assert.StartsWith("Listening on UDP port 514", host.ToolTipOf(host.Find<Label>("labelMostAlarmedDevices")));
            }
        }
    }
}
