/*
 * Moves the player along a chain of road segments. Initialize stores the start segment and curve
 * parameter and starts Walk, which updates speed each frame and advances along the curves through
 * CurveWalk. Crossing into a connected segment raises onSegmentChanged and then OnSegmentChanged,
 * after which PlaceOnRoad positions the transform. Segment changes rescale steering and may signal
 * a boss, while boss events slow the player and cancel boost. On finishing, Walk stops and
 * AnimateOut flies the player upward before gameEnded fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

//
// Serves as controller for the player
//

public class RoadTraveller : MonoBehaviour
{
	// Speed constants
	public const float LOOK_AHEAD_DIST = 5.0f;
	/// <summary>
	/// Speeds are per second and accelerations per second squared, applied through MoveTowards in
	/// Walk: rising from 175 to 300 at BOOST_ACCEL takes 125 / 140 ≈ 0.9 s, while dropping back at
	/// BOOST_DECEL takes 125 / 300 ≈ 0.42 s.
	/// </summary>
	public const float DEFAULT_SPEED = 175.0f;
	public const float DEFAULT_ACCEL = 20.0f;
	public const float BOOST_SPEED = 300.0f;
	public const float BOOST_ACCEL = 140.0f;
	public const float BOOST_DECEL = 300.0f;
	public const float OFFSET_SMOOTHING = 25.0f;

	private const int UP = 1;
	private const int DOWN = 2;
	private const int LEFT = 3;
	private const int RIGHT = 4;
	
	public Animation playerAnimation;
	public PlayerCamRotation playerCamRotation;
	public PlayerCollider playerCollider;
	
	public CamSwitcher camSwitcher;
	public ShieldControl shieldControl;
	public FlickerObject flicker;
	
	public int specialsLeft = 4;
	private float _lowestLevel = -10000;
	
	private XRayMode _xray;
	public XRayMode xray { get { return _xray; } }
	
	private HeatVision _heatVision;
	public HeatVision heatVision { get { return _heatVision; } private set { _heatVision = value; } }
	
	public bool raceDone { get; private set; }

	private SegmentArea _currentArea;
	private RaceController _raceControl;
	
	public bool invincible { get; private set; }
	
	public event System.Action<Segment, Segment> onSegmentChanged = (a,b) => {};
	
	private float _distanceFlown;
	public float distanceFlown { get { return _distanceFlown; } }
	
	public float xInput { get; set; }
	public float yInput { get; set; }
	
	public TravelData travelData;
	public EnergyControl energyControl;
	public LineRenderer heatVisionLine;
	
	private int _lastDirection;
	
	public StringBuilder segmentLog = new StringBuilder();
	
	public AudioSource windNormal;
	public AudioSource windBoost;
	
	public Vector2 currentSegmentSize { get { return segmentSize; } }
	public Vector2 currentOffset { get { return offset; } }
	public Segment currentSegment { get { return segment; } }
	public float currentTime { get { return time; } }
	
	// Local fields
	private Vector2 segmentSize;
    /// <summary>
    /// Eased copy of the current segment's offset, added to the road point in PlaceOnRoad and
    /// GetAheadPos.
    /// </summary>
    private Vector2 offset;
	private Segment segment;
    private float time;
    
    public float targetSpeed;
	public float acceleration;
	
	public float forward_speed;
	
	private Transform _trans;
	
	private bool reset;
	
	private float perfectFrac;
	
	private Transform trans {
		get {
			if (_trans == null) {
				_trans = transform;
			}
			return _trans;
		}
	}

	private float _hitTime;
	private float _hitTimeStart;

	
	// Getters / Setters
	public Vector3 linePos { get; private set; }
	public Vector3 lineForward { get; private set; }
	public Vector3 lastLinePos { get; private set; }
	public bool headInsideBuilding { get { return inputLost && playerCollider.headInsideBuilding; } }
	
	private bool _inputLost;
	public bool inputLost { 
		get { return _inputLost; }
		set { 
			if(!_inputLost) {
				_inputLost = value;
			}
			_inputLost = value;
		}
	}
	
	private bool _decelerating;
	public bool decelerating { get { return _decelerating; } }
	
	private GhostTraveller _ghost;
	public GhostTraveller setGhost { set { _ghost = value; } }
	
	private bool _boostInput;
	public bool boostInput { 
		get { return _boostInput; }
		set { _boostInput = value; }
	}
	
	public bool boosting { get { return boostInput && !bossPresent; } } 
	public bool bossPresent { get; private set; }
	
	public Vector3 position { get { return trans.position; } }
	public PlayerInput input { get; private set; }
	
	public float lowestDepth {
		get { return _lowestLevel; }
		set { _lowestLevel = value; }
	}

	void Awake () {
		input = GetComponent<PlayerInput>();
		GameEvents.instance.bossArrived.Subscribe( OnBossArrived );
		GameEvents.instance.bossLeft.Subscribe( OnBossLeft );
		GameEvents.instance.playerSpawned.Invoke( gameObject );
	}
	
	void OnBossArrived() {
		if(boostInput) {
			input.StopBoost();
		}
		bossPresent = true;
	}
	
	void OnBossLeft() {
		bossPresent = false;
	}
	
	public void MissileHit() {
	
	}
	
	//
	// Initialize the player with a start segment
	// and a seek parameter on the curve
	//
	public void Initialize (Segment seg, float time)
	{
		// Must run before Walk-driven code uses _raceControl, _xray or _heatVision; it also resets
		// speed and steering.
		_raceControl = Hierarchy.GetComponentWithTag<RaceController>();
		
		GameEvents.instance.playerFinished.Subscribe( HandlePlayerFinished );
		
		segment = seg;
		this.time = time;
		forward_speed = DEFAULT_SPEED;
		acceleration = DEFAULT_ACCEL;
		xInput = yInput = 0;
		invincible = false;
		
		_xray = Hierarchy.GetComponentWithTag<XRayMode>("MainCamera");
		_heatVision = GetComponentInChildren<HeatVision>();
		
		reset = true;
		targetSpeed = DEFAULT_SPEED;
	    // Half sizes, because input in -1..1 spans the full width: a 40-wide segment gives 20, so
	    // xInput 1 puts the player 20 units right of the road line.
	    segmentSize = new Vector2(seg.width / 2, seg.height / 2);
	    StartCoroutine(Walk());
	}
	
	/// <summary>
	/// StopAllCoroutines ends Walk, so PlaceOnRoad no longer runs and AnimateOut alone moves the
	/// player from here on.
	/// </summary>
	void HandlePlayerFinished () {
		if(boosting) {
			input.StopBoost();
		}
		raceDone = true;
		if (_ghost) {
			_ghost.StopGhostRider();
		}
		travelData.stopTravel();
		invincible = true;
		StopAllCoroutines();
		forward_speed = 0;
		acceleration = 0;
		StartCoroutine("AnimateOut");
	}
	
	/// <summary>
	/// Over five seconds the heading turns from the flattened road direction to the player's local
	/// up at DEFAULT_SPEED; gameEnded fires after three seconds, before the turn completes.
	/// </summary>
	IEnumerator AnimateOut () {
		var startForward = lineForward.FlattenY().normalized;
		trans.forward = startForward;
		var endForward = trans.TransformDirection(Vector3.up);
		
		var targetForward = startForward;
		
		StartCoroutine("WaitAndFinishGame");
		
		for(var t = new Timer(5.0f); t; ) {
			targetForward = Vector3.Lerp(startForward, endForward, t.progress);
			trans.forward = targetForward;
			trans.position += targetForward * DEFAULT_SPEED * Time.deltaTime;
			yield return null;
		}
		targetForward = endForward;
	}
	
	IEnumerator WaitAndFinishGame () {
			Debug.Log(segmentLog.ToString());
		yield return new WaitForSeconds(3.0f);
		GameEvents.instance.gameEnded.Invoke();
	}
	
	public int segmentIndex;
	
	/// <summary>
	/// The zero-second wait defers the start by one frame. Boost values are recomputed only while
	/// input is not lost, and the player is placed after the curve walk has settled the segment.
	/// </summary>
	IEnumerator Walk () {
		yield return new WaitForSeconds(0);
		
		travelData.startTravel(0.1f);
		if (_ghost) {
			_ghost.StartGhostRider();
		}
		while(true) {
			yield return null;

			if(inputLost) {
				handleHitSequence();
			}
			
			if (!inputLost) {
				CalculateBoost();				
			}
			
			if(raceDone) {
				xInput = Mathf.MoveTowards(xInput, 0, 0.1f * Time.deltaTime);
				yInput = Mathf.MoveTowards(yInput, 0, 0.1f * Time.deltaTime);
			}
			checkCam();
			
			// Slowing down with input available uses BOOST_DECEL so leaving a boost is quick;
			// while input is lost the current acceleration applies both ways.
			float acc = acceleration;
			if (targetSpeed < forward_speed && !inputLost) {
				acc = BOOST_DECEL;
				_decelerating = true;
			}
			else {
				_decelerating = false;
			}
			
			forward_speed = Mathf.MoveTowards(forward_speed, targetSpeed, acc * Time.deltaTime);
			
			_distanceFlown += forward_speed * Time.deltaTime;
			
			offset = Vector2.MoveTowards(offset, segment.offset, OFFSET_SMOOTHING * Time.deltaTime);

			// walk along segment
			CurveWalk (forward_speed*Time.deltaTime, ref segment, ref time,
				onSegmentChanged + OnSegmentChanged);
			
			PlaceOnRoad();
		}
	}
	
	
		
	private void checkCam() {
		camSwitcher.SetHitCam(headInsideBuilding);
	}
	
	/// <summary>
	/// Logs entries such as [07] with race progress to four decimals and the segment name. On a
	/// size change, steering is converted to absolute units on the old segment and re-normalised on
	/// the new one: 0.5 on a width of 40 is 20 units, which is 1.0 on width 20 and 2, clamped to 1,
	/// on width 10. A zero dimension leaves that axis at 0.
	/// </summary>
	void OnSegmentChanged (Segment oldSeg, Segment newSeg) {
		EnteredSegment(newSeg);
		
		segmentIndex ++;
		
		segmentLog.Append("["+segmentIndex.ToString("#00")+"] "+_raceControl.progress.ToString("#0.0000 "));
		segmentLog.Append(newSeg.name);
		segmentLog.Append("\n");
			
		if (oldSeg.width == newSeg.width && oldSeg.height == newSeg.height)
			return;
		
		var x = input.lastInput.x * oldSeg.width;
		var y = input.lastInput.y * oldSeg.height;

		var newInput = Vector2.zero;
		
		if (newSeg.width > 0)
			newInput.x = Mathf.Clamp(x / newSeg.width, -1f, 1f);
		
		if (newSeg.height > 0)
			newInput.y = Mathf.Clamp(y / newSeg.height, -1f, 1f);
		
		var toSize = new Vector2(newSeg.width, newSeg.height) * 0.5f;
		StopCoroutine("AnimateSegSize");
		StartCoroutine("AnimateSegSize", toSize);
		
		StopCoroutine("AnimateInput");
		StartCoroutine("AnimateInput", newInput);
	}
	
	void EnteredSegment (Segment newSeg) {
		// Areas with an empty name never replace the current area, so such segments keep the
		// previous one.
		if(newSeg.area != _currentArea && newSeg.area.name != string.Empty) {
			_currentArea = newSeg.area;
			EnteredNewArea(newSeg);
		}
	}
	
	void EnteredNewArea (Segment segment) {
		// Boss signals are raised once per area entry and never after the race is done; boss types
		// not listed do nothing.
		if (_currentArea.hasBoss && !raceDone) {
			switch (_currentArea.bossType) {
				case SegmentArea.BossType.DropshipA :
					GameEvents.instance.signalDropshipA.Invoke(segment);
				break;
				case SegmentArea.BossType.DropshipB :
					GameEvents.instance.signalDropshipB.Invoke(segment);
				break;
				case SegmentArea.BossType.ChopperForwards :
					GameEvents.instance.signalChopperForwards.Invoke(segment);
				break;
				case SegmentArea.BossType.ChopperSideways :
					GameEvents.instance.signalChopperSideways.Invoke(segment);
				break;
			}
		}
	}
	
	IEnumerator AnimateSegSize (Vector2 to) {
		var org = segmentSize;
		for (var t = new Timer(1); t; ) {
			segmentSize = Vector2.Lerp(org, to, t.progress);
			yield return null;
		}
		segmentSize = to;
	}

	/// <summary>
	/// Blends stored input toward the target over one second while keeping steering: playerDelta
	/// collects how far input.lastInput drifted from the value written last frame and adds it on
	/// top. Writing back lets PlayerInput continue from the blend.
	/// </summary>
	IEnumerator AnimateInput (Vector2 to) {
		var startInput = new Vector2(input.lastInput.x, input.lastInput.y);
		var lastValue = startInput;
		var playerDelta = Vector2.zero;
		
		for (var t = new Timer(1); t; ) {
			// keep whatever the player steered since the last frame
			playerDelta += new Vector2(input.lastInput.x, input.lastInput.y) - lastValue;
			lastValue = Vector2.Lerp(startInput, to, t.progress) + playerDelta;
			
			xInput = input.lastInput.x = Mathf.Clamp(lastValue.x, -1f, 1f);
			
			yInput = input.lastInput.y = Mathf.Clamp(lastValue.y, -1f, 1f);
			
			yield return null;
		}
		xInput = input.lastInput.x = Mathf.Clamp(to.x + playerDelta.x, -1f, 1f);
		yInput = input.lastInput.y = Mathf.Clamp(to.y + playerDelta.y, -1f, 1f);
	}
	
	//
	// Handling input for acceleration
	//
	void CalculateBoost() {
		// Boost drains energy at DEFAULT_ACCEL, 20 per second. Without boost a boss cuts cruise to
		// 175 × 0.75 = 131.25, and a recent hit halves whichever target applies, e.g. 300 to 150.
		if (boosting) {
			windNormal.volume = 0.0f;
			windBoost.volume = 0.75f;
			energyControl.useEnergy(DEFAULT_ACCEL*Time.deltaTime);
			acceleration = BOOST_ACCEL;
			targetSpeed = BOOST_SPEED;
		}
		else {
			windNormal.volume = 0.75f;
			windBoost.volume = 0;
			acceleration = DEFAULT_ACCEL;
			targetSpeed = DEFAULT_SPEED * (bossPresent ? 0.75f : 1.0f);
		}
		if(isBeingHit) {
			targetSpeed *= 0.5f;
		}
	}

	/// <summary>
	/// Without a shield, each frame of lost input cancels boost here and in PlayerInput.
	/// </summary>
	void handleHitSequence(){
		if(!shieldControl.shieldActive){
			input.StopBoost();
			boostInput = false;
		}
	}
	
	void UpdateHeatVision() {
		if (!heatVisionLine) {
			return;
		}
	}
	
	//
	// Walk along the road manually
	//
	void CurveWalk (float distToWalk, ref Segment seg, ref float time) {
		CurveWalk(distToWalk, ref seg, ref time, null);
	}
	
	/// <summary>
	/// Converts distance to curve parameter as distToWalk / seg.length; on overflow the rest of the
	/// segment is used and the remainder carried into the next one from time 0. Length 100, time
	/// 0.9, distance 25 gives 1.15, so 10 is used, and 15 on a 50-long next segment ends at 0.3.
	/// Zero or negative distance changes nothing.
	/// </summary>
	void CurveWalk (float distToWalk, ref Segment seg, ref float time, System.Action<Segment, Segment> segChanged) {
		while (distToWalk > 0.0f) {
			// estimate
			float delta = distToWalk / seg.length;
			// walk on time
			float newTime = time + delta;

			// clamp time expiration
			if (newTime <= 1.0f) {
				distToWalk = 0.0f;
				time = newTime;
			}
			else // which one is it?
			{
				float distLeft = (1.0f - time) * seg.length;
				distToWalk -= distLeft;
				time = 0;
				
				var oldSeg = seg;
				seg = seg.connectedSegment;
				if (segChanged != null)
					segChanged(oldSeg, seg);
			}
		}
	}

	public bool AheadOfGhost
	{
		get
		{
			if (!_ghost) {
				return true;
			}
			else if (_distanceFlown > _ghost.DistanceFlown) {
				return true;
			}
			else {
				return false;
			}
		}
	}

	public bool isWinner
	{
		get
		{
			if (!_ghost) {
				return true;
			}
			else if (!_ghost.finished) {
				return true;
			}
			else {
				return false;
			}
		}
	}
	
	//
	// Get a world position some distance along the road
	//
	Vector3 GetAheadPos (float dist)
	{
		// Works on copies, so the look-ahead never moves the player or raises segment events;
		// steering input is not included.
		Segment seg = segment;
		float t = time;
			
		// walk along segment
		CurveWalk (dist, ref seg, ref t);
		
		return seg.Evaluate(seg.Reparameterize(t)) + (Vector3)offset;
	}
	
	private bool atLowestLayer;
	public bool atLowestDepth { get { return atLowestLayer; } private set { atLowestLayer = value; } }
	
	void PlaceOnRoad(){
		float linePosReparam = Mathf.Lerp(segment.Reparameterize(time), segment.ReparameterizePerfect(time), perfectFrac);
		linePos = Vector3.Lerp(segment.Evaluate(linePosReparam), segment.EvaluatePerfect(linePosReparam), perfectFrac);
		lineForward = Vector3.Lerp(segment.Derivative(linePosReparam), segment.DerivativePerfect(linePosReparam), perfectFrac);
		
		Vector3 linePosOffsetSum = linePos + (Vector3)offset;

		// Steering is applied along last frame's right and up vectors, and the heading aims at the
		// road point LOOK_AHEAD_DIST ahead, so it follows the road rather than the steering.
		Vector3 right = trans.right.normalized;
		Vector3 up = trans.up.normalized;
		
		Vector3 playerAhead = GetAheadPos(LOOK_AHEAD_DIST);

		// calculate positions
		Vector3 pos = linePosOffsetSum;
		linePos = linePosOffsetSum;
		lastLinePos = linePos;
		
		Vector2 lastInput = new Vector2(xInput, yInput);

		pos = pos + right*(lastInput.x * segmentSize.x);
		pos = pos + up*(lastInput.y * segmentSize.y);

		atLowestDepth = false;
		if (pos.y < lowestDepth) {
			pos = new Vector3(pos.x,lowestDepth,pos.z);
			atLowestDepth = true;
		}

		// reset transform
		if (reset)
		{
			trans.position = pos;
			trans.forward = playerAhead - linePosOffsetSum;
			reset = false;
		}
		
		trans.position = pos;
		trans.forward = playerAhead - linePosOffsetSum;

		// save player position only if we're still active. Otherwise we might overwrite the outro
		if (travelData.doSavePos) {
			travelData.savePos();
		}
		
		updateAnimation();
	}

	/// <summary>
	/// PlayerInput's velocity minus acceleration, times 4 and divided by 12, weights the blends; y
	/// drives up and down, x left and right. A y difference of -1.5 gives -6, so Fly_up gets 0.5
	/// and Cape_up 0.575.
	/// </summary>
	void updateAnimation() {
		playerAnimation.CrossFade("Idle");

		float maxX = 12;
		float maxZ = 12;

		//get velocity vector, scale it for better vision
		Vector3 currVel = new Vector3();
		currVel.x = (GetComponent<PlayerInput>().velocity.y - GetComponent<PlayerInput>().acceleration.y) * 4;
		currVel.z = (GetComponent<PlayerInput>().velocity.x - GetComponent<PlayerInput>().acceleration.x) * 4;

		float fx = Mathf.Abs(currVel.x) / (maxX);
		float fz = Mathf.Abs(currVel.z) / (maxZ);

		playerAnimation.Blend("Fly_up", currVel.x < 0 ? fx : 0, Time.deltaTime);
		playerAnimation.Blend("Fly_down", currVel.x > 0 ? fx : 0, Time.deltaTime);

		playerAnimation.Blend("Cape_up", currVel.x < 0 ? fx*1.15f : 0, Time.deltaTime);
		playerAnimation.Blend("Cape_down",currVel.x > 0 ? fx : 0, Time.deltaTime);

		playerAnimation.Blend("Fly_left", currVel.z > 0 ? fz : 0, Time.deltaTime);
		playerAnimation.Blend("Fly_right", currVel.z < 0 ? fz : 0, Time.deltaTime);

		// Later checks win, so Down beats the others when several arrows are pressed in one frame;
		// with no press the direction returns to 0, letting a repeated press trigger the cape
		// again.
		int newDirection = 0;

		if(Input.GetKeyDown(KeyCode.RightArrow))
		{ newDirection = RIGHT; }
		if(Input.GetKeyDown(KeyCode.LeftArrow))
		{ newDirection = LEFT; }
		if(Input.GetKeyDown(KeyCode.UpArrow))
		{ newDirection = UP; }
		if(Input.GetKeyDown(KeyCode.DownArrow))
		{ newDirection = DOWN; }
		
		if(_lastDirection != newDirection)
		{
			_lastDirection = newDirection;
			switch(_lastDirection)
			{
				case LEFT:
					playerAnimation.CrossFade("Cape_left", 0.5f);
					break;
				case RIGHT:
					playerAnimation.CrossFade("Cape_right", 0.5f);
					break;
			}
		}
	}
	
	private Timer hitTimer;
	
	/// <summary>
	/// A hit without shield costs 25 energy and halves target speed for 0.25 seconds through
	/// isBeingHit.
	/// </summary>
	public void LoseSpeed () {
		if(!shieldControl.shieldActive){
			hitTimer = new Timer(0.25f);
			energyControl.useEnergy(25.0f);
		}
	}
	
	private bool isBeingHit { get { return !hitTimer.expired; } }
	
	/// <summary>
	/// Tries x-ray first; then, in the listed scenes, heat vision fires at no cost when active or
	/// else activates for one special, so one call can spend on both.
	/// </summary>
	public void UseSpecial()
	{
		if (_xray != null)
			if (!_xray.usingXray)
				if (specialsLeft > 0)
					{
						bool succesfullyUseXray = _xray.Use();
				
						if (succesfullyUseXray) 
						{
								specialsLeft--;
						}
					}
		
					
		if(Application.loadedLevelName == "GameCanyon" || Application.loadedLevelName == "GameSpace" || (GameStages.currentStage != null && (GameStages.currentStage.SceneName == "GameCanyon" || GameStages.currentStage.SceneName == "GameSpace")))
		{ 
			if (_heatVision.isActive)
			{
				_heatVision.Shoot();	// shoot the lazars.
			}
			else
			{
				if (specialsLeft > 0)
				{
					bool heatVisionActivated = _heatVision.Activate();
					if (heatVisionActivated)
					{
						specialsLeft--;
					}
				}
			}
		}
	}
	
	public void FireHeatVision()
	{
		_heatVision.Shoot();
	}
	
	void OnDrawGizmos () {
		Gizmos.DrawSphere(trans.position, LOOK_AHEAD_DIST);
	}
	
}
