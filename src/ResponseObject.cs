using System.Collections;

/// <summary>
/// The page's answer as decoded from JSON: the payload sits under "data".
/// </summary>
public class ResponseObject
{
	public object data { get; private set; }

	public static ResponseObject Create(Hashtable info)
	{
		ResponseObject response = new ResponseObject();
		response.data = info["data"];
		return response;
	}
}
