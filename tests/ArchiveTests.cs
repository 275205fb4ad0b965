/*
 * Checks that messages are archived to a daily file beside the program's assembly and that debug
 * lines go to a second daily file. It also checks that the listener stops accepting datagrams once
 * more than 10000 messages wait in the archive queue, and accepts them again after the queue is
 * drained. The private queue, timer and method are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace brariNo.Tests
{
    public class ArchiveTests
    {
        private static string LogFile(string prefix)
        {
            string dir = Path.GetDirectoryName(typeof(syslog).Assembly.Location);
            // The file name is the prefix followed by today's date as yyyyMMdd.
            return Path.Combine(dir, "log", prefix + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        private static string Read(string path)
        {
            if (!File.Exists(path))
                return string.Empty;
            // FileShare.ReadWrite allows reading while the program still has the file open for
            // writing.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void MessagesAreArchivedAndDebugLinesLoggedBesideTheProgram()
        {
            FormHost.Persist(new lorreVioSettings { EnableLogging = true, EnableArchive = true, EnablePing = true, Interval = 10000 });
            using (FormHost host = new FormHost(freshSettings: false))
            {
                // A fresh token separates this run's entry from earlier ones in the same daily
                // file.
                string token = Guid.NewGuid().ToString("N");
                FormHost.Send("<13>Oct 11 22:14:15 host app: archive me " + token, "127.0.0.7");

                Assert.True(FormHost.WaitUntil(() => Read(LogFile("syslog_archive_")).Contains(token), 15000));
                string archive = Read(LogFile("syslog_archive_"));
                string entry = archive.Substring(archive.IndexOf("\tMessage:\t<13>Oct 11 22:14:15 host app: archive me " + token));
                // Priority 13 is the User facility with Notice severity; the test expects each
                // field on its own tab-indented line.
                Assert.Contains("\tDate:\t\tOct 11 22:14:15" + Environment.NewLine + "\tAgent Address:\t127.0.0.7" + Environment.NewLine
                    + "\tFacility:\tUser" + Environment.NewLine + "\tSeverity:\tNotice", entry);
                Assert.Contains("Creating new agent [127.0.0.7]", Read(LogFile("lorrevio6xPro_")));
            }
        }

        [Fact]
        public void OverTenThousandQueuedTheListenerDropsUntilTheQueueIsDrained()
        {
            using (FormHost host = new FormHost())
            {
                Queue<string> queue = host.Field<Queue<string>>("_archiveMessagesQueue");
                SyslogListener listener = host.Field<SyslogListener>("_syslogListener");
                MethodInfo logMessages = typeof(syslog).GetMethod("LogMessages", BindingFlags.NonPublic | BindingFlags.Instance);
                // Stopping the archive timer leaves the explicit LogMessages calls as the only
                // thing that drains the queue.
                host.Do(() => host.Field<System.Windows.Forms.Timer>("_tmrArchive").Stop());

                // Exactly 10000 queued messages is not over the limit; the next case adds 10001.
                host.Do(() => { for (int i = 0; i < 10000; i++) queue.Enqueue("queued\n"); logMessages.Invoke(host.Form, null); });
                Assert.False(listener.OverLimit);

                host.Do(() => { for (int i = 0; i < 10001; i++) queue.Enqueue("queued\n"); logMessages.Invoke(host.Form, null); });
                Assert.True(listener.OverLimit);
                // Going over the limit empties the queue, and the listener stays flagged.
                Assert.Empty(queue);
                FormHost.Send("<13>Oct 11 22:14:15 host app: dropped while over the limit", "127.0.0.8");
                Thread.Sleep(1000);
                // While the flag is set, the datagram is dropped and no tile appears.
                Assert.Null(host.Tile("127.0.0.8"));

                // Draining an already empty queue clears the flag.
                host.Do(() => logMessages.Invoke(host.Form, null));
                Assert.False(listener.OverLimit);
                FormHost.Send("<13>Oct 11 22:14:15 host app: accepted once the queue is drained", "127.0.0.8");
                Assert.True(FormHost.WaitUntil(() => host.Tile("127.0.0.8") != null));
            }
        }
    }
}
