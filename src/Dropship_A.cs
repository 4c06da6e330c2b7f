/*
 * A gunship that appears beside the player, pulls ahead, turns to face back, fires seven four-shot
 * salvos and then climbs away. Introduction and Behaviour run in turn under
 * DropshipBase.DoBehaviour. Propel, Brake, FaceTarget and TurnAround run as parallel coroutines
 * that are started and stopped by name. They cooperate only through the transform and the shared
 * heading and travelSpeed fields: Propel moves along heading at travelSpeed each frame, and the
 * others change those values.
 */
using UnityEngine;
using System.Collections;

public class Dropship_A : DropshipBase
{
    protected override void HandleSubscriptions()
    {
        GameEvents.instance.signalDropshipA.Subscribe(ShowGunship);
    }

    protected override IEnumerator Introduction()
    {
        // Ready the flyby sound
        flybyPlayer.SetVolume( 0f );
        // Volume is zeroed first, so the flyby sound fades in over one second from silence.
        flybyPlayer.FadeVolume( 1f, 1f );
        flybyPlayer.PlayAsset(flybyAudio);

        travelSpeed = 175f;

        yield return null;

        // initial position and heading
        Vector3     playerLinePos   = traveller.linePos;
        Vector3     spawnPos        = new Vector3(playerLinePos.x, traveller.position.y+50f, playerLinePos.z);
        trans.position              = spawnPos;
        heading                     = Math.FlattenY(traveller.lineForward).normalized;
        trans.forward               = heading;

        // lerping into a position where it wants to be
        float       travelDuration  = 2f;
        Vector3     offset          = trans.forward * 160f;
        // With a duration of 2 and a speed of 175, the end point is 2 * 175 + 160 = 510 units
        // ahead of the spawn point along the line.
        Vector3     targetPosition  = new Vector3(spawnPos.x, playerLinePos.y, spawnPos.z) + trans.forward * travelDuration * travelSpeed + offset;
        Vector3     targetForward   = -trans.forward;

        Vector3     sourceForward   = trans.forward;

        float       targetHeight    = traveller.position.y;

        Timer       timer           = new Timer(travelDuration);
        while (timer)
        {
            // The end height is smoothed toward 50 above the player with factor deltaTime * 5,
            // while Vector3.Lerp always starts from the fixed spawn point, so only the end point
            // moves.
            targetHeight            = Mathf.Lerp(targetHeight, traveller.position.y + 50f, Time.deltaTime * 5f);
            targetPosition          = new Vector3( targetPosition.x, targetHeight, targetPosition.z );
            trans.position          = Vector3.Lerp(spawnPos, targetPosition, timer.progress);

            yield return null;
        }

        // From here on, Propel moves the ship along heading at travelSpeed every frame until
        // FlyAway stops it.
        StartCoroutine( "Propel" );

        timer                       = new Timer(1.7f);
        while (timer)
        {
            float   frac            = EasingFunction.easeOut.Ease(timer.progress);
            // Only the facing turns, over 1.7 s; heading is unchanged, so the ship keeps flying
            // forward while looking back.
            trans.forward           = Vector3.Slerp(sourceForward, targetForward, frac);

            yield return null;
        }
    }

    protected override IEnumerator Behaviour()
    {
        StartCoroutine( "Brake" );
        StartCoroutine( "FaceTarget" );

        // Each salvo is 4 shots 0.1 s apart followed by a 0.33 s wait, so seven salvos take about
        // 5 seconds.
        int             totalSalvos = 7;

        while (totalSalvos > 0)
        {
            yield return StartCoroutine( FireSalvo( 4 ) );
            yield return new WaitForSeconds(.33f);
            
            --totalSalvos;
        }

        StopCoroutine( "FaceTarget" );

        yield return new WaitForSeconds(.5f);

        // By now the 2 s Brake has finished, which leaves travelSpeed at 70.
        StopCoroutine( "Brake" );
        StopCoroutine( "SyncHeight" );

        Timer           timer       = new Timer(3.2f);

        Vector3         srcHeading  = heading;
        Vector3         trgHeading  = Vector3.up;
        float           srcSpeed    = travelSpeed;
        float           trgSpeed    = 1000f;

        // The 2 s turn toward the road direction runs in parallel, while the next timer waits only
        // 1.5 s.
        StartCoroutine("TurnAround", 2f);

        timer                       = new Timer(1.5f);
        while (timer)
        {
            yield return null;
        }

        timer                       = new Timer(3f);
        while (timer)
        {
            float       frac        = EasingFunction.easeIn.Ease(timer.progress);
            // Squaring the eased fraction keeps the heading near level early and tilts it toward
            // straight up late, while speed rises linearly toward 1000.
            frac                   *= frac;
            heading                 = Vector3.Lerp( srcHeading, trgHeading, frac );
            travelSpeed             = Mathf.Lerp( srcSpeed, trgSpeed, timer.progress );
            yield return null;
        }

        heading                     = trgHeading;

        flybyPlayer.SetVolume( 0f );

        // Behaviour returns right after this, so bossLeft is raised while the ship is still flying
        // off.
        StartCoroutine( "FlyAway" );
    }

    private IEnumerator FlyAway()
    {
        Timer       timer           = new Timer(1f);

        while(timer)
        {
            yield return null;
        }

        StopCoroutine( "Propel" );

        // After one more second, Propel stops and the ship is moved 1000 units straight up.
        trans.position             += Vector3.up * 1000f;
    }

    private IEnumerator FaceTarget()
    {
        while (true)
        {
            Vector3     toTarget    = traveller.position-trans.position;
            // A factor of deltaTime * 10 turns a share of the remaining angle each frame, so the
            // nose chases the traveller without snapping.
            trans.forward           = Vector3.Slerp( trans.forward, toTarget, Time.deltaTime * 10f );

            yield return null;
        }
    }

    private IEnumerator TurnAround( float duration )
    {
        Vector3     src     = trans.forward;
        Vector3     dst     = traveller.lineForward;

        Timer       timer   = new Timer(duration);
        while(timer)
        {
            float   frac    = EasingFunction.easeInOut.Ease( timer.progress );

            trans.forward   = Vector3.Slerp(src, dst, frac);

            yield return null;
        }

        trans.forward       = dst;
    }

    private IEnumerator Brake()
    {
        Timer       timer   = new Timer(2f);

        float       src     = travelSpeed;

        while(timer)
        {
            float   frac    = EasingFunction.easeOut.Ease( timer.progress );
            travelSpeed     = Mathf.Lerp( src, 70f, frac );
            yield return null;
        }
    }

    private IEnumerator SyncHeight()
    {
        while (true)
        {
            Vector3     targetPos       = new Vector3(trans.position.x, traveller.position.y + 30f, trans.position.z);
            trans.position              = Vector3.Lerp( trans.position, targetPos, Time.deltaTime * 3f );

            yield return null;
        }
    }

    private IEnumerator Propel()
    {
        while(true)
        {
            trans.position += heading * travelSpeed * Time.deltaTime;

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
        // Waits 2.7 s on a Timer given an extra true argument, then plays panEndSound.
        Timer       timer   = new Timer(2.7f, true);

        while (timer)
        {
            yield return null;
        }

        AudioPlayer.Blast( panEndSound );
    }
}
