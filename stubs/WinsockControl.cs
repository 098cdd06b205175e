/*
 * Stand-in for the Winsock COM control (not the real control): implements IMSWinsockControl over
 * real TCP sockets and hands out its DMSWinsockControlEvents connection point, so the library's
 * event provider can run here. TCP only; events are raised on the calling or a socket thread.
 */
namespace MSWinsockLib.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;

    public sealed class WinsockControl : IMSWinsockControl, UCOMIConnectionPointContainer
    {
        /// <summary>
        /// GetData's type for a byte array (vbArray + vbByte); any other type reads a string.
        /// </summary>
        public const int vbByteArray = 0x2011;

        /// <summary>
        /// Incoming connections wait here by requestID until a control accepts them.
        /// </summary>
        private static readonly Dictionary<int, Socket> s_Pending = new Dictionary<int, Socket>();
        private static int s_NextRequestID;

        private readonly ConnectionPoint m_Point;
        private readonly List<byte> m_Buffer = new List<byte>();
        private Socket m_Listener;
        private Socket m_Socket;

        public WinsockControl()
        {
            this.m_Point = new ConnectionPoint(this);
        }

        public StateConstants State { get; private set; }

        public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
        {
            if (riid != typeof(DMSWinsockControlEvents).GUID)
            {
                throw new COMException("No such connection point", unchecked((int) 0x80040200));
            }
            // Handed out as a COM object, so the provider can release it with ReleaseComObject.
            IntPtr unknown = Marshal.GetIUnknownForObject(this.m_Point);
            try
            {
                ppCP = (UCOMIConnectionPoint) Marshal.GetTypedObjectForIUnknown(unknown, Type.GetType("System.__ComObject"));
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        public void AboutBox()
        {
            // Prints one line to standard output, where the Winsock control shows its About
            // dialog.
            Console.WriteLine("WinsockControl: stand-in for the Winsock control, TCP on loopback");
        }

        public void Bind(object LocalPort, object LocalIP)
        {
            if (this.State != StateConstants.sckClosed)
            {
                this.RaiseBadState();
                return;
            }
            try
            {
                IPAddress address = Given(LocalIP) ? IPAddress.Parse(Convert.ToString(LocalIP)) : IPAddress.Any;
                this.m_Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                this.m_Listener.Bind(new IPEndPoint(address, Given(LocalPort) ? Convert.ToInt32(LocalPort) : 0));
                this.State = StateConstants.sckOpen;
            }
            catch (SocketException ex)
            {
                this.Fail(ex);
            }
        }

        public void Listen()
        {
            if (this.State != StateConstants.sckClosed && this.State != StateConstants.sckOpen)
            {
                this.RaiseBadState();
                return;
            }
            if (this.m_Listener == null)
            {
                this.Bind(0, null);
            }
            Socket listener = this.m_Listener;
            listener.Listen(16);
            this.State = StateConstants.sckListening;
            this.Start(listener, delegate
            {
                while (true)
                {
                    Socket incoming = listener.Accept();
                    int requestID;
                    lock (s_Pending)
                    {
                        requestID = ++s_NextRequestID;
                        s_Pending[requestID] = incoming;
                    }
                    this.m_Point.Raise(sink => sink.ConnectionRequest(requestID));
                }
            });
        }

        public void Accept(int requestID)
        {
            if (this.State != StateConstants.sckClosed)
            {
                this.RaiseBadState();
                return;
            }
            Socket incoming;
            lock (s_Pending)
            {
                if (s_Pending.TryGetValue(requestID, out incoming))
                {
                    s_Pending.Remove(requestID);
                }
            }
            if (incoming == null)
            {
                this.RaiseError(ErrorConstants.sckInvalidArg, "No pending connection has this requestID");
                return;
            }
            this.Connected(incoming, false);
        }

        public void Connect(object RemoteHost, object RemotePort)
        {
            if (this.State != StateConstants.sckClosed)
            {
                this.RaiseBadState();
                return;
            }
            string host = Convert.ToString(RemoteHost);
            int port = Convert.ToInt32(RemotePort);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.m_Socket = socket;
            this.State = StateConstants.sckConnecting;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    socket.Connect(host, port);
                }
                catch (SocketException ex)
                {
                    socket.Close();
                    this.Fail(ex);
                    return;
                }
                this.Connected(socket, true);
            });
        }

        public void SendData(object data)
        {
            if (this.State != StateConstants.sckConnected)
            {
                this.RaiseBadState();
                return;
            }
            byte[] bytes = data as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(data));
            int sent = 0;
            try
            {
                do
                {
                    int chunk = Math.Min(8192, bytes.Length - sent);
                    sent += this.m_Socket.Send(bytes, sent, chunk, SocketFlags.None);
                    this.m_Point.Raise(sink => sink.SendProgress(sent, bytes.Length - sent));
                }
                while (sent < bytes.Length);
            }
            catch (SocketException ex)
            {
                this.Fail(ex);
                return;
            }
            this.m_Point.Raise(sink => sink.SendComplete());
        }

        public void GetData(ref object data, object type, object maxLen)
        {
            data = this.Read(type, maxLen, true);
        }

        public void PeekData(ref object data, object type, object maxLen)
        {
            data = this.Read(type, maxLen, false);
        }

        public void Close()
        {
            // Forgotten before they close, so their loops end without raising Error or Close.
            Socket listener = this.m_Listener;
            Socket socket = this.m_Socket;
            this.m_Listener = null;
            this.m_Socket = null;
            this.State = StateConstants.sckClosed;
            if (listener != null)
            {
                listener.Close();
            }
            if (socket != null)
            {
                socket.Close();
            }
        }

        private static bool Given(object value)
        {
            return value != null && !(value is Missing);
        }

        private object Read(object type, object maxLen, bool remove)
        {
            byte[] bytes;
            lock (this.m_Buffer)
            {
                int count = Given(maxLen) ? Math.Min(Convert.ToInt32(maxLen), this.m_Buffer.Count) : this.m_Buffer.Count;
                bytes = this.m_Buffer.GetRange(0, count).ToArray();
                if (remove)
                {
                    this.m_Buffer.RemoveRange(0, count);
                }
            }
            if (Given(type) && Convert.ToInt32(type) == vbByteArray)
            {
                return bytes;
            }
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Takes over a connected socket, raises Connect when asked, and buffers what arrives until
        /// the remote side closes.
        /// </summary>
        private void Connected(Socket socket, bool raiseConnect)
        {
            this.m_Socket = socket;
            this.State = StateConstants.sckConnected;
            if (raiseConnect)
            {
                this.m_Point.Raise(sink => sink.Connect());
            }
            this.Start(socket, delegate
            {
                byte[] chunk = new byte[8192];
                int read;
                while ((read = socket.Receive(chunk)) > 0)
                {
                    int total;
                    lock (this.m_Buffer)
                    {
                        this.m_Buffer.AddRange(new ArraySegment<byte>(chunk, 0, read));
                        total = this.m_Buffer.Count;
                    }
                    this.m_Point.Raise(sink => sink.DataArrival(total));
                }
                if (this.m_Socket == socket)
                {
                    this.State = StateConstants.sckClosing;
                    this.m_Point.Raise(sink => sink.Close());
                }
            });
        }

        /// <summary>
        /// Runs a socket loop on a background thread; it ends quietly once Close disposes the
        /// socket under it, and reports any other socket failure as an Error event.
        /// </summary>
        private void Start(Socket socket, ThreadStart loop)
        {
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    loop();
                }
                catch (SocketException ex)
                {
                    if (socket == this.m_Socket || socket == this.m_Listener)
                    {
                        this.Fail(ex);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void Fail(SocketException ex)
        {
            this.State = StateConstants.sckError;
            this.RaiseError((ErrorConstants) ex.SocketErrorCode, ex.Message);
        }

        private void RaiseBadState()
        {
            this.RaiseError(ErrorConstants.sckBadState, "Wrong protocol or connection state for the requested transaction or request");
        }

        /// <summary>
        /// Passes the same Description and CancelDisplay to every sink in turn, then shows the
        /// final description on standard error unless a handler cancelled the display.
        /// </summary>
        private void RaiseError(ErrorConstants number, string description)
        {
            bool cancelDisplay = false;
            this.m_Point.Raise(sink => sink.Error(unchecked((short) number), ref description, (int) number, "WinsockControl", string.Empty, 0, ref cancelDisplay));
            if (!cancelDisplay)
            {
                Console.Error.WriteLine("WinsockControl error {0}: {1}", (int) number, description);
            }
        }
    }
}
