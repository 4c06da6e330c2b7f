using System.Security.Cryptography;

/// <summary>
/// Hashes bytes with the chosen algorithm; the hash objects are created on first use and reused.
/// </summary>
public static class Encryption
{
	public enum Type { MD5, SHA256 }

	private static SHA256 sha = null;
	private static MD5 md5 = null;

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
