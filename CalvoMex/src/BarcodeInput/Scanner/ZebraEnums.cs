/*
 * Numeric codes for the CoreScanner interop and for scanner logging. ZebraScannerManager casts
 * ScannerTypes, ScannerEvents, ScannerOpCodes and CoreScannerStatus to and from the raw integers
 * the API takes and returns, so those values must match the API and must not be renumbered.
 * Several enums repeat the same numbers under other names: ScannerEvents and SCANNER_EVENTS,
 * ScannerCommand and ScannerOpCodes, and ScannerStatus and CoreScannerStatus.
 */
using System;

namespace CalvoMex.BarcodeInput.Scanner
{
    /// <summary>
    /// Backed by short because Open takes the types as a short array; ZebraScannerManager opens
    /// with All.
    /// </summary>
    enum ScannerTypes : short
    {
        All = 1,
        Snapi = 2,
        Ssi = 3,
        Rsm = 4,
        Imaging = 5,
        Ibmhid = 6,
        Nixmodb = 7,
        Hidkb = 8
    }

    /// <summary>
    /// Values are powers of two so events combine with |, for example Barcode | Pnp is 17. The
    /// manager registers only Barcode.
    /// </summary>
    [Flags]
    public enum ScannerEvents
    {
        Barcode = 1,
        Image = 2,
        Video = 4,
        Rmd = 8,
        Pnp = 16,
        Other = 32
    }

    /// <summary>
    /// Same values as ScannerEvents but without [Flags], so a combined value prints as a number
    /// rather than a list of names.
    /// </summary>
    public enum SCANNER_EVENTS
    {
        Barcode = 1,
        Image = 2,
        Video = 4,
        Rmd = 8,
        Pnp = 16,
        Other = 32
    }

    // This enumeration defines the commands to scanner.
    enum ScannerCommand
    {
        /// <summary>
        /// Numbers are grouped by area: the 1000s for the API, the 1500s for claiming, the 2000s
        /// for device control, 3000 to 4000 for capture, and the 5000s for attributes.
        /// </summary>
        GetVersion = 1000,
        RegisterEvents = 1001,
        UnregisterEvents = 1002,
        ClaimDevice = 1500,
        ReleaseDevice = 1501,
        AbortMacroPdf = 2000,
        ArborUpdateFirmware = 2001,
        DeviceAimOff = 2002,
        DeviceAimOn = 2003,
        FlushMacroPdf = 2005,
        GetAllParamters = 2006,
        GetParameters = 2007,
        DeviceGetScannerCapabilities = 2008,
        DeviceLedOff = 2009,
        DeviceLedOn = 2010,
        DevicePullTrigger = 2011,
        DeviceReleaseTrigger = 2012,
        DeviceScanDisable = 2013,
        DeviceScanEnable = 2014,
        SetParamterDefaults = 2015,
        DeviceSetParameters = 2016,
        SetParameterPersistance = 2017,
        DeviceBeepControl = 2018,
        RebootScanner = 2019,
        DeviceCaptureImage = 3000,
        AborImageTransfer = 3001,
        DeviceCaptureBarcode = 3500,
        DeviceCaptureVideo = 4000,
        GetAllAttributes = 5000,
        GetAttribute = 5001,
        GetNextAttribute = 5002,
        SetAttribute = 5004,
        StoreAttribute = 5005
    }

    enum Application
    {
        Handle = 0
    }

    // This enumeration defines the type of barcode symbology.
    enum BarcodeDataType
    {
        /// <summary>
        /// Values run from 1 to 17 in declaration order with no gaps, so 0 has no name.
        /// </summary>
        Code39 = 1,
        Codabar = 2,
        Code128 = 3,
        Discrete2Of5 = 4,
        Iata = 5,
        Interleaved2Of5 = 6,
        Code93 = 7,
        Upca = 8,
        Upce0 = 9,
        Ean8 = 10,
        Ean13 = 11,
        Code11 = 12,
        Code49 = 13,
        Msi = 14,
        Ean128 = 15,
        Upce1 = 16,
        Pdf417 = 17
    }

    /// <summary>
    /// Ordered from least to most severe; Debug is the default level in ZebraScannerLogging.Log.
    /// </summary>
    public enum ScannerLogType { Debug, Info, Warning, Error, Fatal }

