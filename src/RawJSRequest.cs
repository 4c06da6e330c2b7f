/// <summary>
/// Runs a script in the page as given; the result is the message its cb call sent, unparsed.
/// </summary>
public class RawJSRequest : JSRequest<string>
{
	private string script;

	public RawJSRequest(string script)
	{
		this.script = script;
	}

	protected override string GetScript()
	{
		return script;
	}

	protected override string ParseResponse(string message)
	{
		return message;
	}
}
