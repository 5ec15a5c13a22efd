/*
 * Reads and writes a line-based text container in which a line holding only "E" is followed by one
 * Base64 line of Rijndael-encrypted UTF-16 text. Write emits exactly one marker and one payload
 * line, and Save wraps that output into a byte array. Read decrypts every line that follows a
 * marker and concatenates the results. It returns the decrypted text only when the input held
 * nothing else, and otherwise returns the input unchanged. Encryption and decryption both derive
 * the key and IV from the class's password and salt fields, so the two sides must derive them the
 * same way.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Privito.Common
{
	public static class EncDec
    {
		private static readonly string _password = "PLACEHOLDER_PASSWORD";
		private static readonly byte[] _rgbSalt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

		public static string ReadFile(string path)
		{
            return ReadFile(path, out _);
		}

		public static string ReadFile(string path, out bool isEncrpyted)
		{
			return Read(File.ReadAllText(path), out isEncrpyted);
		}

		public static string Read(string content)
		{
			return Read(content, out _);
		}

		public static string Read(string content, out bool isEncrypted)
		{
			var builder = new StringBuilder();
			var contentReader = new StringReader(content);

			bool isEncryptedFlag = false;
			int encryptedLines = 0, nonEncryptedLines = 0;
			string line;
			while ((line = contentReader.ReadLine()) != null)
			{
				// An "E" line counts as neither kind of line; "E" then a payload is treated as
				// encrypted, but a plain line before it makes the whole input come back unchanged
				// with isEncrypted false, and empty input is likewise returned as is.
				if (line == "E")
				{
					isEncryptedFlag = true;
				}
				else if (isEncryptedFlag)
				{
					// Runs before the plain-or-encrypted decision is made, so a line after "E"
					// that isn't valid Base64 throws out of Read instead of falling back to the
					// raw content.
					string lineDecrypted = Decrypt(line, _password);
					builder.Append(lineDecrypted);
					isEncryptedFlag = false;
					++encryptedLines;
				}
				else
				{
					++nonEncryptedLines;
				}
			}

			isEncrypted = encryptedLines > 0 && nonEncryptedLines == 0;

			if (!isEncrypted)
				return content;
			else
				return builder.ToString();
		}

		public static byte[] Save(string content)
		{
			MemoryStream ms = new MemoryStream();
			StreamWriter sw = new StreamWriter(ms);
			Write(sw, content);
			// Close flushes the writer's buffer into the memory stream, and ToArray still works on
			// a closed MemoryStream.
			sw.Close();
			return ms.ToArray();
		}

		public static void Write(StreamWriter writer, string content)
		{
			string encrypted = Encrypt(content, _password);
			writer.Write('E');
			writer.Write(Environment.NewLine);
			writer.Write(encrypted);
			writer.Write(Environment.NewLine);
		}

		private static string Encrypt(string input, string password)
		{
			byte[] inputBytes = Encoding.Unicode.GetBytes(input);
			PasswordDeriveBytes pd = new PasswordDeriveBytes(password, _rgbSalt);
			// One derive-bytes instance supplies 32 bytes for the key and then the next 16 for the
			// IV; Decrypt draws them in the same order, so the two must stay matched.
			return Convert.ToBase64String(Encrypt(inputBytes, pd.GetBytes(32), pd.GetBytes(16)));
		}

		private static byte[] Encrypt(byte[] input, byte[] key, byte[] iv)
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = key;
			alg.IV = iv;
			CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(input, 0, input.Length);
			// Closing the CryptoStream writes the final padded block, so reading ms before Close
			// would lose it.
			cs.Close();
			return ms.ToArray();
		}

		private static string Decrypt(string input, string password)
		{
			byte[] inputBytes = Convert.FromBase64String(input);
			PasswordDeriveBytes pd = new PasswordDeriveBytes(password, _rgbSalt);
			byte[] bytes = Decrypt(inputBytes, pd.GetBytes(32), pd.GetBytes(16));
			return Encoding.Unicode.GetString(bytes);
		}

		private static byte[] Decrypt(byte[] input, byte[] key, byte[] iv)
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = key;
			alg.IV = iv;
			CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(input, 0, input.Length);
			// The last block is decrypted and its padding checked at Close, so a wrong key or a
			// damaged payload surfaces here as an exception.
			cs.Close();
			return ms.ToArray();
		}
	}
}
