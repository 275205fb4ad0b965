/*
 * Opens a SyslogListener on its own port, sends it datagrams followed by a marker, and inspects
 * the events raised before the marker. The tests check how the priority maps to facility and
 * severity names, how each date form splits into Date and Details, and which messages are dropped
 * with no event at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace brariNo.Tests
{
    public class ListenerTests
    {
        private const int Port = 5514;
        private const string Marker = "<13>Oct 11 22:14:15 host marker: end of this test's messages";

        /// <summary>Sends the messages, then a marker, and returns what the listener raised before it.</summary>
        private static List<SyslogInfoEventArgs> Receive(params string[] messages)
        {
            List<SyslogInfoEventArgs> received = new List<SyslogInfoEventArgs>();
            SyslogListener listener = new SyslogListener(Port, AddressFamily.InterNetwork);
            // Events arrive on the listener's thread, so the list is locked on both sides.
            listener.RequestProcessedEvent += (sender, e) => { lock (received) received.Add((SyslogInfoEventArgs)e); };
            Assert.True(listener.OpenListener());
            // The pause gives the listener time to bind before anything is sent.
            Thread.Sleep(300);
            try
            {
                foreach (string message in messages)
                    FormHost.Send(message, port: Port);
                FormHost.Send(Marker, port: Port);
                Assert.True(FormHost.WaitUntil(() => { lock (received) return received.Any(e => e.SyslogMessage == Marker); }));
            }
            finally
            {
                listener.Close();
            }
            // TakeWhile keeps only the events that came before the marker.
            return received.TakeWhile(e => e.SyslogMessage != Marker).ToList();
        }

        [Fact]
        public void PriorityGivesFacilityAndSeverityNames()
        {
            // 165 is 20 times 8 plus 5: facility 20 is Local4 and severity 5 is Notice.
            SyslogInfoEventArgs e = Receive("<165>Oct 11 22:14:15 mymachine app: a notice for the operators").Single();

            Assert.Equal("Local4", e.Facility);
            Assert.Equal("Notice", e.Severity);
            Assert.Equal("127.0.0.1", e.AgentAddress);
            Assert.Equal("<165>Oct 11 22:14:15 mymachine app: a notice for the operators", e.SyslogMessage);
            // The receiver address is the host name followed by the address family and port in
            // brackets.
            Assert.Equal(Dns.GetHostName() + "[IPV4:5514]", e.ReceiverAddress);
        }

        [Fact]
        public void DateFormsGiveDateAndDetails()
        {
            List<SyslogInfoEventArgs> received = Receive(
                "<13>10/11/2024 22:14:15 host app: slash date and time form",
                "<13>2024 Oct 11 22:14:15 TZ-05:00 host app: year first with zone",
                "<13>Oct 11 22:14:15 UTC 2024 : %SYS-5-CONFIG_I: Configured from console",
                "<13>Oct 11 22:14:15 host app: plain syslog date form",
                "<13>Oct 11 22:14:15 host g++: a plus in the first characters",
                "<13>host app: a message that carries no date at all");

            // Two of the forms keep a trailing space in Date. The sixth message has no date, so
            // its Date is checked against the current time below.
            Assert.Equal(new[] { "10/11/2024 22:14:15", "2024 Oct 11 22:14:15 ", "Oct 11 22:14:15 UTC 2024 ", "Oct 11 22:14:15", "Oct 11 22:14:15" },
                received.Take(5).Select(e => e.Date));
            Assert.Equal(new[] { "host app: slash date and time form", "host app: year first with zone",
                "%SYS-5-CONFIG_I: Configured from console", "host app: plain syslog date form", "host g++: a plus in the first characters",
                "host app: a message that carries no date at all" },
                received.Select(e => e.Details));
            DateTime date = DateTime.Parse(received[5].Date);
            Assert.True(Math.Abs((DateTime.Now - date).TotalMinutes) < 1);
        }

        [Fact]
        public void MalformedOrOverlongMessagesAreDropped()
        {
            // Each of these, which are overlong, missing a priority, carrying a non-numeric
            // priority or a short message, raises no event at all.
            Assert.Empty(Receive(
                "<13>Oct 11 22:14:15 host app: " + new string('x', 1000),
                "Oct 11 22:14:15 host app: a message with no priority",
                "<1x>Oct 11 22:14:15 host app: a priority that is no number",
                "<13>Oct 11 22:14:15 host: short"));
        }
    }
}
