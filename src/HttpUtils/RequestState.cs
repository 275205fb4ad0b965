using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace brariNo.HttpUtils
{
    /// <summary>
    /// This class stores the State of the request.
    /// </summary>
    public class RequestState
    {
        /// <summary>
        /// Holds one asynchronous web request and its response stream. The 1024-byte read buffer is
        /// allocated once in the constructor, so each read fills at most 1024 bytes.
        /// </summary>
        private const int BUFFER_SIZE = 1024;
        public StringBuilder requestData;
        public byte[] BufferRead;
        public HttpWebRequest request;
        public HttpWebResponse response;
        public Stream streamResponse;

        public RequestState()
        {
            BufferRead = new byte[BUFFER_SIZE];
            requestData = new StringBuilder("");
            request = null;
            streamResponse = null;
        }
    }
    
    public class HttpWebRequest_BeginGetResponse
    {
         // Flag set when data is ready.
        public static ManualResetEvent allDone = new ManualResetEvent(false);
        public static int BUFFER_SIZE = 1024;
        /// <summary>
        ///  Abort the request if the timer fires.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="timedOut"></param>
        public static void TimeoutCallback(object state, bool timedOut)
        {
            // Matches the thread pool's registered-wait callback signature. The state must be the
            // HttpWebRequest itself; anything else is ignored. Aborting makes the pending response
            // call finish with a WebException.
            if (timedOut)
            {
                HttpWebRequest request = state as HttpWebRequest;
                if (request != null)
                {
                    request.Abort();
                }
            }
        }

        /// <summary>
        /// 120 * 1000 = 120000 ms.
        /// </summary>
        public static int DefaultTimeout = 120 * 1000; // 2 minute timeout

    }
}
