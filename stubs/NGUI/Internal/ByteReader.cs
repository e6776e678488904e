// Replacement for NGUI 3.6: ByteReader, reads text assets line by line (used for the language files).

using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
	byte[] mBuffer;
	int mOffset = 0;

	public ByteReader (byte[] bytes)
	{
		mBuffer = bytes;
		// Unity's TextAsset.bytes keep a UTF-8 byte order mark; skip it so that the first key reads clean.
		if (mBuffer != null && mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF)
			mOffset = 3;
	}

	public ByteReader (TextAsset asset) : this(asset.bytes) { }

	public bool canRead { get { return (mBuffer != null && mOffset < mBuffer.Length); } }

	/// <summary>Reads the next line, skipping empty lines as NGUI does.</summary>
	public string ReadLine () { return ReadLine(true); }

	public string ReadLine (bool skipEmptyLines)
	{
		int max = mBuffer.Length;

		if (skipEmptyLines)
		{
			while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;
		}

		int end = mOffset;

		if (end < max)
		{
			for (;;)
			{
				if (end < max)
				{
					int ch = mBuffer[end++];
					if (ch != '\n' && ch != '\r') continue;
				}
				else ++end;

				string line = Encoding.UTF8.GetString(mBuffer, mOffset, end - mOffset - 1);
				mOffset = end;
				return line;
			}
		}
		mOffset = max;
		return null;
	}

	/// <summary>
	/// Reads "key = value" lines into a dictionary. Lines starting with "//" are comments,
	/// the literal sequence \n in a value becomes a line break.
	/// </summary>
	public Dictionary<string, string> ReadDictionary ()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = new char[] { '=' };

		while (canRead)
		{
			string line = ReadLine();
			if (line == null) break;
			if (line.StartsWith("//")) continue;

			string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);

			if (split.Length == 2)
			{
				string key = split[0].Trim();
				string val = split[1].Trim().Replace("\\n", "\n");
				dict[key] = val;
			}
		}
		return dict;
	}
}
