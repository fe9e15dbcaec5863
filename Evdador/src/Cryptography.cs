using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Evdador
{
	/// <example>
	/// <![CDATA[
	/// 
	/// string password = "secret";
	/// string source = "The cat sat on the mat!";
	/// FileStream enc = new FileStream("D:\\encrypted", FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
	/// FileStream dec = new FileStream("D:\\decrypted", FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
	/// MemoryStream sourceStream = new MemoryStream();
	/// sourceStream.Write(System.Text.UnicodeEncoding.Unicode.GetBytes(source), 0, source.Length);
	/// Cryptography.Encrypt(sourceStream, enc, password);
	/// Cryptography.Decrypt(enc, dec, password);
	/// dec.Close();
	/// enc.Close();
	/// sourceStream.Close();
	/// 
	/// ]]>
	/// </example>
	public class Cryptography
	{
		private const int BufferLength = 4096;

		private static ICryptoTransform CreateICryptoTransform(string password, bool encryption)
		{
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, GenerateKeySaltFromPassword(password));
			RijndaelManaged rijen;
			rijen = new RijndaelManaged();
			rijen.Key = pdb.GetBytes(32);
			rijen.IV = pdb.GetBytes(16);
			rijen.BlockSize = 128;
			rijen.Padding = PaddingMode.PKCS7;
			if (encryption)
			{
				return rijen.CreateEncryptor();
			}
			return rijen.CreateDecryptor();
		}

		/// <example>
		/// <![CDATA[
		/// Note that this overload always starts the encryption from the beginning of the stream.
		/// 
		/// FileStream fsOut = new FileStream(FilenameOut, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
		/// using (FileStream fsIn = new FileStream(FilenameIn, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
		/// {
		/// 	//Encrypt the file, but skip the first 4kb
		/// 	Cryptography.Encrypt(fsIn, 4096, fsOut, "password");
		/// }
		/// fsOut.Close();
		/// 
		/// ]]>
		/// </example>		
		public static void Encrypt(Stream input, Stream output, string password)
		{
			Encrypt(input, 0, output, password);
		}

		public static void Encrypt(Stream input, long inputPosition, Stream output, string password)
		{
			if (input == null) throw new ArgumentNullException("input");
			if (output == null) throw new ArgumentNullException("output");
			if (!input.CanRead) throw new ArgumentException();
			if (!output.CanWrite) throw new ArgumentException();
			if (string.IsNullOrEmpty(password)) throw new ArgumentNullException("password");		

			ICryptoTransform iCT = CreateICryptoTransform(password, true);
			CryptoStream cs = new CryptoStream(output, iCT, CryptoStreamMode.Write);
			byte[] bytes = new byte[BufferLength];
			
			int bytesRead = 0;
			
			long oldInputPosition = input.Position;
			input.Position = inputPosition;

			do
			{
				bytesRead = input.Read(bytes, 0, BufferLength);
				cs.Write(bytes, 0, bytesRead);
			}
			while (bytesRead != 0);

			input.Position = oldInputPosition;
			
			cs.FlushFinalBlock();
		}

		/// <example>
		/// <![CDATA[
		/// Note that this overload always starts the decryption from the beginning of the stream.
		/// 
		/// FileStream fsOut = new FileStream(FilenameOut, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
		/// using (fsIn = new FileStream(FilenameIn, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
		/// {
		/// 	//Decrypt the file, but skip the first 4kb
		/// 	Cryptography.Decrypt(fsIn, 4096, fsOut, "password");
		/// }
		/// fsOut.Close();
		/// 
		/// ]]>
		/// </example>		
		public static void Decrypt(Stream input, Stream output, string password)
		{
			Decrypt(input, 0, output, password);
		}

		/// <param name="inputPosition">The position of the stream that the decryption begins from.</param>
		public static void Decrypt(Stream input, long inputPosition, Stream output, string password)
		{
			if (input == null) throw new ArgumentNullException("input");
			if (output == null) throw new ArgumentNullException("output");
			if (!input.CanRead) throw new ArgumentException();
			if (!output.CanWrite) throw new ArgumentException();
			if (string.IsNullOrEmpty(password)) throw new ArgumentNullException("password");

			ICryptoTransform iCT = CreateICryptoTransform(password, false);
			CryptoStream cs = new CryptoStream(input, iCT, CryptoStreamMode.Read);
			byte[] bytes = new byte[BufferLength];
			
			int bytesRead = 0;
			
			long oldInputPosition = input.Position;
			input.Position = inputPosition;
			
			try
			{
				do
				{
					bytesRead = cs.Read(bytes, 0, BufferLength);
					output.Write(bytes, 0, bytesRead);
				}
				while (bytesRead != 0);

				if (output.CanSeek) output.Position = 0;
			}
			finally
			{
				input.Position = oldInputPosition;
				cs.Close();
			}
		}

		private static byte[] GenerateKeySaltFromPassword(string password)
		{
			byte[] convert = ConvertStringToBytes(password);
			MD5CryptoServiceProvider objCSP = new MD5CryptoServiceProvider();
			return objCSP.ComputeHash(convert);
		}

		private static byte[] ConvertStringToBytes(string convert)
		{
			return new System.Text.UnicodeEncoding().GetBytes(convert);
		}

		private static string ConvertBytesToString(byte[] convert)
		{
			return new System.Text.UnicodeEncoding().GetString(convert);
		}

		private static void CopyStreamToStream(Stream input, Stream output)
		{
			if (input == null) throw new ArgumentNullException("input");
			if (output == null) throw new ArgumentNullException("output");
			if (!input.CanRead) throw new ArgumentException();
			if (!output.CanWrite) throw new ArgumentException();
			byte[] bytes = new byte[BufferLength];
			int bytesRead = 0;
			long oldInputPosition = input.Position;
			input.Position = 0;
			do
			{
				bytesRead = input.Read(bytes, 0, BufferLength);
				output.Write(bytes, 0, bytesRead);
			}
			while (bytesRead != 0);
			input.Position = oldInputPosition;
		}

	}
}
