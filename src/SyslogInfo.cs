using System;

namespace brariNo
{
  /*
     These are the facility and severity values from the syslog specification

     Facility values:
     Numerical             Facility
        Code
   
         0             kernel messages
         1             user-level messages
         2             mail system
         3             system daemons
         4             security/authorization messages (note 1)
         5             messages generated internally by syslogd
         6             line printer subsystem
         7             network news subsystem
         8             UUCP subsystem
         9             clock daemon (note 2)
        10             security/authorization messages (note 1)
        11             FTP daemon
        12             NTP subsystem
        13             log audit (note 1)
        14             log alert (note 1)
        15             clock daemon (note 2)
        16             local use 0  (local0)
        17             local use 1  (local1)
        18             local use 2  (local2)
        19             local use 3  (local3)
        20             local use 4  (local4)
        21             local use 5  (local5)
        22             local use 6  (local6)
        23             local use 7  (local7)


     Severity Values:

     0       Emergency: system is unusable
     1       Alert: action must be taken immediately
     2       Critical: critical conditions
     3       Error: error conditions
     4       Warning: warning conditions
     5       Notice: normal but significant condition
     6       Informational: informational messages
     7       Debug: debug-level messages
    */

    public class SyslogInfo : IDisposable
    {
        /// <summary>
        /// These values must equal the syslog facility codes because ProcessRequest casts the
        /// parsed number directly. A code above 23 yields an unnamed value whose ToString is the
        /// number, e.g. "25".
        /// </summary>
        public enum facility
        {
            Kernel = 0,
            User = 1,
            Mail = 2,
            System = 3,
            Security1 = 4,
            Internal = 5,
            Printer = 6,
            News = 7,
            uucp = 8,
            Clock1 = 9,
            Security2 = 10,
            FTP = 11,
            NTP = 12,
            LogAudit = 13,
            LogAlert = 14,
            Clock2 = 15,
            Local0 = 16,
            Local1 = 17,
            Local2 = 18,
            Local3 = 19,
            Local4 = 20,
            Local5 = 21,
            Local6 = 22,
            Local7 = 23
        }

        /// <summary>
        /// The same rule applies to severity codes 0 to 7. A priority remainder always falls in
        /// this range unless the priority is negative.
        /// </summary>
        public enum severity
        {
            Emergency = 0,
            Alert = 1,
            Critical = 2,
            Error = 3,
            Warning = 4,
            Notice = 5,
            Informational = 6,
            Debug = 7
        }

        private string _message;
        private string _agentAddress;
        private facility _facility;
        private string _facilityString;
        private severity _severity;
        private string _severityString;
		private string _messageDate;
		private string _source;
        private string _details;
        private bool _acknowledged = false;
        private string _receiverAddress = string.Empty;

        public SyslogInfo() { }
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        public string AgentAddress
        {
            get { return _agentAddress; }
            set { _agentAddress = value; }
        }
        /// <summary>
        /// Setting Facility refreshes FacilityString. Setting FacilityString does not change
        /// Facility, so the two can disagree if only the string is written.
        /// </summary>
        public facility Facility
        {
            get { return _facility; }
            set 
            { 
                _facility = value;
                FacilityString = _facility.ToString();
            }
        }
        public string FacilityString
        {
            get { return _facilityString; }
            set { _facilityString = value; }
        }
        /// <summary>
        /// Likewise keeps SeverityString in step with Severity, but not the other way round.
        /// </summary>
        public severity Severity
        {
            get { return _severity; }
            set 
            { 
                _severity = value;
                SeverityString = _severity.ToString();
            }
        }
        public string SeverityString
        {
            get { return _severityString; }
            set { _severityString = value; }
        }
        public bool Acknowledged
        {
            get { return _acknowledged; }
            set { _acknowledged = value; }
        }
        public string MessageDate
        {
            get { return _messageDate; }
            set { _messageDate = value; }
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
 	    #region IDisposable Members

        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}
