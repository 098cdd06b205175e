/*
 * Gives names to the control's numeric error codes.
 */
namespace MSWinsockLib
{
    using System.Runtime.InteropServices;

    [Guid("248dd891-bb45-11cf-9abc-0080c7e7b78d")]
    public enum ErrorConstants
    {
        sckAddressInUse = 0x2740,
        sckAddressNotAvailable = 0x2741,
        sckAlreadyComplete = 0x2735,
        sckAlreadyConnected = 0x2748,
        sckBadState = 0x9c46,
        sckConnectAborted = 0x2745,
        sckConnectionRefused = 0x274d,
        sckConnectionReset = 0x2746,
        sckHostNotFound = 0x2af9,
        sckHostNotFoundTryAgain = 0x2afa,
        sckInProgress = 0x2734,
        sckInvalidArg = 0x9c4e,
        sckInvalidArgument = 0x271e,
        sckInvalidOp = 0x9c54,
        sckInvalidPropertyValue = 380,
        sckMsgTooBig = 0x2738,
        sckNetReset = 0x2744,
        sckNetworkSubsystemFailed = 0x2742,
        sckNetworkUnreachable = 0x2743,
        sckNoBufferSpace = 0x2747,
        sckNoData = 0x2afc,
        sckNonRecoverableError = 0x2afb,
        sckNotConnected = 0x2749,
        sckNotInitialized = 0x276d,
        sckNotSocket = 0x2736,
        sckOpCanceled = 0x2714,
        sckOutOfMemory = 7,
        sckOutOfRange = 0x9c55,
        sckPortNotSupported = 0x273b,
        sckSetNotSupported = 0x17f,
        sckSocketShutdown = 0x274a,
        sckSuccess = 0x9c51,
        sckTimedout = 0x274c,
        sckUnsupported = 0x9c52,
        sckWouldBlock = 0x2733,
        sckWrongProtocol = 0x9c5a,
        sckGetNotSupported = 0x18a
    }
}
