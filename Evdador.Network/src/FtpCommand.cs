/*
 * Holds FTP command verbs as string constants, so the protocol keywords can be referenced by name
 * instead of as literal text.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Network {
	public class FtpCommand {
		public const string List = "LIST";
		public const string Store = "STOR";
		public const string ChangeWorkingDirectory = "CWD";
		public const string ChangeDirectoryUp = "CDUP";
		public const string PrintWorkingDirectory = "PWD";
		public const string Type = "TYPE";
		/// <summary>
		/// PASV asks the server to open a data port for the client to connect to.
		/// </summary>
		public const string Passive = "PASV";
		public const string Username = "USER";
		public const string Password = "PASS";
		public const string DeleteFile = "DELE";
		public const string RemoveDirectory = "RMD";
		public const string MakeDirectory = "MKD";
		public const string Size = "SIZE";
		public const string Append = "APPE";
		public const string Quit = "QUIT";
	}
}
