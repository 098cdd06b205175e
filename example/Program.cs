/*
 * Runs every feature of the library against stand-in controls on loopback. It takes the caller's
 * part that the CLR plays on Windows: it finds the event provider from the ComEventInterface
 * attribute and creates it on the control, then subscribes through DMSWinsockControlEvents_Event.
 */
namespace MSWinsockExample
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using MSWinsockLib;
    using MSWinsockLib.Stubs;

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 10101;
            WinsockControl server = new WinsockControl();
            WinsockControl client = new WinsockControl();
            WinsockControl accepted = new WinsockControl();
            Printer serverEvents = new Printer("server", server);
            Printer clientEvents = new Printer("client", client);
            Printer acceptedEvents = new Printer("accepted", accepted);
            // Requested runs on the server's listener thread when a client arrives, so it must be
            // set before Connect below; OnConnectionRequest calls it without a null check.
            serverEvents.Requested = id => accepted.Accept(id);

            server.Bind(port, "127.0.0.1");
            server.Listen();
            Console.WriteLine("server state: {0}", server.State);
            client.Connect("127.0.0.1", port);
            // Connect returns at once and finishes on a pool thread, while the accepted side is
            // set up on the listener thread, so both states are polled before any data is sent.
            Wait(() => client.State == StateConstants.sckConnected && accepted.State == StateConstants.sckConnected);
            Console.WriteLine("client state: {0}, accepted state: {1}", client.State, accepted.State);

            Exchange(client, acceptedEvents, "hello from client", "bytes from client");
            Exchange(accepted, clientEvents, "hello from accepted", "bytes from accepted");

            client.Close();
            // Closing the client ends the accepted control's receive loop, which sets sckClosing
            // and raises Close there; the client that called Close raises no Close of its own.
            Wait(() => accepted.State == StateConstants.sckClosing);
            Console.WriteLine("client closed; accepted state: {0}", accepted.State);

            // UnusedPort gives a port nobody listens on, so this connect is normally refused and
            // the client ends in sckError; it is allowed because Close above left the client in
            // sckClosed.
            client.Connect("127.0.0.1", UnusedPort());
            Wait(() => client.State == StateConstants.sckError);
            client.AboutBox();

            foreach (Printer printer in new[] { serverEvents, clientEvents, acceptedEvents })
            {
                // Handlers are detached through the interface first, then each provider is
                // disposed.
                printer.Remove();
                ((IDisposable) printer.Events).Dispose();
            }
            Console.WriteLine("handlers removed, providers disposed");
            server.Close();
            accepted.Close();
            client.Close();
            return 0;
        }

        /// <summary>
        /// Creates the event provider as the CLR does for a COM object cast to the event interface.
        /// </summary>
        public static DMSWinsockControlEvents_Event Provider(object control)
        {
            // The provider type is read from the attribute at run time because that type is
            // internal to the library.
            ComEventInterfaceAttribute attribute = (ComEventInterfaceAttribute) Attribute.GetCustomAttribute(typeof(DMSWinsockControlEvents_Event), typeof(ComEventInterfaceAttribute));
            // The control is the constructor's only argument; NonPublic lets a non-public
            // constructor be found, and no matching constructor makes CreateInstance throw.
            return (DMSWinsockControlEvents_Event) Activator.CreateInstance(attribute.EventProvider, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { control }, null);
        }

        /// <summary>
        /// Sends one string and one byte[], then reads them back on the other side with PeekData
        /// and GetData.
        /// </summary>
        private static void Exchange(WinsockControl sender, Printer receiver, string text, string bytes)
        {
            sender.SendData(text);
            sender.SendData(Encoding.UTF8.GetBytes(bytes));
            // Characters stand in for bytes, which holds only for ASCII text in UTF-8: 17 + 17 =
            // 34 for the client's strings, 19 + 19 = 38 for the accepted side's.
            int total = text.Length + bytes.Length;
            // Arrived is the buffer's running total, so this waits until both sends have landed,
            // whether they came in one read or two.
            Wait(() => receiver.Arrived == total);
            object data = null;
            // A null type reads a string; peeking the text's length leaves the buffer as it was,
            // so the GetData that follows returns the same text and removes it.
            receiver.Control.PeekData(ref data, null, text.Length);
            Console.WriteLine("{0} peeked \"{1}\"", receiver.Name, data);
            receiver.Control.GetData(ref data, null, text.Length);
            Console.WriteLine("{0} got \"{1}\"", receiver.Name, data);
            // With no maxLen, GetData takes all that is left, which is exactly the byte part.
            receiver.Control.GetData(ref data, WinsockControl.vbByteArray, null);
            Console.WriteLine("{0} got {1} bytes \"{2}\"", receiver.Name, ((byte[]) data).Length, Encoding.UTF8.GetString((byte[]) data));
            receiver.Arrived = 0;
        }

        public static int UnusedPort()
        {
            // Port 0 makes the system pick a free port, and the listener is stopped at once, so
            // nothing listens on the returned port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void Wait(Func<bool> done)
        {
            // Polls at most 500 times, 10 ms apart (about five seconds), then checks once more and
            // throws TimeoutException if the condition still fails.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Thread.Sleep(10);
            }
            if (!done())
            {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Subscribes a handler to each of the seven events and prints each event as it comes.
        /// </summary>
        private sealed class Printer
        {
            public readonly string Name;
            public readonly WinsockControl Control;
            public readonly DMSWinsockControlEvents_Event Events;
            public Action<int> Requested;
            /// <summary>
            /// Written on a socket thread and read by Wait on the main thread, hence volatile.
            /// </summary>
            public volatile int Arrived;

            public Printer(string name, WinsockControl control)
            {
                this.Name = name;
                this.Control = control;
                this.Events = Provider(control);
                this.Events.SendComplete += this.OnSendComplete;
                this.Events.SendProgress += this.OnSendProgress;
                this.Events.Close += this.OnClose;
                this.Events.ConnectionRequest += this.OnConnectionRequest;
                this.Events.Connect += this.OnConnect;
                this.Events.DataArrival += this.OnDataArrival;
                this.Events.Error += this.OnError;
            }

            public void Remove()
            {
                // Delegates made from the same method on the same instance compare equal, so each
                // of these undoes the matching add.
                this.Events.SendComplete -= this.OnSendComplete;
                this.Events.SendProgress -= this.OnSendProgress;
                this.Events.Close -= this.OnClose;
                this.Events.ConnectionRequest -= this.OnConnectionRequest;
                this.Events.Connect -= this.OnConnect;
                this.Events.DataArrival -= this.OnDataArrival;
                this.Events.Error -= this.OnError;
            }

            private void OnSendComplete()
            {
                Console.WriteLine("[{0}] SendComplete", this.Name);
            }

            private void OnSendProgress(int bytesSent, int bytesRemaining)
            {
                Console.WriteLine("[{0}] SendProgress sent={1} remaining={2}", this.Name, bytesSent, bytesRemaining);
            }

            private void OnClose()
            {
                Console.WriteLine("[{0}] Close", this.Name);
            }

            private void OnConnectionRequest(int requestID)
            {
                Console.WriteLine("[{0}] ConnectionRequest requestID={1}", this.Name, requestID);
                // Accepting inside the event hands the waiting socket to the accepted control
                // before the listener loop takes the next connection.
                this.Requested(requestID);
            }

            private void OnConnect()
            {
                Console.WriteLine("[{0}] Connect", this.Name);
            }

            private void OnDataArrival(int bytesTotal)
            {
                Console.WriteLine("[{0}] DataArrival bytesTotal={1}", this.Name, bytesTotal);
                // The buffer total, not this read's size, so Exchange can compare it with the sum
                // of both sends.
                this.Arrived = bytesTotal;
            }

            private void OnError(short Number, ref string Description, int Scode, string Source, string HelpFile, int HelpContext, ref bool CancelDisplay)
            {
                // The code comes as a short, so one above 32767 arrives negative, e.g. 40000 as
                // -25536; the ushort cast restores it before it is shown as ErrorConstants.
                Console.WriteLine("[{0}] Error {1}: {2}", this.Name, (ErrorConstants) (ushort) Number, Description);
                CancelDisplay = true;
            }
        }
    }
}
