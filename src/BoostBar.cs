/*
 * Shows a boost meter that eases toward the spawned player's energy percentage, drawn with a
 * per-instance copy of the bar material through a cutoff value. Pressing Space while a boss is
 * present makes the bar blink through the material's overlay color until the blink ends or the
 * boss leaves.
 */
using System.Collections;
using UnityEngine;

public class BoostBar : MonoBehaviour {
	public PlayerSpawner playerSpawner;

	public Texture2D boostBackground;
	private Rect _boostBackRect;
	private static string _BOOSTER_BACK = "BoostbarBack";

	
	private Rect _boostBarRect;
	private static string _BOOSTER_BAR = "Boostbar";
	
	private Rect _boostBarTextRect;
	private static string _BOOSTER_TEXT = "BoostbarText";

	public Material boostMat;
	private Material _boostMat;

	private RoadTraveller _player;

	public GUIStyleAsset textStyle;

	RoadTraveller traveller;

	float _boostPerc = 1f;

	void Awake () {
		// Copying keeps SetColor and SetFloat from changing the shared material asset; OnDestroy
		// destroys this copy.
		_boostMat = new Material(boostMat);
	}

	void OnDestroy () {
		Destroy(_boostMat);
	}

	void Update () {
		if (!_player) _player = playerSpawner.instance;
		if (_player) {
			if (Input.GetKeyDown(KeyCode.Space) && _player.bossPresent && !blinking) {
				Blink();
			}
			if (!_player.bossPresent && blinking) {
				StopBlink();
			}
		}
	}

	bool blinking = false;

	public void Blink () {
		// Started by name so that StopBlink can stop it with StopCoroutine using the same name.
		StartCoroutine("DoBlink");
		blinking = true;
	}

	public void StopBlink () {
		StopCoroutine("DoBlink");
		_boostMat.SetColor("_ColorOverlay", new Color(1f, 1f, 1f, 0f));
		blinking = false;
	}

	IEnumerator DoBlink () {
		Timer t = new Timer(0.4f, true);
		while (t) {
			// Overlay alpha is the absolute value of sin(6p) times 0.8 for timer progress p: at p
			// = 0.26 it is about 0.8, and at p = 0.52 it is near 0.
			_boostMat.SetColor("_ColorOverlay", new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(t.progress * 6f) * 0.8f)));
			yield return null;
		}
		_boostMat.SetColor("_ColorOverlay", new Color(1f, 1f, 1f, 0f));
		blinking = false;
	}
	
	void OnGUI() {
		_boostBackRect = Master2D.Rectangle(_BOOSTER_BACK);
		_boostBarTextRect = Master2D.Rectangle(_BOOSTER_TEXT);
		TextUtils.LabelWithShadow(_boostBarTextRect, Localization.Translate("boost"), textStyle);

		GUI.DrawTexture (_boostBackRect, boostBackground);

		if (!_player) return;

		float energyPerc = 1f;
		if (_player.energyControl) {
			energyPerc = _player.energyControl.energyPercentage;
			// Closes a fraction of the gap each frame: at 60 fps the factor is about 0.083, so the
			// bar moves 8.3 percent of the way to the energy value.
			_boostPerc = Mathf.Lerp(_boostPerc, energyPerc, Time.deltaTime * 5f);
		}

		Rect boostBarRect = Master2D.Rectangle(_BOOSTER_BAR);
		_boostMat.SetFloat("_AlphaCut", _boostPerc);
		GUIUtils.Draw(boostBarRect, _boostMat);
	}
}
