/*
 * Drives one platform's position every frame: a fly-in fall from 20 units above, a back-and-forth
 * sway along curve_moving around Spawner.s.axisX, a short sag shaped by curve, and a switching
 * slide to the mirror side of the axis. While the fly-in runs it overrides sway, sag and
 * switching. Durations for sway and switching shrink as the ball's timeScale grows.
 */
using UnityEngine;

public class PlatformJoker : MonoBehaviour
{
    /// <summary>
    /// Multiplies every platform's switchingSign, so flipping it reverses the switching direction
    /// of all platforms at their next Switching call.
    /// </summary>
    public static int switchingSignGlobal = -1;

    private bool forward = false;
	private bool isMoving = false;
	private bool isSwitching = false;

	private float sinkTime = 0f;
    public AnimationCurve curve;
    public AnimationCurve curve_moving;
    
	private float flyTime = 0f;
	private Vector3 flyStartPosition;
	private Vector3 flyEndPosition;
	
    [HideInInspector]
	public float center = 0f;
	[HideInInspector]
	public float distance = 0f;
	
	private float t = 0f;
	private float movingTime;

	private float y;

	public Vector3 move = new Vector3(0.1f, 0f, 0f);
	
	private float switchingTime;
	private float switchingUpdate;
	
	private float switchingStartPosition;
	private float switchingEndPosition;
	public int switchingSign = 1;
	public void Moving(bool isMoving, bool forward = false, bool isPingPong = false)
	{
		this.isMoving = isMoving;
		this.forward = forward;

		// Random starting phase between 0 and 1 so moving platforms are not in step.
		t = Random.Range(0f, 100f) / 100f; // Moving Start Random Range

		// Higher timeScale makes the sway faster.
		movingTime = RemoteVariables.Block_MovingTime / GameController.c.b.ph.timeScale;
		center = Spawner.s.axisX;
		distance = Spawner.s.GetMaxDistance();
	}
	
	public void Switching(bool isEnable)
	{
		isSwitching = isEnable;
		if (isSwitching)
		{
			// A finished slide starts from the current x and targets its mirror across axisX: axis
			// 0, x 2 and signs 1 and -1 give -2. Mid-slide, the target is recomputed and the
			// platform snaps to the mirror of that target.
			if (switchingUpdate >= switchingTime)
			{
				switchingStartPosition = transform.position.x;
				switchingEndPosition = (Mathf.Abs(switchingStartPosition - Spawner.s.axisX) * switchingSign * switchingSignGlobal) + Spawner.s.axisX;
			}
			else
			{
				switchingEndPosition = (Mathf.Abs(switchingStartPosition - Spawner.s.axisX) * switchingSign * switchingSignGlobal) + Spawner.s.axisX;
				switchingStartPosition = ((switchingEndPosition - Spawner.s.axisX) * -1f) + Spawner.s.axisX;

                var tPos = transform.position;
                tPos.x = switchingStartPosition;
                transform.position = tPos;
			}

			// A switching slide takes one third of the scaled jump time.
			switchingTime = Spawner.s.jumpTime / 3f / GameController.c.b.ph.timeScale;
			switchingUpdate = 0f;
		}
	}
	
	public void SinkEffect()
	{
		sinkTime = 1f;
		y = transform.position.y;
	}
	
	public void FlyEffect()
	{
		if (GameController.c.game)
		{
			flyStartPosition = transform.position + (Vector3.up * 20);
            flyEndPosition = transform.position;
			transform.position = flyStartPosition;
			flyTime = 0.5f;
		}
	}

	private void Update()
	{
		var position = transform.position;
		if (flyTime > 0)
		{
			flyTime -= Time.deltaTime;
			// flyTime counts down from 0.5, so twice it runs from 1 to 0: the platform falls from
			// flyStartPosition to flyEndPosition.
			position = Vector3.Lerp(flyEndPosition, flyStartPosition, flyTime * 2);
		}
		else if (flyTime < 0f)
		{
			position = flyEndPosition;
			flyTime = 0;
		}
		else 
		{
			if (isMoving)
			{
				// t ping-pongs between 0 and 1; the backward branch evaluates the curve at 1 - t
				// and negates it, mirroring the sway onto the other side of center.
				if (forward && t > 1.0f)
				{
					forward = false;
				}
				else if (!forward && t < 0f)
				{
					forward = true;
				}

				if (forward)
				{	
                    t += Time.deltaTime / movingTime;
                    position.x = curve_moving.Evaluate(t) * distance + center;
				}
				else
				{
                    t -= Time.deltaTime / movingTime;
                    position.x = (-1f) * curve_moving.Evaluate(1f - t) * distance + center;
				}
			}

			if (sinkTime > 0)
			{
				// sinkTime falls by 7 per second, so the sag runs curve from 1 down to 0 in about
				// a seventh of a second.
				sinkTime -= Time.deltaTime * 7f;
                var sag = curve.Evaluate(sinkTime) * RemoteVariables.Block_Sag;
				position.y = y + sag; 
            }
            
			// Runs after the sway, so a switching slide overrides any sway x for this frame.
			if (switchingUpdate < switchingTime && GameController.c.game)
			{
				switchingUpdate += Time.deltaTime;
				position.x = Mathf.Lerp(switchingStartPosition, switchingEndPosition, switchingUpdate / switchingTime);
			}
		}
		transform.position = position;
	}

    private void OnDisable()
    {
        // Clearing the timers keeps a re-enabled platform from resuming a half-finished sag or
        // fly-in.
        sinkTime = 0;
        flyTime = 0;
    }
}
