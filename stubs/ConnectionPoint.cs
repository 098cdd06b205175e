/*
 * Stand-in for the COM control's connection point (not the real control): keeps each advised
 * DMSWinsockControlEvents sink under its own cookie and raises every event to all of them.
 */
namespace MSWinsockLib.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public sealed class ConnectionPoint : UCOMIConnectionPoint
    {
        private readonly UCOMIConnectionPointContainer m_Container;
        private readonly Dictionary<int, DMSWinsockControlEvents> m_Sinks = new Dictionary<int, DMSWinsockControlEvents>();
        private int m_NextCookie;

        public ConnectionPoint(UCOMIConnectionPointContainer container)
        {
            this.m_Container = container;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (this.m_Sinks)
            {
                pdwCookie = ++this.m_NextCookie;
                this.m_Sinks[pdwCookie] = (DMSWinsockControlEvents) pUnkSink;
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (this.m_Sinks)
            {
                this.m_Sinks.Remove(dwCookie);
            }
        }

        /// <summary>
        /// Calls the action on a snapshot of the sinks, so a handler may add or remove handlers.
        /// </summary>
        public void Raise(Action<DMSWinsockControlEvents> call)
        {
            List<DMSWinsockControlEvents> sinks;
            lock (this.m_Sinks)
            {
                sinks = new List<DMSWinsockControlEvents>(this.m_Sinks.Values);
            }
            foreach (DMSWinsockControlEvents sink in sinks)
            {
                call(sink);
            }
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(DMSWinsockControlEvents).GUID;
        }

        public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC)
        {
            ppCPC = this.m_Container;
        }

        public void EnumConnections(out UCOMIEnumConnections ppEnum)
        {
            throw new NotImplementedException();
        }
    }
}
