/*
 * Moves the ball each frame and times its jumps to a beat, speeding both up as more blocks spawn.
 * While the game runs and allowForward is set, Update pushes the ball along z at forwardSpeed, and
 * also up along y at boostSpeed during a boost. Jump rewrites global gravity and the ball's
 * vertical velocity so each jump lasts the scaled jump time, correcting drift with the running
 * trustTime total against elapsed time. SetBoost lays out the boost road and starts the explosion
 * effects; Update calls CancelBoost near the end, and ReduceSpeed restacks the blocks, eases
 * boostSpeed to zero and restores gravity. UpdateTimeScale keeps forward speed and music speed in
 * step with timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Physics2 : MonoBehaviour
{
	/// <summary>
	/// BOOST_TIME is a static field rather than a constant because SetBoost recomputes it on every
	/// boost.
	/// </summary>
	public static float BOOST_SPEED = 200;
	public static float BOOST_TIME = 5;

	public const float BOOST_SMOOTH_TIME = 0.5f;
	public const float BOOST_ROAD_SPAN = 20f;
	public const float BOOST_START_SPEED = 70f;

	public float boostSpeed;
	public float boostStartTime;

    private Vector3 playerPosition;

	[HideInInspector]
	public float timeScale = 1;
	[HideInInspector]
	public float timeScaleRoot = 1;
	
	[HideInInspector]
	public float vspeed = 0;
	[HideInInspector]
	public float trustTime = 0;

    public Vector3 cameraFollowPosition = Vector3.zero;

	public Rigidbody rb;
	private float beginTime = 0;
	[HideInInspector]
	public int endlessMode = 0;

	/// <summary>
	/// Speed multipliers: GetTimeScale moves one step along this table for every BoosterInterval
	/// spawns and blends between neighbouring entries.
	/// </summary>
	private float[] percentIncrease = new float[] {1f, 1.1f, 1.2f, 1.3f, 1.5f, 1.75f, 2f, 2.3f};

	[HideInInspector]
	public float forwardSpeed;
	[HideInInspector]
	public bool allowForward;

	public GameObject boostRoad;
	public bool boosting = false;

	private float maxVelocity;

	private Vector3 scaleOriginal;
	private Vector3 positionOriginal;
	private Quaternion ballRotation;

	private void Awake()
	{
		scaleOriginal = transform.localScale;
		ballRotation = transform.rotation;
	}

	public void Reset()
	{
		// Only the first play (replayCount zero) drops speed back to 1 and clears endless mode;
		// replays keep the current time scale.
		if (GameController.c.replayCount == 0)
		{
			UpdateTimeScale(1f);
			timeScaleRoot = 1f;
			endlessMode = 0;
		}

		// trustTime sums the durations scheduled since beginTime; Jump compares that sum with real
		// elapsed time to stay on the beat.
		trustTime = 0f;
		beginTime = Time.time;
	}

    public void Reset_PositionScale()
    {
        transform.localScale = scaleOriginal;
		// The ball reappears one jump height above its spot, so it starts by falling onto a block.
		transform.localPosition += (Vector3.up * RemoteVariables.JumpHeight);
        transform.rotation = ballRotation;

		gameObject.SetActive(true);
    }

	private void Update()
	{
		// allowForward is set by Jump only for game jumps that are not drops, so the ball holds
		// still until the first such jump.
		if (GameController.c.game && allowForward)
		{
			playerPosition = transform.position;

			if (GameController.c.isBoost)
			{
				playerPosition.y += boostSpeed * Time.deltaTime;
				cameraFollowPosition = transform.position;
				// The boost ends BOOST_SMOOTH_TIME early, leaving room for the 0.5 s ease-out in
				// ReduceSpeed; clearing boosting in CancelBoost keeps this from firing again on
				// later frames.
				if (Time.time - boostStartTime > (BOOST_TIME - BOOST_SMOOTH_TIME) && boosting)
				{
					CancelBoost();
					Ball.b.EndBoostEffect();
				}
			}

			// forwardSpeed equals Block_SpanZ divided by the jump time, so the ball covers one
			// block span along z per jump.
			playerPosition.z += forwardSpeed * Time.deltaTime;
			transform.position = playerPosition;
		}
	}

#region Boost

	public void SetBoost()
	{
		GameController.c.ResetBonusScore();

		GameController.c.isBoost = true;
		boosting = true;
		
		// With no velocity and no gravity, only the boostSpeed term in Update moves the ball
		// vertically.
		rb.velocity = Vector3.zero;
		rb.useGravity = false;

		boostRoad.SetActive(true);
		boostSpeed = BOOST_SPEED;

		// reset the path the position
		float posY = transform.position.y;
		// Tiles go one BOOST_ROAD_SPAN apart above the ball; with the ball at y 10 the tiles land
		// at 30, 50, 70 and so on.
		for (var i = 0; i < boostRoad.transform.childCount; i++)
		{
			posY += BOOST_ROAD_SPAN;

			Transform tile = boostRoad.transform.GetChild(i);
			tile.position = Util.SetPositionXY(tile.position, 0f, posY);

			tile.gameObject.SetActive(true);
		}

		boostStartTime = Time.time;
		
		// Cuts 4.5 s down to a whole number of jumps: a jump time of 0.6 gives 4.5 % 0.6 = 0.3, so
		// the boost lasts 4.2 s, seven jumps.
		BOOST_TIME = 4.5f - (4.5f % (Spawner.s.jumpTime / timeScale));
		
		// Counting the boost as scheduled time stops the next Jump from treating the boost period
		// as lag.
		trustTime += BOOST_TIME;

        // sort the block, with low position first
        Spawner.s.blockList.Sort((a, b) => a.obj.transform.position.y.CompareTo(b.obj.transform.position.y));

        StartCoroutine(EffectExplosion());
	}

	public void CancelBoost()
	{
		boosting = false;
		StartCoroutine(ReduceSpeed());
	}

	private IEnumerator EffectExplosion()
	{
		// Holds the ball still while it is lifted 2.5 units and the explosion starts, then, after
		// a zero-second wait, rebases mouse input and centerX on the ball's new position before
		// control returns.
		boostSpeed = 0f;

		// make an explosion with the ball as center
		var pos = Ball.b.transform.position;
		pos.y += 2.5f;
		Ball.b.transform.position = pos;
		StartCoroutine(BoostSphereEffect(0.4f));

        GameController.c.isCanControl = false;

		yield return new WaitForSeconds(0f);

        GameController.c.mousePos = Input.mousePosition;
        GameController.c.centerX = Ball.b.transform.position.x;

		boostSpeed = BOOST_SPEED;

        GameController.c.isCanControl = true;
	}

    public void Shake(Transform transform, float timer)
    {
		// The shake centre is the ball's position whatever transform is passed; _Shake jitters
		// that transform within 0.3 units of it for timer seconds and then restores its rotation.
		positionOriginal = Ball.b.transform.position;
        StartCoroutine(_Shake(transform, timer));
    }

    private IEnumerator _Shake(Transform transform, float timer)
    {
        float shakeAmount = 0.3f;  
        Quaternion originalRotation = transform.rotation;
        
        if (timer > 0)
        {
            float t = 0f;
					
				    while (t < 1.0f) {
					    t += Time.deltaTime / timer;
                
                transform.position = positionOriginal + UnityEngine.Random.insideUnitSphere * shakeAmount;
						    yield return null;
					    }
        }
        transform.rotation = originalRotation;
    }

	private IEnumerator ReduceSpeed()
	{
		// stop boost 
		// re-reaize the blocks
		Spawner.s.ResetBlockSize(0f);
        Spawner.s.PrepareStage(false, true);
		var posY = transform.position.y - 0.15f * RemoteVariables.Block_Span;

		// reset platform
		Spawner.s.extraPositionY = 0f;
		for (var i = 0; i < Spawner.s.blockList.Count; i++)
		{
			// The fifth block is also moved under the ball's x when the ball is within
			// GetMaxDistance of x = 0; every other block keeps its x.
			if (i == 4 && Mathf.Abs(transform.position.x) < Spawner.s.GetMaxDistance())
				Spawner.s.blockList[i].obj.transform.position = Util.SetPositionXY(Spawner.s.blockList[i].obj.transform.position, transform.position.x, posY);
			else
				Spawner.s.blockList[i].obj.transform.position = Util.SetPositionY(Spawner.s.blockList[i].obj.transform.position, posY);
			Spawner.s.ResetBlockState(Spawner.s.blockList[i]);

			posY += RemoteVariables.Block_Span;
			// Once the loop ends, maxPosition holds the position of the last, highest block.
			Spawner.s.maxPosition = Spawner.s.blockList[i].obj.transform.position;
		}

		// reset roads
		for (var i = 0; i < boostRoad.transform.childCount; i++)
		{
			var tile = boostRoad.transform.GetChild(i);
			// Tiles above the point four block spans below the ball are hidden now; the whole road
			// is switched off once the ease-out ends.
			if (tile.position.y > transform.position.y - (RemoteVariables.Block_Span * 4))
				tile.gameObject.SetActive(false);
		}

		StartCoroutine(ReduceSpeedEffect(0.4f));
        
		// styop boost and reduces the speed
		var t = 0f;
		// isBoost stays true during this loop, so Update keeps applying the shrinking boostSpeed
		// until gravity takes over.
		while (t < BOOST_SMOOTH_TIME)
		{
			t += Time.deltaTime;
			boostSpeed = Mathf.Lerp(BOOST_SPEED, 0f, t / BOOST_SMOOTH_TIME);
			yield return null;
		}
		
		GameController.c.isBoost = false;
		rb.useGravity = true;

		boostRoad.SetActive(false);

        yield break;
	}

	/// <summary>
	/// Drops the camera's local y from 6 to -3 over timer seconds, the reverse of the camera move
	/// in ReduceSpeedEffect.
	/// </summary>
	private IEnumerator BoostSpeedEffect(float timer)
	{
		if (timer > 0f)
		{
			float t = 0f;
			
			while (t < 1.0f) {
				t += Time.deltaTime / timer;

				var cPos = Follow.f.mainCamera.transform.localPosition;
				cPos.y = Mathf.Lerp(6f, -3f, t);
				Follow.f.mainCamera.transform.SetLocalPosition(cPos);
				yield return null;
			}
		}
	}

    /// <summary>
    /// After 0.2 s, fades both glows in from alpha 0 to 0.5 while growing glowEffect_0 from scale 0
    /// to 1.
    /// </summary>
    private IEnumerator BoostCircleEffect(float timer)
    {
        yield return new WaitForSeconds(0.2f);

		var color = Color.white;
		color.a = 0f;

		Follow.f.glowEffect_0.color = color;
		Follow.f.glowEffect_1.color = color;

    	Follow.f.glowEffect_0.transform.SetScale(0f);
		Follow.f.glowEffect_0.gameObject.SetActive(true);

		if (timer > 0f)
		{
			float t = 0f;
			
			while (t < 1.0f) {
				t += Time.deltaTime / timer;

				color.a = Mathf.Lerp(0f, 0.5f, t);
				Follow.f.glowEffect_0.color = color;
				Follow.f.glowEffect_1.color = color;

				var scale = Mathf.Lerp(0, 1, t);
				Follow.f.glowEffect_0.transform.SetScale(scale);
				yield return null;
			}
		}
        Follow.f.glowEffect_0.transform.SetScale(1f);
    }
    
    /// <summary>
    /// Places the explosion on the ball and, over timer seconds, grows it from scale 1 to 15 while
    /// fading its two sprites from alpha 1 to 0.5, then hides it.
    /// </summary>
    private IEnumerator BoostSphereEffect(float timer)
    {
		StartCoroutine(BoostCircleEffect(0.5f));

		Follow.f.explosionEffect.SetPosition(Ball.b.transform.position, Space.World);
		Follow.f.explosionEffect.SetScale(1f);
		Follow.f.explosionEffect.gameObject.SetActive(true);

		Color color = Color.white;
		float maxAlpha = 1.0f;
		color.a = maxAlpha;

		var spr_0 = Follow.f.explosionEffect.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
		var spr_1 = Follow.f.explosionEffect.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
		spr_0.color = color;
		spr_1.color = color;

		if (timer > 0f)
		{
			float t = 0f;
			
			while (t < 1.0f) {
				t += Time.deltaTime / timer;

				var scale = Mathf.Lerp(1, 15, t);
				Follow.f.explosionEffect.transform.SetScale(scale);

				color.a = Mathf.Lerp(maxAlpha, 0.5f, t);
				spr_0.color = color;
				spr_1.color = color;

				yield return null;
			}
		}
		Follow.f.explosionEffect.gameObject.SetActive(false);
	}

    /// <summary>
    /// Fades the glows from 0.5 to 0, grows glowEffect_0 from 1 to 10 and raises the camera's local
    /// y from -3 back to 6.
    /// </summary>
    private IEnumerator ReduceSpeedEffect(float timer)
    {
		var color = Color.white;
		color.a = 0.5f;

		Follow.f.glowEffect_0.color = color;
		Follow.f.glowEffect_1.color = color;
		Follow.f.glowEffect_0.transform.SetScale(1f);
		if (timer > 0f)
		{
			float t = 0f;
			
			while (t < 1.0f) {
				t += Time.deltaTime / timer;

				color.a = Mathf.Lerp(0.5f, 0f, t);
				Follow.f.glowEffect_0.color = color;
				Follow.f.glowEffect_1.color = color;

				var scale = Mathf.Lerp(1, 10, t);
				Follow.f.glowEffect_0.transform.SetScale(scale);
                
                var cPos = Follow.f.mainCamera.transform.localPosition;
                cPos.y = Mathf.Lerp(-3f, 6f, t);
                Follow.f.mainCamera.transform.SetLocalPosition(cPos);
				yield return null;
			}
		}
		Follow.f.glowEffect_0.gameObject.SetActive(false);
	}

#endregion

	public bool Jump(bool hyperJump = false, bool drop = false)
	{
		// Base jump time shrinks as timeScale grows; a hyper jump is 2.8 times as high and takes
		// twice as long.
		var jumpTime = Spawner.s.jumpTime / timeScale;

		var jumpHeight = RemoteVariables.JumpHeight;

		if (hyperJump)
		{
			jumpHeight *= 2.8f;
			jumpTime *= 2f;
		}

		var currentJumpTime = jumpTime;

		if (GameController.c.game && !drop)
		{	
			cameraFollowPosition = transform.position;
			// Stage is repeated n times
			if (!SuperpoweredSDK.instance.IsPlaying())
			{
				if (GameController.c.GetScore() > RemoteVariables.Block_Total)
				{
					Spawner.s.PlayMusic(false);

					trustTime = 0;
					beginTime = Time.time;
					timeScaleRoot = timeScale;
					endlessMode += 1;
				}

				if (!allowForward)
				{
					Spawner.s.PlayMusic(GameController.c.replayCount > 0);
				}
			}

			/* 
				Velocity control
				1. Velocity up
						1) Spawner.s.spawnCount >= RemoteVariables.BoosterInterval
						2) Reduced time = ((Time.time - beginTime) - trustTime)
				2. Velocity control
						1) Reduced time = ((Time.time - beginTime) - trustTime)
			*/

			if (Spawner.s.spawnCount >= RemoteVariables.BoosterInterval)
			{
				UpdateTimeScale(GetTimeScale());
			}

			// trustTime becomes the moment this jump should land, so currentJumpTime is the time
			// left until then. With jumpTime 0.5, trustTime 5.0 and 4.6 s elapsed, 0.4 s is left;
			// under 0.25 a whole extra jump is added.
			trustTime += jumpTime;
			currentJumpTime = trustTime - ((Time.time - beginTime));

			// If the jump time is less than 50% of the average, 
			// increase the jump time, which is reduced by 50%, by the original jump time.
			if (currentJumpTime < jumpTime * 0.5f)
			{
				currentJumpTime += jumpTime;
				trustTime += jumpTime;
			}

			// Only a fifth of the drift is corrected per jump: 0.4 becomes (0.4 - 0.5) / 5 + 0.5 =
			// 0.48.
			currentJumpTime = ((currentJumpTime - jumpTime) / 5) + jumpTime;
			Spawner.s.savedMusicTime = SuperpoweredSDK.instance.GetPosition();
			allowForward = true;
		}
		else
		{
			// Drops and jumps outside the game stop forward motion in Update.
			allowForward = false;
		}

		// Set to return to the original location at the same time and the same speed.
		var v = rb.velocity;
		var gravityY = -(8f*jumpHeight) / (currentJumpTime * currentJumpTime);

		// The ball rises jumpHeight and lands on a block one Block_Span higher, so flight time is
		// (maxY + minY) / sqrt(g); solving for g gives the squared value below. jumpHeight below
		// Block_Span makes minY NaN.
		var maxY = Mathf.Sqrt(2f * jumpHeight);
		var minY = Mathf.Sqrt(2f * (jumpHeight - RemoteVariables.Block_Span));
		var gravity = (maxY + minY) / currentJumpTime; 	
		gravityY = -Mathf.Pow(gravity, 2);

		// Set Gravity
		var vGravity = Physics.gravity;
		vGravity.y = gravityY;
		Physics.gravity = vGravity;
		
		// Launch speed g times rise time equals sqrt(2 g h), so the apex is exactly jumpHeight
		// above the start.
		v.y = Mathf.Abs(gravityY) * GetDropTime(jumpHeight);

		// A drop only changes gravity and keeps the ball's current velocity.
		if (!drop)
			rb.velocity = v;

		maxVelocity = Mathf.Abs(v.y);

		return true;
	}

	/// <summary>
	/// Uses the current Physics.gravity, so it must run after Jump has set gravity.
	/// </summary>
	private float GetDropTime(float height)
	{
		// h = 1/2 * g * t^2
		// t = sqrt(2h / g);
		return Mathf.Sqrt(2f * height / (-1f * Physics.gravity.y));
	}

	private float GetDropHeight(float t)
	{
		// h = 1/2 * g * t^2
		return -1f * Physics.gravity.y * t * t / 2f;
	}
	
	private float GetGravity(float height, float t)
	{
		// h = 1/2 * g * t^2
		// g = 2h / t^2
		return -2 * height / (t * t);
	}

	public float GetJumpTime()
	{
		return Spawner.s.jumpTime / timeScale;
	}

	private void UpdateTimeScale(float scale)
	{
		timeScale = scale;
		// Music playback speed is set to the same factor as the jump timing so beats stay aligned.
		forwardSpeed = RemoteVariables.Block_SpanZ / GetJumpTime();
		SuperpoweredSDK.instance.SetSpeed(timeScale);
    }
    
	private float GetTimeScale()
	{
		var scale = 0;
		var remain = 0f;
		
		// With BoosterInterval 10 and spawnCount 25, scale is 2 and remain 5, giving Lerp(1.1,
		// 1.2, 0.5) = 1.15; from scale 7 up the result is the last entry, 2.3.
		scale = Spawner.s.spawnCount / RemoteVariables.BoosterInterval;
		remain = Spawner.s.spawnCount % RemoteVariables.BoosterInterval;

		if (scale > 0 && scale < percentIncrease.Length - 1)
		{
			return Mathf.Lerp(percentIncrease[scale - 1], percentIncrease[scale], remain / RemoteVariables.BoosterInterval);
		}
		else if (scale == 0)
		{
			return 1f;
		}
		return percentIncrease[percentIncrease.Length -1];
	}
}
