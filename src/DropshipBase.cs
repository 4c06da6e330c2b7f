/*
 * Shared flow for gunships that swoop at the player. A subclass subscribes ShowGunship to a game
 * event, which places the ship high above a road segment and runs DoBehaviour. That coroutine
 * waits until the player is near, raises bossArrived and shows a warning. It then runs the
 * subclass's Introduction and Behaviour in turn and raises bossLeft. Lookups are cached lazily,
 * and Fire aims projectiles where the player will be.
 */
using UnityEngine;
using System.Collections;

public class DropshipBase : MonoBehaviour
{
    protected const                 float     CHOPPER_APPROACH   = 0f;
    /// <summary>
    /// The horizontal distance at which DoBehaviour starts the attack, compared squared as 810000.
    /// </summary>
    protected const                 float     TRIGGER_DISTANCE   = 900f;

    public                          GameObject        projectilePrefab;

    private                         Transform         _trans;
    private                         RoadTraveller     _traveller;

    public                          AudioAsset        panStartSound;
    public                          AudioAsset        panEndSound;
    public                          Transform         weaponMuzzle;

    private                         GameObject        _player;
    private                         Transform         _playerTarget;
    public                          AudioPlayer       flybyPlayer;
    public                          AudioAsset        flybyAudio;


    public                          AudioAsset        shootSound;

    protected                       float             travelSpeed;
    protected                       Vector3           heading;

    protected                       Transform         trans
    {
        get
        {
            if( _trans == null )
            {
                _trans = transform;
            }

            return _trans;
        }
    }

    protected                       RoadTraveller     traveller
    {
        get
        {
            // Cached once found; while the tagged lookup returns null, it is repeated on every
            // access.
            RoadTraveller     ret = _traveller ?? Hierarchy.GetComponentWithTag<RoadTraveller>("Player");

            _traveller = ret;

            return ret;
        }
    }

    protected                       GameObject        player
    {
        get
        {
            if (_player == null)
            {
                _player = GameObject.FindWithTag("Player");
            }

            return _player;
        }
    }

    protected                       Transform         playerTarget
    {
        get
        {
            if (_playerTarget == null)
            {
                // Needs the Player-tagged object to have a LimbLookup in its children with a limb
                // named Target.
                _playerTarget = player.GetComponentInChildren<LimbLookup>().GetLimb("Target");
            }

            return _playerTarget;
        }
    }

    protected virtual void Start()
    {
        // Every time the player finishes, Reset runs again.
        GameEvents.instance.playerFinished.Subscribe(OnPlayerFinished);
		
        HandleSubscriptions();

        Reset();
    }

    private void OnPlayerFinished()
    {
        Reset();
    }

    protected virtual void HandleSubscriptions()
    {
    }

    protected virtual void Reset()
    {
    }

    protected void ShowGunship(Segment segment)
    {
        Reset();

        InitializePosition(segment);

        StartCoroutine("DoBehaviour");
    }

    private void InitializePosition(Segment segment)
    {
        Vector3     beginPoint  = segment.beginPoint;
        Vector3     beginDir    = Math.FlattenY(segment.beginDirection).normalized;

        // With CHOPPER_APPROACH at 0, the ship sits over the segment's begin point, 2500 units up,
        // facing back against the flattened begin direction.
        trans.position  = beginPoint + beginDir.normalized * CHOPPER_APPROACH;
        trans.position += Vector3.up * 2500;
        trans.forward   = -beginDir;
    }

    protected IEnumerator DoBehaviour()
    {
        float       maxSqrDist  = TRIGGER_DISTANCE * TRIGGER_DISTANCE;
        float       sqrDist     = float.PositiveInfinity;
        // Height is flattened away, so only horizontal closeness to the traveller ends this wait,
        // which is checked once per frame.
        do
        {
            sqrDist             = Math.FlattenY(trans.position - traveller.position).sqrMagnitude;
            yield return null;
        }
        while (sqrDist > maxSqrDist);

        GameEvents.instance.bossArrived.Invoke();

        // The two-second warning runs alongside the introduction rather than delaying it.
        StartCoroutine("ShowNotifier");

        yield return null;

        yield return StartCoroutine("Introduction");

        yield return StartCoroutine("Behaviour");

        GameEvents.instance.bossLeft.Invoke();
    }

    private IEnumerator ShowNotifier()
    {
        Notification.NotificationHandle handle = Hierarchy.GetComponentWithTag<Notification>("Notification").Notify("notifier_title", "notifier_missilewarning");

        yield return new WaitForSeconds(2f);

        handle.Stop();
    }

    protected virtual IEnumerator Introduction()
    {
        yield break;
    }

    protected virtual IEnumerator Behaviour()
    {
        yield break;
    }

    public void Fire()
    {
        AudioPlayer.Blast( shootSound, Camera.main.transform.position );

        GameObject      bullet      = (GameObject)Instantiate(projectilePrefab, weaponMuzzle.position, weaponMuzzle.rotation);
        Projectile      script      = bullet.GetComponentInChildren<Projectile>();

        Vector3         playerVel   = player.GetComponentInChildren<PlayerSpeed>().velocity;
        // Shooter velocity is zero, so the intercept treats the muzzle as still and the player as
        // moving at constant velocity.
        Vector3         interception= Math.FirstOrderIntercept(weaponMuzzle.position, Vector3.zero, script.projectileSpeed, playerTarget.position, playerVel);
        // onUnitSphere has length 1, so every shot aims exactly 5 units off the predicted point in
        // a random direction.
        Vector3         randomness  = Random.onUnitSphere * 5;
        interception               += randomness;

        // Points the spawned Projectile's own transform at the aim point, which it needs because
        // it comes from the prefab's children.
        script.transform.forward    = interception - weaponMuzzle.position;
    }
}
