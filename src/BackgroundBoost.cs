/*
 * Shows one faint background shape per run, drifting upward behind the UI. Each run picks an arrow
 * about 30% of the time, otherwise a triangle, then a random start point, scale, duration and
 * colour. The shape fades in to a low alpha while it slides straight up. When the move finishes,
 * another run starts if GameController.c reports boost, so runs repeat while boost lasts.
 * StopAnimation fades the shape out over half a second and then stops every coroutine on the
 * object, which ends that repeat. Start must run before RunAnimation because it fills the colour
 * list and loads the shared sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundBoost : MonoBehaviour {
	Image image;

	/// <summary>
	/// Peak alpha, 20/255 (about 8% opacity), that the fades reach; it replaces the alpha stored in
	/// the chosen colour.
	/// </summary>
	const float maxAlpha = 20f/255f;
	/// <summary>
	/// Unscaled height of the sliced arrow; at scale 0.2 to 0.4 it spans 3000 to 6000 units.
	/// </summary>
	private float arrowHeight = 15000;
	private float screenHeight, screenWidth;
	private float startWidth, endWidth;
	private Vector3 startPos, endPos;
    private List<Color> colors;
    /// <summary>
    /// Colour chosen by the latest Load call; the fade coroutines copy it and change only its
    /// alpha.
    /// </summary>
    private Color color;

    private float playTime;
	bool isFinishAnimation;

	/// <summary>
	/// Static, so both sprites are shared by every instance and loaded from Resources only by the
	/// first Start that finds them null.
	/// </summary>
	static Sprite arrowSpr;
	static Sprite arrowTri;

	void Start() {
		screenHeight = 720;
		screenWidth = 480;
		image = this.gameObject.GetComponent<Image>();

        colors = new List<Color>();

        color = Color.white;
        color.a = 5f / 255f;
        colors.Add(color);
        color = Color.white;
        color.a = 5f / 255f;
        colors.Add(color);
        color = Color.white;
        color.a = 5f / 255f;
        colors.Add(color);
        color = Color.white;
        color.a = 5f / 255f;
        colors.Add(color);

        if (arrowSpr == null) {
			arrowSpr = Resources.Load("Images/arrow", typeof(Sprite)) as Sprite;
		}
		if (arrowTri == null) {
			arrowTri = Resources.Load("Images/triangle", typeof(Sprite)) as Sprite;
		}
	}

	public void RunAnimation() {
		isFinishAnimation = false;
		// True for 30 of the 100 possible values, giving an arrow about 30% of the time.
		var checkArrow = RandomByPercent(30);
		if (checkArrow) {
			LoadArrow();
		}
		else {
			LoadTriangle();
		}
	}

	public void StopAnimation()
	{
        StartCoroutine(PlayAnimationFadeOut(0, 0.5f));
	}

	void LoadArrow() {
		float height = arrowHeight;
		float scale = (Random.Range(200f, 400f)) / 1000f;
		startPos.x = Random.Range(-screenWidth/2f, screenWidth/2f);
		// With scale 0.3, half the scaled arrow is 7500 × 0.3 = 2250, so start y falls between
		// -540 - 2250 = -2790 and -2250.
		startPos.y = Random.Range(-screenHeight/4 * 3, 0) - (arrowHeight/2) * scale;
		endPos.x = startPos.x;
		endPos.y = screenHeight * 3;
		image.sprite = arrowSpr;
		image.type = Image.Type.Sliced;
		image.rectTransform.sizeDelta = new Vector2(140, height);
		transform.SetScale(scale);
		// Duration from 3 to 5 seconds.
		playTime = Random.Range(300f, 500f) / 100f;
		// The integer overload excludes its maximum, so index stays within 0 to Count - 1.
		int index = UnityEngine.Random.Range(0, colors.Count);
		image.color = colors[index];
        color = colors[index];

        StartCoroutine(PlayAnimationMove(playTime));
	}

	void LoadTriangle() {
		startPos.x = Random.Range(-screenWidth/2f, screenWidth/2f);
		// Triangle starts between -1440 and 0 and ends at 1080, at scale 0.1 to 0.5.
		startPos.y = Random.Range(-screenHeight * 2f, 0);
		endPos.x = startPos.x;
		endPos.y = screenHeight * 1.5f;
		float scale = (Random.Range(100f, 500f)) / 1000f;
		image.sprite = arrowTri;
		image.type = Image.Type.Simple;
		image.rectTransform.sizeDelta = new Vector2(140, 140);
		transform.SetScale(scale);
		playTime = Random.Range(300f, 500f) / 100f;
		int index = UnityEngine.Random.Range(0, colors.Count);
		image.color = colors[index];	
        color = colors[index];
        StartCoroutine(PlayAnimationMove(playTime));
	}

	IEnumerator PlayAnimationMove(float timer)
    {
        // Start fully transparent so the jump to startPos and the delay are not visible.
        Color _color = color;
        _color.a = 0;
        image.color = _color;
        
        transform.SetLocalPosition(startPos);

        // Delay of 0 to 1.5 seconds, so instances started together do not move in step.
        float ranDelay = UnityEngine.Random.Range(0f, 150f) / 100f;
        yield return new WaitForSeconds(ranDelay);
        // The fade-in runs as a separate coroutine, in parallel with the move below.
        StartCoroutine(PlayAnimationFadeIn(0, 0.5f));

        if (timer > 0)
        {
            float t = 0;
            while (t < 1)
            {
                // Each frame advances t by its share of the duration; t can pass 1, but
                // Vector3.Lerp clamps it, so the last frame lands exactly on endPos.
                t += Time.deltaTime / timer;
                transform.SetLocalPosition(Vector3.Lerp(startPos, endPos, t));
                yield return null;
            }
        }

        // Without boost the shape stays at endPos at maxAlpha and no new run starts.
        if (GameController.c && GameController.c.isBoost) RunAnimation();
    }

    IEnumerator PlayAnimationFadeIn(float delay, float timer)
    {
        yield return new WaitForSeconds(delay);
        Color _color = color;
        _color.a = 0;
        image.color = _color;

        if (timer > 0)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / timer;
                _color.a = Mathf.Lerp(0, maxAlpha, t);
                image.color = _color;
                yield return null;
            }
        }
        _color.a = maxAlpha;
        image.color = _color;
    }

    IEnumerator PlayAnimationFadeOut(float delay, float timer)
    {
        yield return new WaitForSeconds(delay);
        Color _color = color;
        _color.a = maxAlpha;
        image.color = _color;

        if (timer > 0)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / timer;
                _color.a = Mathf.Lerp(maxAlpha, 0, t);
                image.color = _color;
                yield return null;
            }
        }
        _color.a = 0;
        image.color = _color;
        // Also ends a move still in progress, a pending fade-in and a chained run, so nothing
        // restarts after the fade-out.
        StopAllCoroutines();
    }
    
	/// <summary>
	/// Random.Range(0, 100) yields 0 to 99, so percent 30 is true for values 0 to 29.
	/// </summary>
	bool RandomByPercent(int percent) {		
		int value = Random.Range(0, 100);
		
		if (value >= 0 && value < percent) {
			return true;
		}

		return false;
	}
}
