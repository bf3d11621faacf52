namespace CommonUnit
{
    /// <summary>
    /// How FrmConvertProgress reads a converter notice.
    /// </summary>
    public enum EvenType
    {
        etProgress,
        etFinished,
        etFileError,
        etMessage
    }

    /// <summary>
    /// A finish notice's LParam: one chapter, or the whole build.
    /// </summary>
    public enum SchedType
    {
        gsFileConvert,
        gsAllConvert
    }

    /// <summary>
    /// The notices CConverter raises through OnProgress and VirtualProgress, by the EvenType that
    /// FrmConvertProgress handles them as.
    /// </summary>
    public static class PostType
    {
        public const int ConvertProgress = (int)EvenType.etProgress;
        public const int VirtualProgress = (int)EvenType.etProgress;
        public const int ConvertFileFinish = (int)EvenType.etFinished;
        public const int ConvertFinish = (int)EvenType.etFileError;
        public const int ConvertFailed = (int)EvenType.etFileError;
        public const int ConvertComplete = (int)EvenType.etMessage;
        public const int ConvertSuccfuly = (int)EvenType.etMessage;
        public const int ConvertCancel = (int)EvenType.etMessage;
    }
}
