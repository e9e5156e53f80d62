/*
 * Parses text from a TextReader by consuming characters: exact literals, fixed-length fields or
 * runs up to a delimiter. ReadUntilEndOr is the loop that the delimiter overloads and ReadUntil
 * build on, and its flag reports whether the stream ended before a stop character. Failures raise
 * EndOfStreamException or InvalidDataException. Characters read before a failure stay consumed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalvoMex.Extensions
{
	public static class TextReaderExtensions
	{
		#region Read methods.

		/// <summary>
		/// Reads one character for each character of text, so on a mismatch the differing character
		/// has already been taken from the reader.
		/// </summary>
		public static void Read(this TextReader reader, string text)
		{
			for (var i = 0; i < text.Length; i++)
			{
				var c = reader.Read();

				if (c != text[i])
				{
					if (c < 0)
					{
						throw new EndOfStreamException($"Could not read \"{text}\": stream ended when testing character {text[i]} at {i}.");
					}

					throw new InvalidDataException($"Could not read \"{text}\": read {(char) c} instead of {text[i]} at {i}.");
				}
			}
		}

		public static void Read(this TextReader reader, int count, out string text)
		{
			char[] buffer;

			// Arguments are evaluated left to right, so buffer is assigned before ReadBlock fills
			// it. The string takes only the characters actually read, and fewer than count means
			// the stream ended.
			text = new string(
				buffer = new char[count],
				0,
				reader.ReadBlock(buffer, 0, count));

			if (text.Length != count)
			{
				throw new InvalidDataException($"Could not read {count} characters: only read \"{text}\".");
			}
		}

		public static void Read<TResult> (this TextReader reader, int count, Func<string, TResult> resultSelector, out TResult result)
		{
			reader.Read(count, out string text);
			result = resultSelector(text);
		}
		#endregion // Read methods.

		#region ReadLine methods.

		public static bool ReadLine (this TextReader reader, out string line)
		{
			line = reader.ReadLine();
			return line != null;
		}

		#endregion // ReadLine methods.

		#region ReadUntilEndOr methods.

		public static void ReadUntilEndOr (this TextReader reader, Func<char, bool> predicate, out string text, out bool flag)
		{
			var builder = new StringBuilder();

			for ( ; ; )
			{
				var c = reader.Read();

				if (c < 0)
				{
					flag = true;
					break;
				}

				var d = (char) c;

				// The stop character is consumed but not appended. Reading "ab,c" up to ',' gives
				// "ab" with flag false and leaves "c" unread.
				if (d.Let(predicate))
				{
					flag = false;
					break;
				}

				builder.Append(d);
			}

			text = builder.ToString();
		}

		public static void ReadUntilEndOr (this TextReader reader, Func<char, bool> predicate, out string text)
		{
			reader.ReadUntilEndOr(predicate, out text, out bool flag);
		}

		public static void ReadUntilEndOr (this TextReader reader, char delimiter, out string text, out bool flag)
		{
			reader.ReadUntilEndOr(delimiter.Equals, out text, out flag);
		}

		public static void ReadUntilEndOr (this TextReader reader, char delimiter, out string text)
		{
			reader.ReadUntilEndOr(delimiter, out text, out bool flag);
		}

		#endregion // ReadUntilEndOr methods.

		#region ReadUntil methods.

		public static void ReadUntil (this TextReader reader, char delimiter, out string text)
		{
			reader.ReadUntilEndOr(delimiter, out text, out bool flag);

			if (flag)
			{
				throw new EndOfStreamException($"Could not read delimiter '{delimiter}': stream ended after reading \"{text}\".");
			}
		}

		#endregion // ReadUntil methods.

		#region ReadLines methods.

		/// <summary>
		/// Runs lazily: read is called on the first MoveNext, and the reader is disposed when
		/// enumeration finishes or is abandoned. A null reader yields nothing.
		/// </summary>
		public static IEnumerable<string> ReadLines (this Func<TextReader> read)
		{
			using (var reader = read())
			{
				if (reader is { })
				{
					while (reader.ReadLine(out string line))
					{
						yield return line;
					}
				}
			}
		}
		#endregion // ReadLines methods.
	}
}
