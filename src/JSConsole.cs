/*
 * Runs an in-game script console that a config flag gates. Awake hides the panel and starts a
 * coroutine that reads the config, then polls the toggle keys and Ctrl+Return every frame. OnGUI
 * draws the panel, and Evaluate sends the script as a RawJSRequest whose callback fills the
 * output.
 */
using System.Collections;
using Selberia;
using UnityEngine;

public class JSConsole : MonoBehaviour
{
	public string configFile = "config.json.txt";

	public KeyCode[] toggleKeys = new[] {KeyCode.BackQuote};

	private string script = string.Empty;
	private string output = string.Empty;

	private RawJSRequest req = null;

	private void Awake()
	{
		// Disabling only stops OnGUI from drawing; the coroutine started next keeps running, so
		// the toggle keys still work.
		this.enabled = false;
		StartCoroutine(Run());		
	}

	private IEnumerator Run()
	{
		var scr = new SimpleConfigReader(configFile);
		yield return scr.WaitForData();

		// A missing allow_console key reads as false, so the console stays off unless the config
		// turns it on.
		if (!scr.data.Read<bool>("allow_console", false)) {
			Debug.Log("Console disabled.");
			yield break;
		}

		while (true) {
			foreach (var kc in toggleKeys) {
				if (Input.GetKeyDown(kc)) {
					this.enabled = !this.enabled;
				}
			}

			if (this.enabled && Input.GetKeyDown(KeyCode.Return)) {
				if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
					Evaluate();
				}
			}

			yield return null;
		}
	}

	private void OnGUI()
	{
		// Height is half the screen, clamped to 200–450: a 1080-pixel screen gives 540, clamped to
		// 450.
		Rect bgRect = new Rect(0f, 0f, Screen.width, Mathf.Clamp(Screen.height * 0.5f, 200f, 450f));

		float bgMargin = 10f;
		Rect bgMarginRect = new Rect(bgRect.x - bgMargin, bgRect.y - bgMargin, bgRect.width + (2f * bgMargin), bgRect.height + bgMargin);
		GUI.Box(bgMarginRect, string.Empty);

		float margin = 4f;
		Rect scriptLabelPos = new Rect(bgRect.x + margin, bgRect.y + margin, bgRect.width - (2f * margin), 20f);
		GUI.Label(scriptLabelPos, "Script:");

		// Splits the space left after two 20-pixel label rows and six margins between the two text
		// areas: (450 − 40 − 24) × 0.5 = 193.
		float scriptInputHeight = (bgRect.height - (2f * 20f) - (6f * margin)) * 0.5f;
		Rect scriptInputPos = new Rect(scriptLabelPos.x, scriptLabelPos.y + scriptLabelPos.height + margin, scriptLabelPos.width, scriptInputHeight);
		script = GUI.TextArea(scriptInputPos, script);

		Rect evalButtonPos = new Rect(scriptInputPos.x + scriptInputPos.width - 80f, scriptInputPos.y + scriptInputPos.height + margin, 80f, 20f);
		if (GUI.Button(evalButtonPos, "Evaluate")) {
			Evaluate();
		}

		scriptLabelPos.y = scriptInputPos.y + scriptInputPos.height + (2f * margin);
		GUI.Label(scriptLabelPos, "Output:");

		// Greys out the output box while a request is pending.
		GUI.enabled = req == null;
		scriptInputPos.y = scriptLabelPos.y + scriptLabelPos.height + margin;

		GUI.TextArea(scriptInputPos, output);
	}

	public void Evaluate()
	{
		// Only one request is tracked, so a new evaluation cancels the one still running.
		if (req != null) {
			req.Cancel();
		}
		
		req = new RawJSRequest(script);
		req.onComplete += (rq) => {
			output = rq.result;
			req = null;
		};
		req.Start();
	}
}
