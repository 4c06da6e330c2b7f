using System;
using UnityEngine;

/// <summary>
/// A uniquely named object the page can reach by name: getUnity().SendMessage(name,
/// "OnJSResponse", msg) hands msg to the callback given to Create.
/// </summary>
public class JSReceiver : MonoBehaviour
{
	private static int count = 0;

	private Action<string> callback;

	public static JSReceiver Create(Action<string> callback)
	{
		GameObject go = new GameObject(string.Format("JSReceiver{0}", ++count));
		JSReceiver receiver = go.AddComponent<JSReceiver>();
		receiver.callback = callback;
		return receiver;
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	private void OnJSResponse(string message)
	{
		callback(message);
	}
}
