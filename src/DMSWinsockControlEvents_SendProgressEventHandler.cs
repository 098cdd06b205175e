/*
 * Handler type receiving bytesSent and bytesRemaining from each SendProgress event.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DMSWinsockControlEvents_SendProgressEventHandler(int bytesSent, int bytesRemaining);
}
