using System.Text;

namespace PELLERIX.CommonPCL
{
	public static class MD5
	{
		/// <summary>
		/// MD5 of the string's bytes in the given encoding, as 32 lower case hex digits.
		/// </summary>
		public static string GetHashString(string text, Encoding encoding)
		{
			return GetHashString(encoding.GetBytes(text));
		}

		/// <summary>
		/// MD5 of the bytes, as 32 lower case hex digits.
		/// </summary>
		public static string GetHashString(byte[] data)
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData(data);
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
