/*
 * One test per feature of the library, run through the event provider as the example creates it,
 * against stand-in controls on a free loopback port.
 */
namespace MSWinsockLib.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Text;
    using MSWinsockLib;
    using MSWinsockLib.Stubs;
    using static MSWinsockExample.Program;
    using Xunit;

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test starts
    /// with three fresh controls and providers, and Dispose closes them.
    /// </summary>
    public sealed class EventProviderTests : IDisposable
    {
        private readonly WinsockControl server = new WinsockControl();
        private readonly WinsockControl client = new WinsockControl();
        private readonly WinsockControl accepted = new WinsockControl();
        private readonly DMSWinsockControlEvents_Event serverEvents;
        private readonly DMSWinsockControlEvents_Event clientEvents;
        private readonly DMSWinsockControlEvents_Event acceptedEvents;
        private readonly List<string> seen = new List<string>();

        public EventProviderTests()
        {
            this.serverEvents = Provider(this.server);
            this.clientEvents = Provider(this.client);
            this.acceptedEvents = Provider(this.accepted);
            // Every test accepts on the third control, and the client's Connect is recorded in
            // seen, which the Connect helper waits for.
            this.serverEvents.ConnectionRequest += id => this.accepted.Accept(id);
            this.clientEvents.Connect += () => this.Seen("client Connect");
        }

        public void Dispose()
        {
            this.server.Close();
            this.client.Close();
            this.accepted.Close();
        }

        [Fact]
        public void ListenConnectionRequestAndAcceptConnectBothSides()
        {
            this.Connect();
            // The server keeps listening after it has handed off one connection.
            Assert.Equal(StateConstants.sckListening, this.server.State);
            Assert.Contains("client Connect", this.seen);
        }

        [Fact]
        public void RefusedConnectRaisesErrorAndWritesBackDescriptionAndCancelDisplay()
        {
            string description = null;
            bool cancelDisplay = false;
            short number = 0;
            // The first handler rewrites the description and cancels the display, and the second
            // records what it then sees, so the asserts show that ref changes carry from one
            // handler to the next.
            this.clientEvents.Error += (short n, ref string d, int s, string src, string file, int ctx, ref bool cancel) =>
            {
                d = "rewritten";
                cancel = true;
            };
            this.clientEvents.Error += (short n, ref string d, int s, string src, string file, int ctx, ref bool cancel) =>
            {
                number = n;
                description = d;
                cancelDisplay = cancel;
            };
            this.client.Connect("127.0.0.1", UnusedPort());
            // Error arrives on a pool thread; a refused connect gives a nonzero code, so number
            // stays 0 only until then.
            Wait(() => number != 0);
            Assert.Equal((short) ErrorConstants.sckConnectionRefused, number);
            Assert.Equal(
                new[] { (int) SocketError.InProgress, (int) SocketError.AlreadyInProgress, (int) SocketError.NotSocket, (int) SocketError.MessageSize, (int) SocketError.ProtocolNotSupported },
                new[] { (int) ErrorConstants.sckInProgress, (int) ErrorConstants.sckAlreadyComplete, (int) ErrorConstants.sckNotSocket, (int) ErrorConstants.sckMsgTooBig, (int) ErrorConstants.sckPortNotSupported });
            Assert.Equal("rewritten", description);
            Assert.True(cancelDisplay);
        }

        [Fact]
        public void SendDataRaisesSendProgressThenSendComplete()
        {
            this.Connect();
            this.clientEvents.SendProgress += (sent, remaining) => this.Seen("progress " + sent + " " + remaining);
            this.clientEvents.SendComplete += () => this.Seen("complete");
            this.client.SendData(new byte[] { 1, 2, 3 });
            // Entry 0 is the client Connect from setup; three bytes fit in one 8192-byte chunk, so
            // one SendProgress with 3 sent and 0 left precedes SendComplete, both raised on this
            // thread, so no wait is needed.
            Assert.Equal(new[] { "progress 3 0", "complete" }, this.seen.GetRange(1, 2));
        }

        [Fact]
        public void DataArrivalThenPeekDataKeepsAndGetDataRemovesByTypeAndMaxLen()
        {
            this.Connect();
            int total = 0;
            this.acceptedEvents.DataArrival += bytesTotal => total = bytesTotal;
            this.client.SendData("hello world");
            // "hello world" is 11 bytes in UTF-8, so the wait ends once all of it has arrived.
            Wait(() => total == 11);
            object data = null;
            // Type.Missing counts as not given: a string is read and PeekData leaves all 11 bytes;
            // GetData then removes five as bytes, and the last call takes the remaining six.
            this.accepted.PeekData(ref data, Type.Missing, 5);
            Assert.Equal("hello", data);
            this.accepted.GetData(ref data, WinsockControl.vbByteArray, 5);
            Assert.Equal(Encoding.UTF8.GetBytes("hello"), data);
            this.accepted.GetData(ref data, Type.Missing, Type.Missing);
            Assert.Equal(" world", data);
        }

        [Fact]
        public void CloseRaisesCloseOnTheRemoteSideOnly()
        {
            this.Connect();
            this.clientEvents.Close += () => this.Seen("client Close");
            this.acceptedEvents.Close += () => this.Seen("accepted Close");
            this.client.Close();
            Wait(() => this.seen.Contains("accepted Close"));
            Assert.Equal(StateConstants.sckClosed, this.client.State);
            // The side that called Close gets no Close event.
            Assert.DoesNotContain("client Close", this.seen);
        }

        [Fact]
        public void RemovingBeforeAnyAddOrTheLastHandlerLetsTheNextAddStartOverAndRemovingOneOfTwoKeepsTheOther()
        {
            DMSWinsockControlEvents_DataArrivalEventHandler first = total => this.Seen("first " + total);
            DMSWinsockControlEvents_DataArrivalEventHandler second = total => this.Seen("second " + total);
            // Removing before any add does nothing; add then remove leaves no handler; the next
            // add starts over; second is added; removing first leaves only second, so one byte
            // gives "second 1" and never "first 1".
            this.acceptedEvents.DataArrival -= first;
            this.acceptedEvents.DataArrival += first;
            this.acceptedEvents.DataArrival -= first;
            this.acceptedEvents.DataArrival += first;
            this.acceptedEvents.DataArrival += second;
            this.acceptedEvents.DataArrival -= first;
            this.Connect();
            this.client.SendData("x");
            Wait(() => this.seen.Contains("second 1"));
            Assert.DoesNotContain("first 1", this.seen);
        }

        [Fact]
        public void DisposeUnadvisesEverySink()
        {
            this.Connect();
            this.acceptedEvents.DataArrival += total => this.Seen("data");
            this.acceptedEvents.Close += () => this.Seen("close");
            ((IDisposable) this.acceptedEvents).Dispose();
            this.client.SendData("x");
            this.client.Close();
            Wait(() => this.accepted.State == StateConstants.sckClosing);
            Assert.DoesNotContain("data", this.seen);
            Assert.DoesNotContain("close", this.seen);
        }

        private void Connect()
        {
            // Each test takes its own free port, so one test's port cannot get in another's way.
            int port = UnusedPort();
            this.server.Bind(port, "127.0.0.1");
            this.server.Listen();
            this.client.Connect("127.0.0.1", port);
            // seen.Count > 0 also waits for the client's Connect event, which tests reading seen
            // by index rely on.
            Wait(() => this.client.State == StateConstants.sckConnected && this.accepted.State == StateConstants.sckConnected && this.seen.Count > 0);
        }

        private void Seen(string what)
        {
            // Handlers run on socket and pool threads as well as the test thread, so additions are
            // locked.
            lock (this.seen)
            {
                this.seen.Add(what);
            }
        }
    }
}
