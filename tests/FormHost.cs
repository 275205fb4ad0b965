/*
 * Runs the program's entry point on a background STA thread and waits for its main window,
 * optionally first saving the settings that it loads. It then lets tests read private fields, find
 * controls, run code on the form's thread and raise clicks. It can also send UDP syslog datagrams
 * from a chosen loopback address, poll for conditions and compare light images by one pixel.
 * Dispose closes the window and waits for the program to end.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace brariNo.Tests
{
    /// <summary>
    /// Runs brariNo's own Main on an STA thread, as the program starts, and finds its window.
    /// </summary>
    internal sealed class FormHost : IDisposable
    {
        /// <summary>
        /// Reads the program's embedded images, which Shows compares against.
        /// </summary>
        private static readonly ResourceManager Images = new ResourceManager("brariNo.Properties.Resources", typeof(syslog).Assembly);
        private readonly Thread _thread;
        public syslog Form;

        public FormHost(bool freshSettings = true, bool waitForLoad = true)
        {
            if (freshSettings)
                Persist(new lorreVioSettings { EnablePing = true, Interval = 10000, EnableLogging = false, EnableArchive = true });

            MethodInfo main = typeof(syslog).Assembly.EntryPoint;
            // Main runs by reflection on its own thread; the background flag keeps a program that
            // never ends from holding the test process open.
            _thread = new Thread(() => main.Invoke(null, null));
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();

            // The window is found from the test thread by polling the open forms.
            Assert.True(WaitUntil(() => (Form = (syslog)OpenForm(f => f is syslog && !f.IsDisposed)) != null), "the window did not open");
            if (waitForLoad)
            {
                // Invoke runs only once Load has returned and the message loop is turning.
                Do(() => { });
                // The listener rebinds the port on a pool thread after Load.
                Thread.Sleep(500);
            }
        }

        /// <summary>An open window of the program's, read from another thread.</summary>
        public static Form OpenForm(Func<Form, bool> match)
        {
            try
            {
                // ToArray takes a snapshot; if the collection changes during enumeration, the
                // exception becomes null so that WaitUntil tries again.
                return Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(match);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public T Field<T>(string name)
        {
            // An unknown field name makes GetField return null, and the call then throws.
            return (T)typeof(syslog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public T Find<T>(string name) where T : Control
        {
            // Single throws unless exactly one control in the whole tree has this name.
            return (T)Form.Controls.Find(name, true).Single();
        }

        public void Do(Action action)
        {
            // Invoke blocks until the action has run on the form's thread.
            Form.Invoke(action);
        }

        public TResult Ui<TResult>(Func<TResult> func)
        {
            return (TResult)Form.Invoke(func);
        }

        public string ToolTipOf(Control control)
        {
            return Ui(() => Field<ToolTip>("toolTip").GetToolTip(control));
        }

        /// <summary>Raises the control's Click event as a mouse click does, on the form's thread.</summary>
        public void Click(Control control)
        {
            Do(() => RaiseClick(control));
        }

        public static void RaiseClick(Control control)
        {
            // OnClick is protected, so reflection raises the Click event without a real mouse
            // click.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public NetworkVitalsElement Tile(string address)
        {
            // The tile list is read on the form's thread; null means no tile has this key.
            return Ui(() => Field<System.Collections.Generic.List<NetworkVitalsElement>>("_networkVitalsElements").FirstOrDefault(t => t.Key == address));
        }

        /// <summary>Saves the settings that the next start loads.</summary>
        public static void Persist(lorreVioSettings settings, long lastUpdateTime = 0)
        {
            lorreVioPersistedSettings persisted = new lorreVioPersistedSettings();
            persisted.Settings = settings;
            persisted.LastUpdateTime = lastUpdateTime;
            // Written before Main starts, these are the settings that the next start loads.
            persisted.Save();
        }

        public static PictureBox Light(Control tile, string name)
        {
            return (PictureBox)tile.Controls.Find(name, true).Single();
        }

        public static bool Shows(PictureBox box, string image)
        {
            // Only the top-left pixel is compared, so images that share that pixel count as the
            // same.
            return ((Bitmap)box.Image).GetPixel(0, 0) == ((Bitmap)Images.GetObject(image)).GetPixel(0, 0);
        }

        public static void Send(string message, string from = "127.0.0.1", int port = 514)
        {
            // Binding to the given loopback address makes that the datagram's source, and the
            // listener reports it as the agent; port 0 takes any free port.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
            {
                byte[] data = Encoding.ASCII.GetBytes(message);
                udp.Send(data, data.Length, "127.0.0.1", port);
            }
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 50 ms; returns true as soon as the condition holds, or false once the
            // time is up.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            // Closing the main window ends Main's message loop, which lets the thread finish
            // within the join.
            if (!Form.IsDisposed && Form.IsHandleCreated)
                Do(() => Form.Close());
            Assert.True(_thread.Join(20000), "the program did not end");
        }
    }
}
