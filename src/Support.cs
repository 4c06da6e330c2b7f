/*
 * Static helpers for web requests: the running engine version, the page's base address, salted hex
 * hashes, query strings and a check of a JSON reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Support
{
	public enum Encryption { MD5, SHA256 }

	public const string hashKey = "HASH_KEY_PLACEHOLDER";

	private static string webRoot = string.Empty;
	private static string editorWebRoot = "http://dev.example/project/internal/fb/";

	public static readonly Version unityVersion;
   
	/// <summary>
	/// Only the leading numbers are read ("4.6.9f1" gives 4.6.9): Version throws on strings it
	/// cannot parse, which would break every use of this class.
	/// </summary>
	static Support()
	{
		unityVersion = new Version(System.Text.RegularExpressions.Regex.Match(Application.unityVersion, @"^\d+(\.\d+)+").Value);
		Debug.Log(string.Format("Unity version: {0}\n({1})", unityVersion, Application.unityVersion));
	}
	
	/// <summary>
	/// Gets the absolute web address.
	/// </summary>
	/// <value>The absolute address.</value>
	public static string absoluteAddress
	{ 
		get
		{
			if(Application.isEditor)
				return editorWebRoot;
			// Everything up to and including the last '/' of the page URL is cached, e.g.
			// "a/b/page" gives "a/b/"; with no '/', pos is -1, the result is empty and it is
			// recomputed on every call.
			if(webRoot == null || string.IsNullOrEmpty(webRoot))
			{
				// find url in web player
				int pos = Application.absoluteURL.LastIndexOf('/');
				webRoot = Application.absoluteURL.Substring(0, pos + 1);
			}
			
			return webRoot;
		}
	}

	public static string GetHash(string data) { return GetHash(data, Encryption.SHA256); }
	public static string GetHash(string data, Encryption e)
	{
		StringBuilder input = new StringBuilder();
		
		input.Append(data);
		input.Append(Support.hashKey);
		// The cast maps by underlying value, so both enums must list their members in the same
		// order.
		byte[] hash = global::Encryption.Encrypt(Encoding.Default.GetBytes(input.ToString()), (global::Encryption.Type)e);
		
		input.Length = 0;
		// Each byte becomes two lowercase hex digits, so n bytes give 2n characters.
		for(int i = 0; i < hash.Length; i++)
		{
			input.Append(hash[i].ToString("x2"));
		}
		return input.ToString();
	}

    public static string MakeQuery(Dictionary<string, string> parameters)
    {
		if(parameters == null || parameters.Count < 1)
		{
			return string.Empty;
		}
		
		StringBuilder sb = new StringBuilder();
		
		foreach(KeyValuePair<string, string> kvp in parameters)
		{
			sb.Append('&').Append(kvp.Key).Append('=').Append(WWW.EscapeURL(kvp.Value));
		}
		
		// Only the leading '&' becomes '?', e.g. a:"1", b:"2" gives "?a=1&b=2" in enumeration
		// order.
		return sb.Replace('&', '?', 0, 1).ToString();
    }

	public static bool IsSuccessfulRequest(WWW req)
	{
		// True only for a finished, error-free reply whose JSON "code" is 1; a non-table body,
		// missing code or unparsable number throws inside and yields false.
		if(req.isDone && string.IsNullOrEmpty(req.error))
		{
			try
			{
				Hashtable tbl = JSON.JsonDecode(req.text) as Hashtable;
				int code = int.Parse(tbl["code"].ToString());
				return code == 1;
			}
			catch(Exception)
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
}
