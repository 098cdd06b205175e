/*
 * Names the socket states; sckClosed is 0, so an unset state reads as closed.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [Guid("248dd894-bb45-11cf-9abc-0080c7e7b78d")]
    public enum StateConstants
    {
        sckClosed = 0,
        sckClosing = 8,
        sckConnected = 7,
        sckConnecting = 6,
        sckConnectionPending = 3,
        sckError = 9,
        sckHostResolved = 5,
        sckListening = 2,
        sckOpen = 1,
        sckResolvingHost = 4
    }
}
