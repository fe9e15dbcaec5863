/*
 * Names the numeric reply codes an FTP server sends and declares the delegate types for the FTP
 * client's events, each taking a sender and an event-argument type of its own.
 */
using System.Net.Sockets;

namespace Evdador.Network
{
    /// <summary>
    /// Each value is the three-digit reply code itself, so a parsed code can be cast straight to
    /// this enum. By the FTP standard the first digit groups them: 1 preliminary, 2 completed, 3
    /// more input needed, 4 temporary failure, 5 permanent failure. A code not listed here still
    /// casts, but carries no name.
    /// </summary>
    public enum FtpServerResponses
    {
        RestartMarker = 110,
        ServiceReadyAfterTime = 120,
        DataConnectionAlreadyOpen = 125,
        FileStatusOkay = 150,
        CommandOkay = 200,
        CommandSuperfluous = 202,
        SystemStatus = 211,
        DirectoryStatus = 212,
        FileStatus = 213,
        HelpMessage = 214,
        SystemType = 215,
        ConnectionReady = 220,
        ServerClosingConnection = 221,
        ConnectionOpenNoTransfer = 225,
        ClosingDataConnection = 226,
        EnteringPassiveMode = 227,
        LoggedIn = 230,
        FileActionSuccess = 250,
        CurrentDirectoryOrMakeDirectory = 257,
        PasswordNeeded = 331,
        LoginAccountNeeded = 332,
        NeedMoreInformation = 350,
        ServiceUnavailable = 421,
        DataConnectionOpenFailed = 425,
        TransferAborted = 426,
        FileBusy = 450,
        LocalErrorAbort = 451,
        InsufficientStorage = 452,
        InvalidCommand = 500,
        InvalidParameters = 501,
        CommandNotImplemented = 502,
        BadCommandSequence = 503,
        CommandNotImplementedForParameter = 504,
        LoginFailed = 530,
        StoreAccountNeeded = 532,
        FileUnavailable = 550,
        PageTypeUnknown = 551,
        StorageAllocationExceeded = 552,
        InvalidFileName = 553
    }

    /// <summary>
    /// These follow the usual .NET event shape of sender plus arguments, one delegate per client
    /// event so each can carry its own argument type.
    /// </summary>
    public delegate void FtpClientCommandEventHandler(object sender, FtpClientCommandEventArgs e);
    public delegate void FtpClientConnectEventHandler(object sender, FtpClientConnectEventArgs e);
    public delegate void FtpClientDataSentEventHandler(object sender, FtpClientDataSentEventArgs e);
    public delegate void FtpClientDirectoryEventHandler(object sender, FtpClientDirectoryEventArgs e);
    public delegate void FtpClientDisconnectEventHandler(object sender, FtpClientDisconnectEventArgs e);
    public delegate void FtpClientFileActionEventHandler(object sender, FtpClientFileActionEventArgs e);
    public delegate void FtpClientListReceivedEventHandler(object sender, FtpClientListReceivedEventArgs e);
    public delegate void FtpClientLoginEventHandler(object sender, FtpClientLoginEventArgs e);
    public delegate void FtpClientSizeReceivedEventHandler(object sender, FtpClientSizeReceivedEventArgs e);
    public delegate void FtpClientStateChangeEventHandler(object sender, FtpClientStateChangeEventArgs e);
    public delegate void FtpClientUploadCompleteEventHandler(object sender, FtpClientUploadCompleteEventArgs e);
}
