namespace cylerel
  {
  namespace Files
    {
    /// <summary>
    /// Common results when dealing with files
    /// </summary>
    public enum Result
      {
      /// <summary>
      /// Outcomes of file operations; only Success means the step completed.
      /// </summary>
      FileDoesNotExist,
      CanNotOpenFile,
      CanNotCreateFile,
      WrongFileType,
      UnsupportedFormat,
      HeaderNotRead,
      CanNotReadData,
      NoData,
      /// <summary>
      /// Success is last, so it is not the default value of the enum.
      /// </summary>
      Success
      }
    }
  }
