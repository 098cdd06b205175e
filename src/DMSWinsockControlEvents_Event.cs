/*
 * Declares the managed events a caller subscribes to; the ComEventInterface attribute names the
 * source interface and the provider type that turns each add and remove into sink advice.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [ComEventInterface(typeof(DMSWinsockControlEvents), typeof(DMSWinsockControlEvents_EventProvider)), ComVisible(false)]
    public interface DMSWinsockControlEvents_Event
    {
        event DMSWinsockControlEvents_SendCompleteEventHandler SendComplete;
        event DMSWinsockControlEvents_SendProgressEventHandler SendProgress;
        event DMSWinsockControlEvents_CloseEventHandler Close;
        event DMSWinsockControlEvents_ConnectionRequestEventHandler ConnectionRequest;
        event DMSWinsockControlEvents_ConnectEventHandler Connect;
        event DMSWinsockControlEvents_DataArrivalEventHandler DataArrival;
        event DMSWinsockControlEvents_ErrorEventHandler Error;
    }
}
