using System.Collections;
using System.Text;
using UnityEngine;

public abstract class JSRequest<T> : Request<T>
{
	/// <summary>
	/// Shared by all requests and cleared on each use, so scripts are built one at a time.
	/// </summary>
	private static StringBuilder codeBuilder = new StringBuilder();

	public const string CALLBACK_FUNCTION_NAME = "cb";

	public string response { get; private set; }
	
	private JSReceiver receiver;

	protected abstract string GetScript();
	protected abstract T ParseResponse(string message);

    protected JSRequest()
	{
	}

    //
	// This MUST be implemented as a sealed method.
	//
	// It is the correct way fetch the eval string from WebGL
	//  without over-bloating the .jslib plugin with JSON related logic.
	//
	// This was also intentionally kept asynchronous, to fix a strange
	//  bug in the WebGL backend where eval() return strings would erroneously
	//  persist to the next caller.
	// 
	protected sealed override IEnumerator RunRequest()
	{
		// Its name is baked into the generated script so that cb can reach it through SendMessage.
		receiver = JSReceiver.Create(OnResponse);
		onComplete += OnComplete;

		string script = GetScript();
		string js = CreateJavascript(receiver.name, script);
		
		Application.ExternalEval(js);
		
		// Wait for response
		if (Application.isEditor) {
			response = GetEditorResponse();
		} else {
			// An empty reply counts as no reply, so the loop waits for a non-empty message.
			while (string.IsNullOrEmpty(response)) {
				yield return null; // NOTE: existence required for non-null 'receiver'
			}
		}

		result = ParseResponse(response);
	}

	private void OnComplete(Request<T> req)
	{
		if (receiver != null) {
			receiver.Destroy();
		}
	}

	private void OnResponse(string message)
	{
		response = message;
	}

	private static object GetResponseData(string responseString)
	{
		var outerInfo = (Hashtable)JSON.JsonDecode(responseString);
		ResponseObject respObj = ResponseObject.Create(outerInfo);
		
		return respObj.data;
	}

	protected virtual string GetEditorResponse()
	{
		return string.Empty;
	}
	
	private static string CreateJavascript(string receiver, string script)
	{
		codeBuilder.Length = 0;
		
		// For example, the script "cb('ok');" runs inside nested functions where cb sends 'ok' to
		// OnJSResponse on the receiver object.
		codeBuilder.Append(@"(function() { var go = '");
		codeBuilder.Append(receiver);
		codeBuilder.Append(@"'; var fn = '");
		codeBuilder.Append("OnJSResponse");
		codeBuilder.Append(@"'; var cb = function(msg) { getUnity().SendMessage(go, fn, msg); }; (function() { ");
		codeBuilder.Append(script);
		codeBuilder.Append(@" })(); })();");

		return codeBuilder.ToString();
	}
}
