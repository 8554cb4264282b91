using System;

namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// Win32 results that the wrapper tests for.
    /// </summary>
    public enum Win32ErrorCode
    {
        Success = 0,
        MoreData = 234,
        NoMoreItems = 259,
    }

    /// <summary>
    /// Product and feature states; the numbers are the engine's INSTALLSTATE values.
    /// </summary>
    public enum InstallState
    {
        NotUsed = -7,
        BadConfiguration = -6,
        Incomplete = -5,
        SourceAbsent = -4,
        MoreData = -3,
        InvalidArgument = -2,
        Unknown = -1,
        Broken = 0,
        Advertised = 1,
        Removed = 1,
        Absent = 2,
        Local = 3,
        Source = 4,
        Default = 5,
    }

    /// <summary>
    /// The engine's own user interface level; the numbers are its INSTALLUILEVEL values, and the
    /// options above 5 may be OR-ed onto a level.
    /// </summary>
    [Flags]
    public enum InstallUILevel
    {
        NoChange = 0,
        Default = 1,
        None = 2,
        Basic = 3,
        Reduced = 4,
        Full = 5,
        HideCancel = 0x20,
        ProgressOnly = 0x40,
        EndDialog = 0x80,
        SourceResolutionOnly = 0x100,
    }

    /// <summary>
    /// Which messages go to the log; the numbers are the engine's INSTALLLOGMODE bits.
    /// </summary>
    [Flags]
    public enum InstallLogMode
    {
        None = 0,
        FatalExit = 1 << 0,
        Error = 1 << 1,
        Warning = 1 << 2,
        User = 1 << 3,
        Info = 1 << 4,
        ResolveSource = 1 << 6,
        OutOfDiskSpace = 1 << 7,
        ActionStart = 1 << 8,
        ActionData = 1 << 9,
        CommonData = 1 << 11,
        PropertyDump = 1 << 10,
        Property = 1 << 10,
        Verbose = 1 << 12,
        ExtraDebug = 1 << 13,
        LogOnlyOnError = 1 << 14,
    }

    /// <summary>
    /// The icon of a message box request; the numbers are the MB_ICON values.
    /// </summary>
    public enum InstallMessageBoxIcon
    {
        None = 0,
        Error = 0x10,
        Hand = 0x10,
        Stop = 0x10,
        Question = 0x20,
        Exclamation = 0x30,
        Warning = 0x30,
        Asterisk = 0x40,
        Information = 0x40,
    }

    /// <summary>
    /// The answer to a message box request.
    /// </summary>
    public enum InstallMessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }

    /// <summary>
    /// A view's validation error; the numbers are the engine's MSIDBERROR values.
    /// </summary>
    public enum DatabaseError
    {
        InvalidArgument = -3,
        MoreData = -2,
        FunctionError = -1,
        NoError = 0,
        DuplicateKey = 1,
        Required = 2,
        BadLink = 3,
        Overflow = 4,
        Underflow = 5,
        NotInSet = 6,
        BadVersion = 7,
        BadCase = 8,
        BadGuid = 9,
        BadWildcard = 10,
        BadIdentifier = 11,
        BadLanguage = 12,
        BadFileName = 13,
        BadPath = 14,
        BadCondition = 15,
        BadFormatted = 16,
        BadTemplate = 17,
        BadDefaultDirectory = 18,
        BadRegistryPath = 19,
        BadCustomSource = 20,
        BadProperty = 21,
        MissingData = 22,
        BadCategory = 23,
        BadKeyTable = 24,
        BadMaxMinValues = 25,
        BadCabinet = 26,
        BadShortcut = 27,
        StringOverflow = 28,
        BadLocalizeAttribute = 29,
    }

    /// <summary>
    /// How View.Modify changes a record; the numbers are the engine's MSIMODIFY values.
    /// </summary>
    public enum ViewModifyMode
    {
        Seek = -1,
        Refresh = 0,
        Insert = 1,
        Update = 2,
        Assign = 3,
        Replace = 4,
        Merge = 5,
        Delete = 6,
        InsertTemporary = 7,
        Validate = 8,
        ValidateNew = 9,
        ValidateField = 10,
        ValidateDelete = 11,
    }

    /// <summary>
    /// What applying a transform checks; the numbers are the engine's MSITRANSFORM_VALIDATE bits.
    /// </summary>
    [Flags]
    public enum TransformValidate
    {
        None = 0,
        Language = 0x0001,
        Product = 0x0002,
        Platform = 0x0004,
        MajorVersion = 0x0008,
        MinorVersion = 0x0010,
        UpdateVersion = 0x0020,
        NewLessBaseVersion = 0x0040,
        NewLessEqualBaseVersion = 0x0080,
        NewEqualBaseVersion = 0x0100,
        NewGreaterEqualBaseVersion = 0x0200,
        NewGreaterBaseVersion = 0x0400,
        UpgradeCode = 0x0800,
    }

    /// <summary>
    /// The summary information stream's property ids (PID values).
    /// </summary>
    public enum SummaryPropertyId
    {
        CodePage = 1,
        Title = 2,
        Subject = 3,
        Author = 4,
        Keywords = 5,
        Comments = 6,
        Template = 7,
        LastAuthor = 8,
        RevisionNumber = 9,
        LastPrinted = 11,
        CreationTime = 12,
        LastSaveTime = 13,
        PageCount = 14,
        WordCount = 15,
        CharacterCount = 16,
        ApplicationName = 18,
        Security = 19,
    }
}
