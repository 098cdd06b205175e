/*
 * Names the two protocol codes; TCP is 0, the enum's default value.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [Guid("248dd895-bb45-11cf-9abc-0080c7e7b78d")]
    public enum ProtocolConstants
    {
        sckTCPProtocol = 0,
        sckUDPProtocol = 1
    }
}
