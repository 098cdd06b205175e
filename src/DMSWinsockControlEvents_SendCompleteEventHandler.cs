/*
 * Handler type the sink helper calls when SendComplete is raised, with no arguments.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DMSWinsockControlEvents_SendCompleteEventHandler();
}
