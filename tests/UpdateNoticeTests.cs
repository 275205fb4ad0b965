/*
 * Runs the program against a local HTTP server standing in for the update-notice source and checks
 * when the top update light turns on. NoticeServer answers every request with one stamp#text body.
 * Milliseconds builds stamps as Unix-epoch milliseconds, so a stamp a day ahead counts as newer
 * and one a day back as past. A stamp already persisted, a past stamp or a body without a numeric
 * stamp all leave the light dark.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using brariNo.HttpUtils;

namespace brariNo.Tests
{
    public class UpdateNoticeTests
    {
        /// <summary>Answers the lighthouse address of tests/App.config with one notice.</summary>
        private sealed class NoticeServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly byte[] _body;
            /// <summary>
            /// Incremented with Interlocked because replies run on thread-pool callbacks.
            /// </summary>
            public int Requests;

            public NoticeServer(object stamp, string text)
            {
                _body = Encoding.ASCII.GetBytes(stamp + "#" + text);
                _listener.Prefixes.Add("http://127.0.0.1:8515/");
                _listener.Start();
                _listener.BeginGetContext(Answer, null);
            }

            private void Answer(IAsyncResult result)
            {
                // Once Dispose closes the listener, the pending get fails with one of the caught
                // exceptions, which quietly ends the answer loop.
                try
                {
                    HttpListenerContext context = _listener.EndGetContext(result);
                    Interlocked.Increment(ref Requests);
                    context.Response.OutputStream.Write(_body, 0, _body.Length);
                    context.Response.Close();
                    // Re-arms the listener after each reply so that later requests are answered
                    // too.
                    _listener.BeginGetContext(Answer, null);
                }
                catch (ObjectDisposedException) { }
                catch (HttpListenerException) { }
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        private static long Milliseconds(DateTime utc)
        {
            // A tick is 100 ns, so dividing by 10000 gives milliseconds: one day is 864000000000
            // ticks, or 86400000 ms.
            return (utc - new DateTime(1970, 1, 1)).Ticks / 10000;
        }

        [Fact]
        public void NewerNoticeLightsTheTopUntilClicked()
        {
            using (new NoticeServer(Milliseconds(DateTime.UtcNow.AddDays(1)), "Version 7 is out"))
            using (FormHost host = new FormHost())
            {
                PictureBox on = host.Field<PictureBox>("picTopOn"), off = host.Field<PictureBox>("picTopOff");
                Assert.True(host.Ui(() => on.Visible && !off.Visible));
                // The notice text becomes the tooltip of the lit picture.
                Assert.Equal("Version 7 is out", host.ToolTipOf(on));

                // The click then opens the product site through the shell, which Mono here lacks.
                Record.Exception(() => host.Click(host.Find<Panel>("panelUpdateLight")));
                Assert.True(host.Ui(() => !on.Visible && off.Visible));
            }
        }

        [Fact]
        public void ClickedOrPastNoticeStaysDark()
        {
            long stamp = Milliseconds(DateTime.UtcNow.AddDays(1));
            // Persists the same stamp the server will send, marking this notice as already
            // clicked; freshSettings: false keeps it for this start.
            FormHost.Persist(null, stamp);
            using (NoticeServer server = new NoticeServer(stamp, "Already seen"))
            using (FormHost host = new FormHost(freshSettings: false))
            {
                // One request shows the notice was fetched and then ignored, not skipped.
                Assert.Equal(1, server.Requests);
                Assert.False(host.Ui(() => host.Field<PictureBox>("picTopOn").Visible));
            }

            using (NoticeServer server = new NoticeServer(Milliseconds(DateTime.UtcNow.AddDays(-1)), "Long past"))
            using (FormHost host = new FormHost())
            {
                Assert.Equal(1, server.Requests);
                Assert.False(host.Ui(() => host.Field<PictureBox>("picTopOn").Visible));
            }

            // A reply that holds no stamp is ignored, and the start that waits for it goes on.
            HttpWebRequest_BeginGetResponse.allDone.Reset();
            using (new NoticeServer("soon", "No stamp"))
            using (FormHost host = new FormHost(waitForLoad: false))
            {
                // The start is not awaited, so the test waits up to ten seconds for allDone; the
                // Set in finally leaves it signalled for later starts even if the wait fails.
                try { Assert.True(HttpWebRequest_BeginGetResponse.allDone.WaitOne(10000)); }
                finally { HttpWebRequest_BeginGetResponse.allDone.Set(); }
                Assert.False(host.Ui(() => host.Field<PictureBox>("picTopOn").Visible));
            }
        }
    }
}
