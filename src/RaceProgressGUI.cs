/*
 * Draws the race HUD: elapsed time, a progress bar filled through a material cutoff from the race
 * controller's progress, a marker and arrow at the player's position, and the player's and ghost
 * opponent's pictures in frames above their positions. Layout rectangles come from Master2D by
 * name and are read on every OnGUI call. The HUD stays hidden once the player-finished event
 * fires.
 */
using UnityEngine;

public class RaceProgressGUI : MonoBehaviour {

	public RaceController controller;

	public Texture2D progressBack;
	private Rect _progressBackRect;
	private static string _RACE_BIT = "RaceBit";
	private static string _RACE_BIT_OPPONENT = "RaceBitOpponent";
	private static string _RACE_BAR = "RaceBar";
	private static string _RACE_PROGRESS = "RaceProgress";
	
	private Rect _progressBarRect;
	private float barStart;
	private float endStart;

	public Texture2D progressBit;
	private Rect _progressBitRect;

	public Texture2D progressArrowIcon;
	private Rect _progressArrowIconRect;
	private Rect _progressArrowIconGhostRect;
	private static string _RACE_ARROW_PLAYER = "RaceArrowPlayer";
	private static string _RACE_ARROW_OPPONENT = "RaceArrowOpponent";

	public Texture2D progressUserFrame;
	public Texture2D progressOpponentFrame;
	private Rect _progressIconPlayer;
	private static string _RACE_ICON_PLAYER = "RaceIconPlayer";
	private static string _RACE_ICON_OPPONENT = "RaceIconOpponent";

	public Material progressRaceMat;
	private Material _progressRaceMat;
	
	private Texture2D _texturePlayer;
	private Texture2D _textureOpponent;

	private GUIStyleAsset fontStyle;
	private Texture2D steelFont;

	private bool guiEnabled = true;
	private static string _RACE_FRAME = "Elements_Right";

	void Start () {
		if (SessionManager.currentUserData != null && SessionManager.currentUserData.picture != null) {
			_texturePlayer = SessionManager.currentUserData.picture;
		}

		if (SessionManager.currentChallenge != null && SessionManager.currentChallenge.challenger != null) {
			_textureOpponent = SessionManager.currentChallenge.challenger.picture;
		}

		// Loaded from Resources; OnGUI reads fontStyle without a null check, so these assets must
		// exist.
		steelFont = Resources.Load("font-steel") as Texture2D;
		fontStyle = Resources.Load("font-steel-style") as GUIStyleAsset;

		GameEvents.instance.playerFinished.Subscribe(HandlePlayerFinished);
	}

	void Update () {

	}

	void HandlePlayerFinished () {
		guiEnabled = false;
	}

	void OnGUI() {
		if (!guiEnabled) return;

        if (PlayerSpawner.Instance.ghost) {
            Rect frame = Master2D.Rectangle(_RACE_FRAME);
            // With a ghost present, the top of the right-hand frame moves to half the user frame's
            // height; int division makes a 75-pixel frame give 37.
            frame.yMin = 0 + progressUserFrame.height / 2;
            Master2D.SetRectangle(_RACE_FRAME, frame);
        }

        // TRAVEL_TIME is multiplied by 1000 and rounded to whole milliseconds before formatting.
        TextUtils.LabelWithOverlay(Master2D.Rectangle("ghosthud-time"), ResultScreen.FormatedGameTime(Mathf.RoundToInt(TravelData.TRAVEL_TIME * 1000f)), fontStyle.guiStyle, steelFont);

		// The material copy is made once and kept for the later calls.
		if (_progressRaceMat == null) _progressRaceMat = new Material(progressRaceMat);
		_progressBackRect = Master2D.Rectangle(_RACE_PROGRESS);
		_progressBarRect = Master2D.Rectangle(_RACE_BAR);
		_progressBitRect = Master2D.Rectangle(_RACE_BIT);
		// The marker keeps its layout size but starts at the bar's origin.
		_progressBitRect.x = _progressBarRect.x;
		_progressBitRect.y = _progressBarRect.y;
		_progressArrowIconRect = Master2D.Rectangle (_RACE_ARROW_PLAYER);
		_progressIconPlayer = Master2D.Rectangle(_RACE_ICON_PLAYER );

		GUI.DrawTexture(_progressBackRect, progressBack);

		// Calculate the progress.
		float progress = controller.progress;

		_progressRaceMat.SetFloat("_AlphaCut", progress);
		GUIUtils.Draw(_progressBarRect, _progressRaceMat);

		Rect bitRect= _progressBitRect;
		// The marker's x follows progress and sits one marker width past it: bar x 100, width 400,
		// progress 0.5 and marker width 10 give 310.
		bitRect.x = _progressBarRect.x + _progressBarRect.width * progress + _progressBitRect.width;
		GUI.DrawTexture(bitRect, progressBit);
		
		if (_textureOpponent && PlayerSpawner.Instance.ghost) {
            float ghostProgress = Mathf.Clamp(PlayerSpawner.Instance.ghost._distanceFlown / RaceController.RACE_DISTANCE, 0, 1);
            Rect oppBit = Master2D.Rectangle(_RACE_BIT_OPPONENT );
            oppBit.x = _progressBarRect.x + _progressBarRect.width * ghostProgress + _progressBitRect.width;
            Rect oppIcon = Master2D.Rectangle(_RACE_ICON_OPPONENT);
            // Places the icon where an arrow centered on the opponent's marker would start, plus
            // the layout offset between the opponent icon and the player arrow.
            oppIcon.x = oppBit.x - Mathf.Floor (_progressArrowIconRect.width / 2) + (Master2D.Rectangle (_RACE_ICON_OPPONENT ).x - _progressArrowIconRect.x);
            Rect oppFrame = Master2D.Rectangle(_RACE_ARROW_OPPONENT); 
            // Centers the frame on the icon: a 60-wide frame over a 50-wide icon starts 5 pixels
            // to its left.
            oppFrame.x = oppIcon.x - Mathf.Round ((oppFrame.width - oppIcon.width) / 2);
            GUI.DrawTexture(oppFrame, progressOpponentFrame);
            GUI.DrawTexture(oppIcon, _textureOpponent);
        }

        if (null != _texturePlayer) {
            Rect icon = _progressIconPlayer;
            icon.x = bitRect.x - Mathf.Floor(_progressArrowIconRect.width / 2) + (_progressIconPlayer.x - _progressArrowIconRect.x);
            Rect frame = Master2D.Rectangle(_RACE_ARROW_PLAYER);
            frame.x = icon.x - Mathf.Round((frame.width - icon.width) / 2);
            GUI.DrawTexture(frame, progressUserFrame);
            GUI.DrawTexture(icon, _texturePlayer);
        }
		

		// The arrow is drawn last, over both icons, centered on the player's marker.
		Rect arrowRect = _progressArrowIconRect;
		arrowRect.x = bitRect.x - Mathf.Floor (_progressArrowIconRect.width / 2); 
		GUI.DrawTexture (arrowRect, progressArrowIcon);
	}
}
