using System.Security.Cryptography;

/// <summary>
/// Hashes bytes with the chosen algorithm; the hash objects are created on first use and reused,
/// one per thread, as a hash object can't be shared between threads (the server stand-in signs on its own).
/// </summary>
public static class Encryption
{
	public enum Type { MD5, SHA256 }

	[System.ThreadStatic] private static SHA256 sha;
	[System.ThreadStatic] private static MD5 md5;

	public static byte[] Encrypt(byte[] bytes, Type type)
	{
		byte[] result = null;
		switch(type)
		{
			case Type.MD5:
				if(md5 == null) { md5 = MD5.Create(); }
				result = md5.ComputeHash(bytes);
				break;
			case Type.SHA256:
				if(sha == null) { sha = SHA256.Create(); }
				result = sha.ComputeHash(bytes);
				break;
		}
		return result;
	}
}
