/*
 * The event provider's interface events, each forwarding to its add_ and remove_ method, and the
 * teardown that Dispose runs.
 */
namespace MSWinsockLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    internal sealed partial class DMSWinsockControlEvents_EventProvider
    {
        /// <summary>
        /// Each of the seven explicit events forwards to the matching add_ or remove_ method of
        /// this class, so callers reach them only through DMSWinsockControlEvents_Event.
        /// </summary>
        event DMSWinsockControlEvents_SendCompleteEventHandler DMSWinsockControlEvents_Event.SendComplete
        {
            add { this.add_SendComplete(value); }
            remove { this.remove_SendComplete(value); }
        }

        event DMSWinsockControlEvents_SendProgressEventHandler DMSWinsockControlEvents_Event.SendProgress
        {
            add { this.add_SendProgress(value); }
            remove { this.remove_SendProgress(value); }
        }

        event DMSWinsockControlEvents_CloseEventHandler DMSWinsockControlEvents_Event.Close
        {
            add { this.add_Close(value); }
            remove { this.remove_Close(value); }
        }

        event DMSWinsockControlEvents_ConnectionRequestEventHandler DMSWinsockControlEvents_Event.ConnectionRequest
        {
            add { this.add_ConnectionRequest(value); }
            remove { this.remove_ConnectionRequest(value); }
        }

        event DMSWinsockControlEvents_ConnectEventHandler DMSWinsockControlEvents_Event.Connect
        {
            add { this.add_Connect(value); }
            remove { this.remove_Connect(value); }
        }

        event DMSWinsockControlEvents_DataArrivalEventHandler DMSWinsockControlEvents_Event.DataArrival
        {
            add { this.add_DataArrival(value); }
            remove { this.remove_DataArrival(value); }
        }

        event DMSWinsockControlEvents_ErrorEventHandler DMSWinsockControlEvents_Event.Error
        {
            add { this.add_Error(value); }
            remove { this.remove_Error(value); }
        }

        /// <summary>
        /// Under the same lock as add_ and remove_, unadvises every helper still listed and
        /// releases the connection point; a failure during teardown is swallowed.
        /// </summary>
        public void Finalize()
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint != null)
                {
                    // Each listed helper is unadvised by the cookie it received when its handler
                    // was added.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        DMSWinsockControlEvents_SinkHelper helper = (DMSWinsockControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        // If Unadvise throws, the loop stops, the exception is swallowed below and
                        // both fields keep their values.
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    // ReleaseComObject needs a COM object; both fields are then nulled, so a
                    // second call finds no connection point and does nothing.
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Exit sits in finally so the lock is released even when teardown fails.
                Monitor.Exit(this);
            }
        }
    }
}
