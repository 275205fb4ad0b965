/*
 * Carries one parsed syslog datagram to subscribers of the listener's processed event as plain,
 * settable values. Each value is copied from a SyslogInfo just before the event is raised, so
 * nothing here is computed or validated, and a handler may read or overwrite any value without
 * affecting the listener.
 */
using System;

namespace brariNo
{
    public class SyslogInfoEventArgs : EventArgs
    {
        private string _syslogMessage;
        private string _agentAddress;
        private string _facility;
        private string _severity;
        private bool _acknowledged;
        private string _date;
        private string _source;
        private string _details;
        private string _receiverAddress;

        public string SyslogMessage
        {
            get { return _syslogMessage; }
            set { _syslogMessage = value; }
        }
        public string AgentAddress
        {
            get { return _agentAddress; }
            set { _agentAddress = value; }
        }
        /// <summary>
        /// Holds the facility enum's name as text, such as "Security1" for a priority of 34, or
        /// only the digits when the computed number has no named member.
        /// </summary>
        public string Facility
        {
            get { return _facility; }
            set { _facility = value; }
        }
        public string Severity
        {
            get { return _severity; }
            set { _severity = value; }
        }
        public bool Acknowledged
        {
            get { return _acknowledged; }
            set { _acknowledged = value; }
        }
        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }
        public string Details
        {
            get { return _details; }
            set { _details = value; }
        }
        public string ReceiverAddress
        {
            get { return _receiverAddress; }
            set { _receiverAddress = value; }
        }
    }
}
