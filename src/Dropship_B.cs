/*
 * A gunship that appears far ahead of the player, drops toward road height while flying back over
 * the player, and fires salvos until it has nearly drawn level. Introduction only starts the flyby
 * sound and sets the speed. Behaviour positions the ship, starts the firing loop by name and stops
 * it by name. As in Dropship_A, Propel moves the transform along the shared heading at travelSpeed
 * each frame.
 */
using UnityEngine;
using System.Collections;

public class Dropship_B : DropshipBase
{
    public Vector3          startForward;
    public Vector3          endForward;

    void OnDrawGizmos()
    {
        // The gizmos draw startForward and endForward as ten-unit arrows from the ship's position.
        GizmosUtils.DrawArrow(trans.position, startForward.normalized*10f, 2, 2, trans.right);
        GizmosUtils.DrawArrow(trans.position, endForward.normalized*10f, 2, 2, trans.right);
    }

    protected override void HandleSubscriptions()
    {
        GameEvents.instance.signalDropshipB.Subscribe(ShowGunship);
    }

    protected override IEnumerator Introduction()
    {
        // Ready the flyby sound
        flybyPlayer.SetVolume( 0f );
        flybyPlayer.FadeVolume( 1f, 1f );
        flybyPlayer.PlayAsset(flybyAudio);

        travelSpeed = 227.49998f;

        GameEvents.instance.bossArrived.Invoke();

        yield return null;
    }

    protected override IEnumerator Behaviour()
    {
        Vector3     playerLinePos   = traveller.linePos;
        Vector3     playerPos       = new Vector3(playerLinePos.x, traveller.position.y, playerLinePos.z);
        Vector3     playerFwd       = traveller.lineForward.normalized;

        // The spawn point is 1100 units ahead along the player's line and 500 up, facing
        // horizontally back toward the player's line position.
        Vector3     spawnPos        = playerPos + playerFwd * 1100f;
        spawnPos                   += Vector3.up * 500f;

        trans.position              = spawnPos;
        trans.forward               = Math.FlattenY(traveller.linePos - trans.position);

        Vector3     startPos        = trans.position;
        Vector3     endPos          = new Vector3(trans.position.x, traveller.position.y, trans.position.z);

        heading                     = trans.forward;

        StartCoroutine("WaitAndStartFiring");

        Timer       timer           = new Timer(2.5f);

        while(timer)
        {
            float   frac            = EasingFunction.easeOut.Ease(timer.progress);

            // targetY creeps toward the player's current height with factor deltaTime, and the
            // ship's height eases from its start toward it over 2.5 s.
            float   targetY         = Mathf.Lerp(endPos.y, traveller.position.y, Time.deltaTime);
            endPos                  = new Vector3(endPos.x, targetY, endPos.z);

            float   y               = Mathf.Lerp(startPos.y, targetY, frac);
            Vector3 pos             = new Vector3(trans.position.x, y, trans.position.z);
            // Forward motion is scaled by the eased fraction, so the ship builds toward full
            // travelSpeed during the descent, before Propel takes over.
            trans.position          = pos + heading * travelSpeed * Time.deltaTime * frac;

            yield return null;
        }


        StartCoroutine("Propel");


        float       dot             = -1;
        do
        {
            // The flat ship-to-player direction is about -1 against the road direction while the
            // ship is ahead, and it rises as the ship passes. The loop ends at -0.22, about 103
            // degrees, just before the ship is level with the player.
            dot                     = Vector3.Dot(Math.FlattenY(traveller.position - trans.position).normalized, traveller.lineForward.normalized);
            yield return null;
        }
        while (dot < -0.22);

        StopCoroutine("WaitAndStartFiring");
        StopCoroutine("FireSalvo");
        StopCoroutine("StartBursting");

        yield return new WaitForSeconds(1f);

        // The ship flies on for one more second, then Propel stops and the sound is cut.
        StopCoroutine("Propel");

        flybyPlayer.SetVolume( 0f );

        GameEvents.instance.bossLeft.Invoke();
    }

    private IEnumerator HomeIn()
    {
        while (true)
        {
            Vector3     interception    = Math.FirstOrderIntercept(trans.position, Vector3.zero, travelSpeed, traveller.position, traveller.GetComponentInChildren<PlayerSpeed>().velocity);

            Vector3     vDiff           = interception - trans.position;
            Vector3     rotateTowards   = vDiff.normalized;

            // With a max magnitude change of 0, RotateTowards turns heading toward the intercept
            // at up to 20 degrees per second and keeps its length.
            heading = Vector3.RotateTowards(heading, rotateTowards, 20f * Mathf.Deg2Rad * Time.deltaTime, 0f);

            trans.forward               = Vector3.Slerp(trans.forward, heading, Time.deltaTime * 10f);

            yield return null;
        }
    }

    private IEnumerator WaitAndStartFiring()
    {
        yield return new WaitForSeconds(1f);

        while (true)
        {
            // Salvos of 5 shots 0.1 s apart repeat with 0.33 s gaps until Behaviour stops this
            // coroutine.
            yield return StartCoroutine("FireSalvo", 5);
            yield return new WaitForSeconds(.33f);
        }
    }

    private IEnumerator Brake()
    {
        Timer       timer           = new Timer(2f);

        float       src             = travelSpeed;

        while (timer)
        {
            float   frac            = EasingFunction.easeOut.Ease( timer.progress );
            travelSpeed             = Mathf.Lerp( src, 70f, frac );
            yield return null;
        }
    }

    private IEnumerator SyncHeight()
    {
        while (true)
        {
            Vector3     targetPos   = new Vector3(trans.position.x, traveller.position.y + 30f, trans.position.z);
            // Each frame, the height moves a deltaTime * 3 share toward 30 above the traveller,
            // with x and z left unchanged.
            trans.position          = Vector3.Lerp( trans.position, targetPos, Time.deltaTime * 3f );

            yield return null;
        }
    }

    private IEnumerator Propel()
    {
        while(true)
        {
            trans.position         += heading * travelSpeed * Time.deltaTime;

            yield return null;
        }
    }

    private IEnumerator FireSalvo( int rounds )
    {
        while(rounds > 0)
        {
            Fire();
            --rounds;
            yield return new WaitForSeconds(.1f);
        }
    }

    private IEnumerator WhooshOut()
    {
        Timer       timer           = new Timer(2.7f, true);

        while (timer)
        {
            yield return null;
        }

        AudioPlayer.Blast( panEndSound );
    }
}
