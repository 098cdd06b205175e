/*
 * Receives the control's event calls as a COM sink and forwards each one to the managed delegate
 * in the matching field, doing nothing when that field is null. The event provider creates one
 * helper per subscribed handler and sets only one delegate field on it. It also records the cookie
 * from Advise so that this helper alone can be disconnected later.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so COM reaches these methods only
    /// through the implemented DMSWinsockControlEvents interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DMSWinsockControlEvents_SinkHelper : DMSWinsockControlEvents
    {
        public DMSWinsockControlEvents_SendCompleteEventHandler m_SendCompleteDelegate;
        public DMSWinsockControlEvents_SendProgressEventHandler m_SendProgressDelegate;
        public DMSWinsockControlEvents_CloseEventHandler m_CloseDelegate;
        public DMSWinsockControlEvents_ConnectionRequestEventHandler m_ConnectionRequestDelegate;
        public DMSWinsockControlEvents_ConnectEventHandler m_ConnectDelegate;
        public DMSWinsockControlEvents_DataArrivalEventHandler m_DataArrivalDelegate;
        public DMSWinsockControlEvents_ErrorEventHandler m_ErrorDelegate;
        /// <summary>
        /// Holds the cookie returned by Advise; the provider passes it to Unadvise when it removes
        /// this helper's handler.
        /// </summary>
        public int m_dwCookie;

        public void SendComplete()
        {
            if (this.m_SendCompleteDelegate != null)
            {
                this.m_SendCompleteDelegate();
            }
        }

        public void SendProgress(int bytesSent, int bytesRemaining)
        {
            if (this.m_SendProgressDelegate != null)
            {
                this.m_SendProgressDelegate(bytesSent, bytesRemaining);
            }
        }

        public void Close()
        {
            if (this.m_CloseDelegate != null)
            {
                this.m_CloseDelegate();
            }
        }

        public void ConnectionRequest(int requestID)
        {
            if (this.m_ConnectionRequestDelegate != null)
            {
                this.m_ConnectionRequestDelegate(requestID);
            }
        }

        public void Connect()
        {
            if (this.m_ConnectDelegate != null)
            {
                this.m_ConnectDelegate();
            }
        }

        public void DataArrival(int bytesTotal)
        {
            if (this.m_DataArrivalDelegate != null)
            {
                this.m_DataArrivalDelegate(bytesTotal);
            }
        }

        /// <summary>
        /// Description and CancelDisplay are passed by ref, so a handler's changes to them are
        /// written back to the caller.
        /// </summary>
        public void Error(short Number, ref string Description, int Scode, string Source, string HelpFile, int HelpContext, ref bool CancelDisplay)
        {
            if (this.m_ErrorDelegate != null)
            {
                this.m_ErrorDelegate(Number, ref Description, Scode, Source, HelpFile, HelpContext, ref CancelDisplay);
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as the event provider, can create helpers.
        /// </summary>
        internal DMSWinsockControlEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_SendCompleteDelegate = null;
            this.m_SendProgressDelegate = null;
            this.m_CloseDelegate = null;
            this.m_ConnectionRequestDelegate = null;
            this.m_ConnectDelegate = null;
            this.m_DataArrivalDelegate = null;
            this.m_ErrorDelegate = null;
        }
    }
}
