/*
 * Handler type receiving the bytesTotal value from each DataArrival event.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DMSWinsockControlEvents_DataArrivalEventHandler(int bytesTotal);
}
