/*
 * Exception raised by the RSS writers, such as when an item lacks both a title and a description.
 */
namespace Evdador.Xml.Rss {
	using System;
  public class FormatException : Exception
  {
    public FormatException()
      : base() {
    }

    public FormatException(string message)
      : base(message) {
    }

    public FormatException(string message, Exception innerException)
      : base(message, innerException) {
    }
  }
}
