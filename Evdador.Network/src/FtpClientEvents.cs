/*
 * Event argument types that carry the outcome of FTP operations to subscribers.
 * FtpClientStateChangeEventArgs stores a reply code with its response text and sorts the code by
 * its first two digits into a major and a minor category, which Succeeded and Failed then read.
 * The derived classes either pass raw codes to the base constructor or copy an existing instance
 * through the copy constructor, then add their own data such as a file name, directory, listing or
 * login flag. The remaining classes do not derive from it and hold plain values. Every field is
 * set only in a constructor, so an instance never changes after it is built.
 */
using System;
using System.Collections.Generic;
using static Evdador.Network.FtpListParser;

namespace Evdador.Network
{
  public class FtpClientStateChangeEventArgs : EventArgs
  {
    //Class security: Ok, primitive value objects and no permission demands.

    #region Private data.
    private int m_prevOpCode;
    /// <summary>
    /// Reply code of the current response, kept as given; the categories below are derived from it.
    /// </summary>
    private int m_opCode;
    private string m_prevResponse;
    private string m_response;
    private ResponseMajorCategory m_majorCategory;
    private ResponseMinorCategory m_minorCategory;
    #endregion

    #region Public data.
    public int PreviousOpCode
    {
      get { return m_prevOpCode;}
    }
    public int OpCode
    {
      get { return m_opCode; }
    }
    public string PreviousResponse
    {
      get { return m_prevResponse; }
    }
    public string Response
    {
      get { return m_response; }
    }
    public ResponseMajorCategory MajorCategory
    {
      get { return m_majorCategory; }
    }
    public ResponseMinorCategory MinorCategory
    {
      get { return m_minorCategory; }
    }
    /// <summary>
    /// True when the code's first digit is 1, 2 or 3. Because the main constructor always sets one
    /// of the five categories or throws, Succeeded and Failed are then exact opposites. When the
    /// copy constructor receives null, the major category stays 0, which matches no member, so both
    /// are false.
    /// </summary>
    public bool Succeeded
    {
      get
      {
        return m_majorCategory == ResponseMajorCategory.PositivePreliminary
                || m_majorCategory == ResponseMajorCategory.PositiveCompletion
                || m_majorCategory == ResponseMajorCategory.PositiveIntermediate;
      }
    }
    public bool Failed
    {
      get
      {
        return m_majorCategory == ResponseMajorCategory.TransientNegativeCompletion
                || m_majorCategory == ResponseMajorCategory.PermanentNegativeCompletion;
      }
    }

    #endregion

    #region Public enumerations.
    /// <summary>
    /// Each member's value equals the first digit of the reply code that selects it, so 4 maps to
    /// TransientNegativeCompletion.
    /// </summary>
    public enum ResponseMajorCategory
    {
      PositivePreliminary=1,
      PositiveCompletion=2,
      PositiveIntermediate=3,
      TransientNegativeCompletion=4,
      PermanentNegativeCompletion=5
    }
    /// <summary>
    /// Each member's value equals the second digit of the reply code that selects it.
    /// </summary>
    public enum ResponseMinorCategory
    {
      Syntax=0,
      Information=1,
      Connections=2,
      AuthAccounting=3,
      Unspecified=4,
      FileSystem=5
    }
    #endregion

