/*
 * Sends signed requests to a server and checks signed replies. Call encodes a Hashtable or
 * ArrayList as JSON and POSTs it with a signature, or sends a plain GET when there is no data.
 * ParseRequest reads the finished WWW, checks the signature over the returned data and decodes it,
 * returning RESPONSE_FAIL on any error. Both directions use CalcSignature, a hex hash of the data
 * with HASH_KEY appended.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;

using Debug = UnityEngine.Debug;

public static class Web
{
    public    const    string	RESPONSE_SUCCESS    = "RESPONSE_SUCCESS";
    public    const    string	RESPONSE_FAIL		= "RESPONSE_FAIL";
    private   const    string	HASH_KEY			= "YOUR_HASH_KEY_HERE";

    private static     bool     DEBUG_MODE			= true;
    
    public static      Encryption.Type  encryptionType = Encryption.Type.SHA256;
    /// <summary>
    /// Holds the raw response text, or the error text, from the most recent ParseRequest.
    /// </summary>
    public static      string           lastParsedText { get; private set; }

    public static WWW Call(string url)
    {
        return Call(url, string.Empty);
    }

    public static WWW Call(string url, Hashtable data)
    {
        string dataStr = JSON.JsonEncode(data);

        return Call(url, dataStr);
    }

    public static WWW Call(string url, ArrayList data)
    {
        string dataStr = JSON.JsonEncode(data);
        
        return Call(url, dataStr);
    }

    private static WWW Call(string url, string data)
    {
        // Null or empty data means a GET with no signature, and the one-argument overload always
        // takes this path.
        if( string.IsNullOrEmpty(data))
        {
            if (DEBUG_MODE)
            {
                Debug.Log(string.Format("[WEB] GET: {0}", url));
            }

            return new WWW(url);
        }

        string              signature   = CalcSignature(data);
        WWWForm             form        = new WWWForm();

        form.AddField("data", data);
        form.AddField("signature", signature);

        WWW request = new WWW(url, form);

        if (DEBUG_MODE)
        {
            Debug.Log(string.Format("[WEB] POST: {0}\n{1}", url, data));
        }

        return request;
    }

    public static object ParseRequest(WWW request)
    {
        if(!string.IsNullOrEmpty(request.error))
        {
            Debug.LogError(string.Format("[WEB] Web request failed!\n{0}", request.error));

            lastParsedText = request.error;

            return RESPONSE_FAIL;
        }

        try
        {
            lastParsedText = request.text;

            Hashtable  result     = (Hashtable)JSON.JsonDecode(request.text);

            // A missing or non-numeric code throws, and the catch below turns that into
            // RESPONSE_FAIL.
            int         responseCode    = int.Parse(result["code"].ToString());

            // Only a non-negative code with no data key skips the check; a negative code still
            // needs data and signature, and missing keys throw into the catch.
            if (responseCode >= 0 && !result.ContainsKey("data"))
            {
                return RESPONSE_SUCCESS;
            }
            else
            {
                string      data        = result["data"].ToString();
                string      signature   = result["signature"].ToString();
                
                string      validSign   = CalcSignature(data);
                if (validSign != signature)
                {
                    Debug.LogError("[WEB] Corrupted server response detected!");

                    return RESPONSE_FAIL;
                }

                // Verified but empty data counts as success; anything else is decoded and returned
                // as the result object.
                return string.IsNullOrEmpty(data) ? RESPONSE_SUCCESS : JSON.JsonDecode(data);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(string.Format("[WEB] Invalid server response for '{2}'.\n{0}\n{1}", e.Message, request.text, request.url));

            return RESPONSE_FAIL;
        }
    }

    public static string CalcSignature(string data)
    {
        StringBuilder   builder     = new StringBuilder();

        builder.Append(data);
        builder.Append(HASH_KEY);

        // The other side must hash exactly these bytes: data followed by HASH_KEY, in the system
        // default encoding.
        byte[]          sourceBytes = Encoding.Default.GetBytes(builder.ToString());
        byte[]          hashBytes   = Encryption.Encrypt(sourceBytes, encryptionType);

        builder.Length = 0;

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so n hash bytes give a 2n-character
            // signature.
            builder.Append(hashBytes[i].ToString("x2"));
        }

        return builder.ToString();
    }
}
