/*
 * Handler type the provider stores for the Close event; it takes no arguments.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DMSWinsockControlEvents_CloseEventHandler();
}
