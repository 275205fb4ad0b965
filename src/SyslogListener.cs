/*
 * Receives syslog datagrams on a UDP port, turns each into a SyslogInfo and raises
 * RequestProcessedEvent with its values. A constructor validates the address family and builds the
 * receiver label. OpenListener then starts Listen on a thread-pool thread through an asynchronous
 * delegate call. Listen loops on blocking receives and hands each datagram to ProcessNotification,
 * then to ProcessRequest, which splits off the priority and checks sizes, then to ParseString,
 * which finds a timestamp, and finally to ProcessRequest_Complete. The _cancel flag and _udpClient
 * are shared between the caller's thread and the listening thread: Close sets the flag and closes
 * the client, which ends the blocked receive.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.IO;

namespace brariNo
{
    public class SyslogListener
    {
        #region delegate and event definitions

        /// <summary>
        /// Matches Listen's signature so Listen can be started with BeginInvoke; the port argument
        /// is the one Listen binds to.
        /// </summary>
        public delegate void StartListenerDelegate(int udpPort);

        /// <summary>
        /// Raised on the listening thread once per accepted message with a SyslogInfoEventArgs as
        /// its argument, so handlers run on that thread and not on the thread that opened the
        /// listener.
        /// </summary>
        public event EventHandler RequestProcessedEvent;
        #endregion

        #region member variables

        /// <summary>
        /// 514 is the standard syslog UDP port and is what the parameterless constructor binds.
        /// </summary>
        private int _udpPort = 514;
        private AddressFamily _addressFamily = AddressFamily.InterNetwork;
        private UdpClient _udpClient;
        /// <summary>
        /// Built by Initialize from the host name plus family and port, for example
        /// "srv[IPV4:514]", and copied into each SyslogInfo.
        /// </summary>
        private string _receiverAddress; //ip or domain name identifying syslog collector
        /// <summary>
        /// Set by Close and cleared by OpenListener; Listen checks it between receives and uses it
        /// to tell a requested shutdown from a socket failure.
        /// </summary>
        private bool _cancel;
        private SyslogListener.StartListenerDelegate _startListenerDelegate;
        /// <summary>
        /// While true, ProcessNotification drops each incoming datagram with a warning;
        /// OpenListener resets it to false.
        /// </summary>
        private bool _overLimit = false;
        #endregion

        #region ctor/dtor
        public SyslogListener()
        {
            Initialize(_udpPort, _addressFamily);
        }
        public SyslogListener(int udpPort, AddressFamily addressFamily)
        {
            Initialize(udpPort, addressFamily);
        }

        /// <summary>
        /// Closing from the finalizer releases the socket if the owner never called Close; any
        /// exception is swallowed because a finalizer has no caller to report to.
        /// </summary>
        ~SyslogListener()
        {
            try
            {
                Close();
            }
            catch { }
        }

        #endregion

        #region properties
        public int UdpPort
        {
            get { return _udpPort; }
            set { _udpPort = value; }
        }
        public string ReceiverAddress
        {
            get { return _receiverAddress; }
            set { _receiverAddress = value; }
        }
       public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
        public bool OverLimit
        {
            get { return _overLimit; }
            set { _overLimit = value; }
        }
        #endregion

        /// <summary>
        /// Throws ApplicationException when the family is neither IPv4 nor IPv6, or the operating
        /// system lacks support for it, so both constructors can throw. The delegate is created
        /// here so every OpenListener overload can start Listen without rebuilding it.
        /// </summary>
        public void Initialize(int udpPort, AddressFamily addressFamily)
        {
            //setup async
            _startListenerDelegate = new StartListenerDelegate(this.Listen);

            _udpPort = udpPort;
            _addressFamily = addressFamily;

            string hostName = Dns.GetHostName();
            string errorMsg = string.Empty;

            //validate the address family and then set the receiver address
            switch (_addressFamily)
            {
                case AddressFamily.InterNetwork:
                    if (Socket.SupportsIPv4)
                    {
                        _addressFamily = addressFamily;
                        _receiverAddress = hostName + "[IPV4:" + udpPort.ToString() + "]";
                    }
                    else
                    {
                        errorMsg = string.Format("This system does not support [{0}].", addressFamily.ToString());
                        Debug.WriteLine(DateTime.Now.ToString("G")+ " :: ERROR : " + errorMsg);
                        throw new ApplicationException(errorMsg);
                    }
                    break;
                case AddressFamily.InterNetworkV6:
                    if (Socket.OSSupportsIPv6)
                    {
                        _addressFamily = addressFamily;
                        _receiverAddress = hostName + "[IPV6:" + udpPort.ToString() + "]";
                    }
                    else
                    {
                        errorMsg = string.Format("This system does not support [{0}].", addressFamily.ToString());
                        Debug.WriteLine(DateTime.Now.ToString("G") + " :: ERROR : " + errorMsg);
                        throw new ApplicationException(errorMsg);
                    }
                    break;
                default:
                        errorMsg = string.Format("This system does not support [{0}].", addressFamily.ToString());
                        Debug.WriteLine(DateTime.Now.ToString("G") + " :: ERROR : " + errorMsg);
                        throw new ApplicationException(errorMsg);
            }

        }

        #region OpenListener
        /// <summary>
        /// The shorter overloads store whatever argument they get into the fields and call the full
        /// overload, so a port or family given here persists for later calls.
        /// </summary>
        public bool OpenListener()
        {
            return OpenListener(_udpPort, _addressFamily);
        }
        public bool OpenListener(int udpPort)
        {
            _udpPort = udpPort;
            return OpenListener(_udpPort, _addressFamily);
        }
        public bool OpenListener(AddressFamily addressFamily)
        {
            _addressFamily = addressFamily;
            return OpenListener(_udpPort, _addressFamily);
        }
        /// <summary>
        /// Returns false rather than throwing when the port cannot be bound, for example when
        /// another process holds it. _cancel and _overLimit are reset so that a listener reopened
        /// after Close starts receiving again.
        /// </summary>
        public bool OpenListener(int udpPort, AddressFamily addressFamily)
        {

            try
            {
                _udpPort = udpPort;
                _addressFamily = addressFamily;
                _cancel = false;
                _overLimit = false;


                // Binding here reports a port conflict to the caller through the return value
                // before any background thread is started.
                _udpClient = new UdpClient(_udpPort, _addressFamily);
               
                //start Listening on a seperate thread
                _startListenerDelegate.BeginInvoke(_udpPort, new AsyncCallback(this.BeginStartListenerResponse), null);
                return true;
            }
            catch (System.Exception ex)
            {
                string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : OpenListener : " +
                                              "Failed to open listener on UDP Port [{0}]" +  Environment.NewLine +
                                              "{1}", _udpPort.ToString(), ex.ToString());
                Debug.WriteLine(errMsg);

                return false;
                
            }
        }
        /// <summary>
        /// Completion callback for the asynchronous Listen call. EndInvoke rethrows any exception
        /// Listen let escape, and it is logged here because nothing else observes the background
        /// thread. It also runs when the loop ends normally after Close.
        /// </summary>
        private void BeginStartListenerResponse(IAsyncResult ar)
        {

            try
            {
                AsyncResult res = (AsyncResult)ar;
                StartListenerDelegate rd = (StartListenerDelegate)res.AsyncDelegate;
                rd.EndInvoke(ar);
            }
            catch (System.Exception ex)
            {
                string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : BeginStartListenerResponse : " + Environment.NewLine +
                              "{0}", ex.ToString());
                Debug.WriteLine(errMsg);
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Sets _cancel before closing, so the exception the blocked Receive raises when its socket
        /// closes is treated as a requested stop and not rethrown. Returns CloseSocket's result, or
        /// false if that throws.
        /// </summary>
        public bool Close()
        {

            _cancel = true;

            try
            {
                return CloseSocket();
            }
            catch (System.Exception ex)
            {
                string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : Close : " +
                                              "Failed to close syslog socket." + Environment.NewLine +
                                              "{0}", ex.ToString());
                Debug.WriteLine(errMsg);

                return false;
            }

        }
        /// <summary>
        /// When no client exists it only returns true, so it can be called more than once.
        /// </summary>
        public bool CloseSocket()
        {
            try
            {
                if (_udpClient != null)
                {
                    _udpClient.Close();
                    _udpClient = null;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // The reference is cleared even on failure, so a later open or close does not
                // reuse a half-closed client.
                if (_udpClient != null) _udpClient = null;

                string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : CloseSocket : " +
                                              "Failed to close syslog socket." + Environment.NewLine +
                                              "{0}", ex.ToString());
                Debug.WriteLine(errMsg);

                return false;
            }
        }
        #endregion

        #region Listen
        /// <summary>
        /// Runs on a thread-pool thread until _cancel is set or a receive fails. CloseSocket first
        /// releases the client OpenListener bound, which frees the port for the new client created
        /// below on the same port and family.
        /// </summary>
        private void Listen( int udpPort)
        {
	    CloseSocket();

            try
            {
                
                IPEndPoint remoteIPEndPoint;
                Byte[] receiveData;
                MemoryStream newStream;

                string errMsg = string.Empty;

                try
                {
                    if (_udpClient != null)
                    {
                        _udpClient.Close();
                        _udpClient = null;
                    }

                    _udpClient = new UdpClient(udpPort, _addressFamily);
                    // Receive overwrites this endpoint with each sender's address and port, so Any
                    // and the port are only initial values. The receive buffer is then enlarged
                    // 125-fold, so a size of 8192 bytes would become 1,024,000, letting bursts
                    // queue while a message is processed.
                    remoteIPEndPoint = new IPEndPoint(IPAddress.Any, udpPort);
				//buffer size change
					_udpClient.Client.ReceiveBufferSize = _udpClient.Client.ReceiveBufferSize * 125;
                    // The flag is only checked between datagrams; a blocked Receive returns only
                    // when data arrives, or when Close closes the client, which throws and lands
                    // in the catch below.
                    while (!_cancel)
                    {

                        // the receive operation is blocking on purpose so control doesn't pass back to the application 
                        // unnecessarily during a read operation.
                        receiveData = _udpClient.Receive(ref remoteIPEndPoint);
						Debug.WriteLine(DateTime.Now.ToString("G") + ": Listen: receive complete");

                        // Each datagram is wrapped in its own stream and fully processed on this
                        // thread before the next Receive, so a slow event handler delays reception
                        // and leaves datagrams waiting in the receive buffer.
                        using (newStream = new MemoryStream(receiveData))
                        {
                            ProcessNotification(remoteIPEndPoint, newStream);
                        }
                    }

                    // Reached only when the loop exits with _cancel already set, so this is the
                    // normal shutdown path.
                    Close();

                }
                catch (System.Exception ex)
                {
                    // When _cancel is false the rethrow ends this thread's work and reaches
                    // EndInvoke in BeginStartListenerResponse; the listener does not restart
                    // itself.
                    errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : Listen : " + Environment.NewLine +
                                            "{0}", ex.ToString());
                    Debug.WriteLine(errMsg);
                    // throw the execption if a client de3cided NOT (cancel) to close corrrectly.
                    if (!_cancel) throw;
                }
            }
            finally
            {
                // Runs on every exit path, including the rethrow, so the port is released before
                // the thread finishes.
                if (_udpClient != null)
                {
                    _udpClient.Close();
                    _udpClient = null;
                }
            }
        }
        #endregion

        #region ProcessNotification
        /// <summary>
        /// do your work here.
        /// </summary>
        /// <param name="fromAgent"></param>
        /// <param name="newStream"></param>
        private void ProcessNotification(IPEndPoint fromAgent, MemoryStream newStream)
        {
            
            Debug.WriteLine(DateTime.Now.ToString("G") + ": ProcessNotification start");
            // Datagrams arriving while OverLimit is set are still read from the socket but
            // discarded, not queued.
            if (_overLimit)
            {
                            Trace.WriteLine(DateTime.Now.ToString("G") + " :: WARNING : ProcessRequest : Collector is too full");
            }
            else
            {
                try
                {
                    // Rewinds the stream before reading; StreamReader decodes the bytes with its
                    // default UTF-8 detection, so bytes that are not valid UTF-8 become
                    // replacement characters.
                    newStream.Position = 0;

                    //Get the data in the memory stream
                    using (StreamReader reader = new StreamReader(newStream))
                    {
                        Debug.WriteLine(DateTime.Now.ToString("G") + ": ProcessNotification using StreamReader");
                        IncomingSyslogMessage syslogMsg = new IncomingSyslogMessage(fromAgent, reader.ReadToEnd());

                        //Process the notification at the syslog xml
                        ProcessRequest(syslogMsg);

                        syslogMsg = null;
                    }

                }
                catch (System.Exception ex)
                {

                    // Failures are logged and swallowed here, so one bad datagram does not stop
                    // Listen's loop.
                    string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : ProcessNotification : " +
                    "Error processing notification:" + Environment.NewLine +
                    "{0}", ex.ToString());
                    Debug.WriteLine(errMsg);
                }
                finally
                {
                    //clean-up the stream
                    if (newStream != null) newStream.Dispose();
                }
            }
        }

    #endregion

        #region ProcessRequest, ParseString, Complete
        /// <summary>
        /// do more work here.
        /// </summary>
        /// <param name="syslogMessage"></param>
        private void ProcessRequest(object syslogMessage)
        {
            // Rejects messages over 1024 characters, messages without a bracketed numeric
            // priority, and messages with fewer than 30 characters after the priority; each
            // rejection is only logged, so no event is raised for it.
            try
            {

                Debug.WriteLine(string.Format(DateTime.Now.ToString("G") + ": ProcessRequest start"));

                IncomingSyslogMessage sysMsg = (IncomingSyslogMessage)syslogMessage;

                Debug.WriteLine(string.Format("Raw Syslog message text:" + Environment.NewLine + "{0}", sysMsg.syslogMessage));

                // Length is measured in decoded characters: a message of exactly 1024 is kept and
                // one of 1025 is discarded.
                int maxLengthAllowed = 1024; //default max length according to syslog rfc3164 spec 

                if (sysMsg.syslogMessage.Length > maxLengthAllowed)
                {
                    Debug.WriteLine(string.Format(DateTime.Now.ToString("G") + " :: WARNING : ProcessRequest : " +
                                                  "Syslog message from [{0}] was discarded because it's length [{1}] was " +
                                                  "greater than {2} bytes.", sysMsg.fromAgent.Address.ToString(), sysMsg.syslogMessage.Length.ToString(),
                                                  maxLengthAllowed.ToString()));
                    return;
                }

                // Splitting on both angle brackets turns "<34>Oct 11 22:14:15 ..." into "", "34"
                // and "Oct 11 22:14:15 ...", so fewer than three parts means no priority field. A
                // later '<' or '>' stays in the third part with the rest of the text.
                string[] arrayFirstSplit = sysMsg.syslogMessage.Split("<>".ToCharArray(), 3);

                if (arrayFirstSplit.Length > 2)
                {
                    //now find out what the facility and severity are.
                    string strLevels = arrayFirstSplit[1];
                    int levels = -1;
                    // A non-numeric priority such as "<ab>" is rejected here; a leading sign is
                    // accepted by int.TryParse.
                    if(!(int.TryParse(strLevels, out levels)))
                    {
                        Debug.WriteLine(string.Format(DateTime.Now.ToString("G") + " :: WARNING : ProcessRequest : " +
                                                  "Incorrect format message:" + Environment.NewLine +
                                                  "\t{0}", sysMsg.syslogMessage));
                        return;
                    }
                    int severityLevel = 0;
                    // The priority is facility times 8 plus severity: "<34>" gives 34 / 8 = 4
                    // remainder 2, so facility 4 (Security1) and severity 2 (Critical); "<165>"
                    // gives 20 and 5, Local4 and Notice.
                    int facility = Math.DivRem(levels, 8, out severityLevel);

                    //now parse out the date of the message
                    string remainingString = arrayFirstSplit[2];

                    string dateString = DateTime.Now.ToString("G");
                    string source = string.Empty;
                    string details = remainingString;
                    
                    // Text after the priority that is shorter than 30 characters is dropped before
                    // a SyslogInfo is built.
                    if (remainingString.Length < 30)
                    {
                        Debug.WriteLine(string.Format(DateTime.Now.ToString("G") + " :: WARNING : ProcessRequest : " +
                                                  "Incorrect format message:" + Environment.NewLine +
                                                  "\t{0}", sysMsg.syslogMessage));
                        return;
                    }

                    SyslogInfo sysInfo = new SyslogInfo();
                    sysInfo.Message = sysMsg.syslogMessage;
                    sysInfo.ReceiverAddress = _receiverAddress;
                    sysInfo.AgentAddress = sysMsg.fromAgent.Address.ToString();
                    // ParseString replaces both the current-time date and the full-text details
                    // set above; when no timestamp pattern matches, it returns the current local
                    // time and the whole remaining text.
                    ParseString(remainingString, out dateString, out details);
                    
                    // The casts do not check range, so a priority above 191 yields a facility with
                    // no named member, which the Facility setter turns into its number as text.
                    sysInfo.Facility = (SyslogInfo.facility)facility;
                    sysInfo.Severity = (SyslogInfo.severity)severityLevel;
                    sysInfo.MessageDate = dateString;
                    // Source is not filled from the message and stays empty.
                    sysInfo.Source = source;
                    sysInfo.Details = details;
                    ProcessRequest_Complete(sysInfo);

                    sysInfo = null;
                    sysMsg = null;
                }
                else
                {
                    Debug.WriteLine(string.Format(DateTime.Now.ToString("G") + " :: WARNING : ProcessRequest : " +
                                                  "Incorrect format message:" + Environment.NewLine + 
                                                  "\t{0}", sysMsg.syslogMessage));
                }
            }
            catch (System.Exception ex)
            {

                // Any exception while parsing is logged here, so Listen keeps receiving.
                string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : ProcessRequest : " +
                "Error processing IncomingSyslogMessage object:" + Environment.NewLine +
                "{0}", ex.ToString());
                Debug.WriteLine(errMsg);
            }
        }

        /// <summary>
        /// Only the first 35 characters are tested, so a timestamp must start near the front. Each
        /// match is then taken from the whole string, and details are taken from the first space at
        /// or after the matched length, so the timestamp is expected to start at index 0.
        /// </summary>
        private void ParseString(string remainingString, out string dateString, out string details)
        {
            Debug.WriteLine(DateTime.Now.ToString("G") + ": ParseString start");
            details = remainingString;
            dateString = DateTime.Now.ToString("G");
            try
            {
                //get the first 35 characters so we don't go through the entire string
                int lengthOfMatchString = 35; //the max length for what we need to match to find the date/timestamp
                if (remainingString.Length < lengthOfMatchString)
                {
                    lengthOfMatchString = remainingString.Length;
                }
                string strMatch = remainingString.Substring(0, lengthOfMatchString).Trim();

                //no formatting options here, we're just testing for patterns
                Regex rxDateTime = new Regex(@"\d{2}/\d{2}/\d{4}\s+\d{2}\:\d{2}\:\d{2}");
                Regex rxDateTimeZone = new Regex(@"\d{4}\s+\w{3}\s+\d{1,2}\s\d{2}\:\d{2}\:\d{2}\sTZ[\-\+]");
                Regex rxCiscoDateTime = new Regex(@"\w{3}\s+\d{1,2}\s\d{2}\:\d{2}\:\d{2}\s\w{3}\s\d{4}\s");
                Regex rxSyslogDate = new Regex(@"\w{3}\s+\d{1,2}\s+\d{2}\:\d{2}\:\d{2}");

                Debug.WriteLine(string.Format(DateTime.Now.ToString("G") + " :: DEBUG : ParseString : Testing remainingString for different " +
                                              "date formats and parsing out details."));

                // Order matters: the broad rxSyslogDate would also match the start of the Cisco
                // form, which adds a zone and year, so the more specific patterns are tried first
                // and the first one to match wins.
                if (rxDateTime.IsMatch(strMatch))
                {
                    Match cm = rxDateTime.Match(remainingString);
                    dateString = cm.ToString();
                    // If no space follows the timestamp, IndexOf returns -1 and Substring throws;
                    // the catch then keeps the matched date, while details stay the whole text.
                    int nextspace = remainingString.IndexOf(" ", dateString.Length);
                    details = remainingString.Substring(nextspace);
                    details = details.Trim();

                }
                else if (rxDateTimeZone.IsMatch(strMatch))
                {
                    // The zone pattern only detects this form. This extraction pattern stops at
                    // the space before "TZ", so searching for a space from its length skips the
                    // zone token and details start after it.
                    Regex rxTemp = new Regex(@"\d{4}\s+\w{3}\s+\d{1,2}\s\d{2}\:\d{2}\:\d{2}\s");
                    Match cm = rxTemp.Match(remainingString);
                    dateString = cm.ToString();
                    int nextspace = remainingString.IndexOf(" ", dateString.Length);
                    details = remainingString.Substring(nextspace);
                    details = details.Trim();

                }
                else if (rxCiscoDateTime.IsMatch(strMatch))
                {
                    Match cm = rxCiscoDateTime.Match(remainingString);
                    dateString = cm.ToString();
                    int nextspace = remainingString.IndexOf(" ", dateString.Length);
                    details = remainingString.Substring(nextspace);
                    details = details.Trim();
                }
                else if (rxSyslogDate.IsMatch(strMatch))
                {
                    // For "Oct 11 22:14:15 host app: text" the match is "Oct 11 22:14:15", its
                    // length of 15 finds the space at index 15, and details become "host app:
                    // text".
                    Match cm = rxSyslogDate.Match(remainingString);
                    dateString = cm.ToString();
                    int nextspace = remainingString.IndexOf(" ", dateString.Length);
                    details = remainingString.Substring(nextspace);
                    details = details.Trim();
                }

            }
            catch (System.Exception ex)
            {

                // The out values keep whatever was assigned before the exception, so the caller
                // still receives a date and details.
                string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : ParseString : " +
               "Error parsing syslog message string:" + Environment.NewLine +
               "Source: {0}" + Environment.NewLine +
               "Message = {1}" + Environment.NewLine +
               "StackTrace:  {2}", ex.Source, ex.Message, ex.StackTrace);
                Debug.WriteLine(errMsg);
            }
        }

        private void ProcessRequest_Complete()
        {
            Debug.WriteLine(DateTime.Now.ToString("G") + ": ProcessRequest_Complete start");
            if (RequestProcessedEvent != null) RequestProcessedEvent(this, null);

        }
        /// <summary>
        /// Copies the SyslogInfo into event arguments, turning the enums into their names, then
        /// raises the event on the listening thread. A handler's exception is logged here, so it
        /// does not reach Listen's loop.
        /// </summary>
        private void ProcessRequest_Complete(SyslogInfo sysInfo)
        {
            Debug.WriteLine(DateTime.Now.ToString("G") + ": ProcessRequest_Complete start");
            //Fire the Event.
            SyslogInfoEventArgs eventArgs = new SyslogInfoEventArgs();
            try
            {
                eventArgs.SyslogMessage = sysInfo.Message;
                eventArgs.AgentAddress = sysInfo.AgentAddress;
                eventArgs.Facility = sysInfo.Facility.ToString();
                eventArgs.Severity = sysInfo.Severity.ToString();
                eventArgs.Acknowledged = sysInfo.Acknowledged;
                eventArgs.Date = sysInfo.MessageDate;
                eventArgs.Source = sysInfo.Source;
                eventArgs.Details = sysInfo.Details;
                eventArgs.ReceiverAddress = sysInfo.ReceiverAddress;

                Debug.WriteLine(DateTime.Now.ToString("G") + ": Fire RequestProcessedEvent");
                if (RequestProcessedEvent != null) RequestProcessedEvent(this, eventArgs);

            }
            catch (System.Exception ex)
            {
                string errMsg = string.Format(DateTime.Now.ToString("G") + " :: ERROR : ProcessRequest_Complete : " +
               "Error firing RequestProcessedEvent event:" + Environment.NewLine +
               "{0}", ex.ToString());
                Debug.WriteLine(errMsg);
            }

            eventArgs = null;
            sysInfo = null;
        }
        #endregion


    }

    /// <summary>
    /// Pairs a datagram's sender endpoint with its decoded text between ProcessNotification and
    /// ProcessRequest; Dispose only drops the endpoint reference.
    /// </summary>
    internal class IncomingSyslogMessage : IDisposable
    {
        public IPEndPoint fromAgent;
        public string syslogMessage;
        public IncomingSyslogMessage(IPEndPoint ipEndPoint, string message)
        {
            fromAgent = ipEndPoint;
            syslogMessage = message;
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            fromAgent = null;
        }

        #endregion
    }
}