    /// <summary>
    /// Superset of ScannerCommand that uses the same numbers for the entries they share;
    /// ExecCommand receives these values as int.
    /// </summary>
    public enum ScannerOpCodes
    {
        GetVersion = 1000,
        RegisterForEvents = 1001,
        UnregisterForEvents = 1002,
        ClaimDevice = 1500,
        ReleaseDevice = 1501,
        AbortMacropdf = 2000,
        AbortUpdateFirmware = 2001,
        AimOff = 2002,
        AimOn = 2003,
        FlushMacropdf = 2005,
        DevicePullTrigger = 2011,
        DeviceReleaseTrigger = 2012,
        ScanDisable = 2013,
        ScanEnable = 2014,
        SetParameterDefaults = 2015,
        DeviceSetParameters = 2016,
        SetParameterPersistance = 2017,
        RebootScanner = 2019,
        DeviceCaptureImage = 3000,
        DeviceCaptureBarcode = 3500,
        DeviceCaptureVideo = 4000,
        AttrGetall = 5000,
        AttrGet = 5001,
        AttrGetnext = 5002,
        AttrSet = 5004,
        AttrStore = 5005,
        GetDeviceTopology = 5006,
        StartNewFirmware = 5014,
        UpdateFirmware = 5016,
        UpdateFirmwareFromPlugin = 5017,
        UpdateDecodeTone = 5050,
        EraseDecodeTone = 5051,
        SetAction = 6000,
        DeviceSetSerialPortSettings = 6101,
        DeviceSwitchHostMode = 6200,
        KeyboardEmulatorEnable = 6300,
        KeyboardEmulatorSetLocale = 6301,
        KeyboardEmulatorGetConfig = 6302,
        ConfigureDadf = 6400,
        ResetDadf = 6401,
        ScaleReadWeight = 7000,
        ScaleZeroScale = 7002,
        ScaleSystemReset = 7015
    };

    /// <summary>
    /// Matches CoreScannerStatus for 0 to 118 and adds codes from 200 upward.
    /// </summary>
    enum ScannerStatus
    {
        Success = 0,
        Locked = 10,
        InvalidAppHandle = 100,
        CommLibUnavailable = 101,
        NullBufferPointer = 102,
        InvalidBufferPointer = 103,
        IncorrectBufferSize = 104,
        DuplicateTypes = 105,
        IncorrectNumberOfTypes = 106,
        InvalidArg = 107,
        InvalidScannerId = 108,
        IncorrectNumberOfEvents = 109,
        DuplicateEventId = 110,
        InvalidEventId = 111,
        DeviceUnavailable = 112,
        InvalidOpcode = 113,
        InvalidType = 114,
        AsyncNotSupported = 115,
        OpcodeNotSupported = 116,
        OperationFailed = 117,
        RequestFailed = 118,
        AlreadyOpened = 200,
        AlreadyClosed = 201,
        Closed = 202,
        InvalidXml = 300,
        XmlReaderNotCreated = 301,
        XmlReaderInputNotSet = 302,
        XmlPropertyNotSet = 303,
        XmlWriterNotCreated = 304,
        XmlWriterOutputNotSet = 305,
        XmlWriterProprtyNotSet = 306,
        XmlElementCantRead = 307,
        XmlInvalidArg = 308,
        XmlWriteFail = 309,
        XmlInXmlLengthExceeded = 310,
        XmlExceedBufferLength = 311,
        NullPointer = 400,
        DuplicateClient = 401,
        FirmwareInvalidDatFile = 500,
        FirmwareUpdateFailedInScanner = 501,
        FirmwareReadFailedDatFile = 502,
        FirmwareUpdateInProgress = 503,
        FirmwareUpdateAlreadyAborted = 504,
        FirmwareUpdateAborted = 505,
        FirmwareScannerDetached = 506,
        FirmwareSwCampResident = 600
    };

    /// <summary>
    /// OpenApi narrows the API's int status to short before casting it here. A code with no name,
    /// such as 300, still converts, and ToString prints "300".
    /// </summary>
    public enum CoreScannerStatus : short
    {
        Success = 0,
        StatusLocked = 10,

        ErrorInvalidApphandle = 100,
        ErrorCommlibUnavailable = 101,
        ErrorNullBufferPointer = 102,
        ErrorInvalidBufferPointer = 103,
        ErrorIncorrectBufferSize = 104,

        ErrorDuplicateTypes = 105,
        ErrorIncorrectNumberOfTypes = 106,
        ErrorInvalidArg = 107,
        ErrorScannerid = 108,
        ErrorIncorrectNumberOfEvents = 109,
        ErrorDuplicateEventid = 110,
        ErrorInvalidEventid = 111,
        ErrorDeviceUnavailable = 112,
        ErrorInvalidOpcode = 113,
        ErrorInvalidType = 114,
        ErrorAsyncNotSupported = 115,
        ErrorOpcodeNotSupported = 116,
        ErrorOperationFailed = 117,
        ErrorRequestFailed = 118,
        ErrorOperationNotSupportedForAuxiliaryScanners = 119,
        ErrorDeviceBusy = 120
    };

    /// <summary>
    /// Backed by short, like ScannerTypes and CoreScannerStatus; only the value 1 is named.
    /// </summary>
    enum BarcodeEventType : short
    {
        ScannerDecodeGood = 1
    }

    /// <summary>
    /// There are no explicit values, so CordlessImager is 0 and BluetoothImager is 3 by declaration
    /// order.
    /// </summary>
    public enum DeviceClass
    {
        CordlessImager,
        CordlessBase,
        Cradle,
        BluetoothImager
    }
}