    #region Constructor.
    public FtpClientStateChangeEventArgs(int prevOpCode, int opCode, string prevResponse, string response)
    {
      m_prevOpCode = prevOpCode;
      m_opCode = opCode;
      m_prevResponse = prevResponse;
      m_response = response;
      
      // The code is read as decimal text, and only its first two characters are examined; the
      // third digit is ignored. Example: 550 gives "550", so '5' selects
      // PermanentNegativeCompletion and '5' selects FileSystem. Likewise 331 gives
      // PositiveIntermediate and AuthAccounting.
      string codeAsString = opCode.ToString();
      char firstDigit = codeAsString[0];
      // A first character outside '1' to '5' throws ArgumentException. This covers negative codes,
      // whose text starts with '-', and codes such as 99 or 600.
      switch (firstDigit)
      {
        case '1': m_majorCategory = ResponseMajorCategory.PositivePreliminary;
          break;
        case '2': m_majorCategory = ResponseMajorCategory.PositiveCompletion;
          break;
        case '3': m_majorCategory = ResponseMajorCategory.PositiveIntermediate;
          break;
        case '4': m_majorCategory = ResponseMajorCategory.TransientNegativeCompletion;
          break;
        case '5': m_majorCategory = ResponseMajorCategory.PermanentNegativeCompletion;
          break;
        default:
          throw new ArgumentException("Argument has invalid value '"+codeAsString+"'.", "opCode");
      }
      // Runs only after the major category is set. A second digit from '6' to '9' still throws, so
      // 260 is rejected even though its first digit is valid.
      char secondDigit = codeAsString[1];
      switch (secondDigit)
      {
        case '0': m_minorCategory = ResponseMinorCategory.Syntax;
          break;
        case '1': m_minorCategory = ResponseMinorCategory.Information;
          break;
        case '2': m_minorCategory = ResponseMinorCategory.Connections;
          break;
        case '3': m_minorCategory = ResponseMinorCategory.AuthAccounting;
          break;
        case '4': m_minorCategory = ResponseMinorCategory.Unspecified;
          break;
        case '5': m_minorCategory = ResponseMinorCategory.FileSystem;
          break;
        default:
          throw new ArgumentException("Argument has invalid value '"+codeAsString+"'.", "opCode");
      }
    }
    /// <summary>
    /// Copies the stored categories directly instead of parsing the code again. A null argument
    /// leaves every field at its default: zero codes and null responses.
    /// </summary>
    public FtpClientStateChangeEventArgs(FtpClientStateChangeEventArgs e) 
    {
      if(e != null)
      {
        m_prevOpCode = e.m_prevOpCode;
        m_opCode = e.m_opCode;
        m_prevResponse = e.m_prevResponse;
        m_response = e.m_response;
        m_majorCategory = e.m_majorCategory;
        m_minorCategory = e.m_minorCategory;
      }
    }
    #endregion
  }
  public class FtpClientLoginEventArgs : FtpClientStateChangeEventArgs
  {
    /// <summary>
    /// Set by the caller and independent of the reply code, so LoginSuccess and Succeeded can
    /// disagree.
    /// </summary>
    private bool m_loginSuccess;
    public bool LoginSuccess
    {
      get{return m_loginSuccess;}
    }
    public FtpClientLoginEventArgs(bool loginSuccess, int prevOpCode, int opCode, string prevResponse, string response) 
    : base(prevOpCode, opCode, prevResponse, response)
    {
      m_loginSuccess = loginSuccess;
    }
    public FtpClientLoginEventArgs(bool loginSuccess, FtpClientStateChangeEventArgs e) 
    : base(e)
    {
      m_loginSuccess = loginSuccess;
    }
  }
  public class FtpClientCommandEventArgs : FtpClientStateChangeEventArgs
  {
    public FtpClientCommandEventArgs(int prevOpCode, int opCode, string prevResponse, string response) 
    : base(prevOpCode, opCode, prevResponse, response)
    {
    }
    public FtpClientCommandEventArgs(FtpClientStateChangeEventArgs e) 
    : base(e)
    {
    }
  }
  public class FtpClientFileActionEventArgs : FtpClientStateChangeEventArgs
  {
    private string m_filename;
    public string FileName
    {
      get{return m_filename;}
    }
    /// <summary>
    /// The file name is stored without any check and may be null.
    /// </summary>
    public FtpClientFileActionEventArgs(string filename, int prevOpCode, int opCode, string prevResponse, string response) 
    : base(prevOpCode, opCode, prevResponse, response)
    {
      m_filename = filename;
    }
    public FtpClientFileActionEventArgs(string filename, FtpClientStateChangeEventArgs e) 
    : base(e)
    {
      m_filename = filename;
    }
  }
  public class FtpClientDirectoryEventArgs : FtpClientStateChangeEventArgs
  {
    #region Private data.
    private string m_directoryName;
    private DirectoryStatus m_status;
    #endregion

    #region Public data.
    public string DirectoryName
    {
      get { return m_directoryName; }
    }
    public DirectoryStatus Status
    {
      get { return m_status; }
    }
    #endregion
    #region Public enumerations.
    public enum DirectoryStatus
    {
      Unspecified=0,
      Created=1,
      Removed=2,
      WorkingDirectory=3
    }
    #endregion
    #region Constructors.
    /// <summary>
    /// The base copy runs before the name check, so a null e still reaches the check. A null or
    /// empty name throws, which means DirectoryName is never empty on a constructed instance.
    /// </summary>
    public FtpClientDirectoryEventArgs(string directoryName, DirectoryStatus status, FtpClientStateChangeEventArgs e)
      : base(e)
    {
      if (string.IsNullOrEmpty(directoryName))
      {
        throw new ArgumentException("directoryName");
      }

      m_directoryName = directoryName;
      m_status = status;
    }
    #endregion
  }
  /// <summary>
  /// Does not derive from EventArgs or from the state-change class, so it carries no reply code,
  /// only the flag and message supplied.
  /// </summary>
  public class FtpClientDisconnectEventArgs
  {
    #region Private data.
    private bool m_planned;
    private string m_message;
    #endregion

