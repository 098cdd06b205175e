/*
 * Handler type the sink helper calls, with no arguments, when Connect is raised.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DMSWinsockControlEvents_ConnectEventHandler();
}
