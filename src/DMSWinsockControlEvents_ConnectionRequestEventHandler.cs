/*
 * Handler type receiving the requestID passed with the ConnectionRequest event.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DMSWinsockControlEvents_ConnectionRequestEventHandler(int requestID);
}