    #region Public data.
    public bool Planned
    {
      get { return m_planned; }
    }
    public string Message
    {
      get { return m_message ;}
    }
    #endregion

    #region Constructores.
    public FtpClientDisconnectEventArgs(bool planned, string message)
    {
      m_planned = planned;
      m_message = message;
    }
    #endregion
  }
  public class FtpClientDataSentEventArgs
  {
    #region Private data.
    /// <summary>
    /// Stored as given; nothing here ties DataSent to BufferSize or limits either one.
    /// </summary>
    private int m_dataSent;
    private int m_bufferSize;
    #endregion

    #region Public data.
    public int DataSent
    {
      get { return m_dataSent; }
    }
    public int BufferSize
    {
      get { return m_bufferSize; }
    }

    #endregion
    #region Constructors.
    public FtpClientDataSentEventArgs(int dataSent, int bufferSize)
    {
      m_dataSent = dataSent;
      m_bufferSize = bufferSize;
    }
    #endregion
  }

  public class FtpClientListReceivedEventArgs : FtpClientStateChangeEventArgs
  {
    private string m_directory;
    /// <summary>
    /// The list reference is stored and returned as it is, so the subscriber and the creator share
    /// one list, and later changes by either are visible to both.
    /// </summary>
    private List<FtpFileInfo> m_fileList;
    public string Directory
    {
      get { return m_directory; }
    }
    public List<FtpFileInfo> FileList
    {
      get { return m_fileList ; }
    }
    /// <summary>
    /// The directory and list are not checked, so either can be null.
    /// </summary>
    public FtpClientListReceivedEventArgs(string directory, List<FtpFileInfo> fileList, FtpClientStateChangeEventArgs e) 
    : base(e)
    {
      m_directory = directory;
      m_fileList = fileList;
    }
  }
  public class FtpClientSizeReceivedEventArgs
  {
    #region Private data.
    private string m_directory;
    private long m_size;
    /// <summary>
    /// Files is a long while Folders is an int, so the two counts have different ranges.
    /// </summary>
    private long m_files;
    private int m_folders;
    #endregion

    #region Public data.
    public string Directory
    {
      get { return m_directory; }
    }
    public long Size
    {
      get { return m_size; }
    }
    public long Files
    {
      get { return m_files; }
    }
    public int Folders
    {
      get { return m_folders; }
    }
    #endregion

    #region Constructors.
    public FtpClientSizeReceivedEventArgs(string directory, long size, long files, int folders)
    {
      m_directory = directory;
      m_size = size;
      m_files = files;
      m_folders = folders;
    }
    #endregion
  }
  public class FtpClientWaitUntilReadyEventArgs
  {
    private int m_timeToWait;
    public int TimeToWait
    {
      get { return m_timeToWait; }
    }
    public FtpClientWaitUntilReadyEventArgs(string response)
    {
      if (response == null)
      {
        throw new ArgumentNullException("response");
      }

      // The whole response must be an integer string. For example, "30" gives 30, while text with
      // other characters makes int.Parse throw FormatException, and values beyond the int range
      // throw OverflowException.
      m_timeToWait = int.Parse(response);
    }
  }
  public class FtpClientUploadCompleteEventArgs
  {
    #region Private data.
    private string m_filepath;
    /// <summary>
    /// Passed in by the caller; this class only carries whether more uploads remain.
    /// </summary>
    private bool m_uploadsPending;
    #endregion

    #region Public data.
    public string Filepath
    {
      get { return m_filepath; }
    }
    public bool UploadsPending
    {
      get { return m_uploadsPending; }
    }
    #endregion
    #region Constructrors.
    public FtpClientUploadCompleteEventArgs(string filepath, bool uploadsPending)
    {
      m_filepath = filepath;
      m_uploadsPending = uploadsPending;
    }

    #endregion
  }

}
