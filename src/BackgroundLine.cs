/*
 * Flashes a thin vertical UI line at a random horizontal spot. Each RunAnimation call picks an x,
 * usually near the centre, plus a random colour and starting width. After a short delay, the width
 * shrinks to zero over 0.3 seconds. Start must run first to fill the colour list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundLine : MonoBehaviour {
	private BackgroundLineState backgroundState;
	Image image;

	Vector3 linePos = Vector3.zero;
	private float screenWidth;
	private float startWidth, endWidth;
    private List<Color> colors;
    private Color color;

    void Start() {
		screenWidth = 480;
		image = this.gameObject.GetComponent<Image>();

        colors = new List<Color>();

        color = Color.white;
        color.a = 15f / 255f;
        colors.Add(color);
        color = Color.green;
        color.a = 15f / 255f;
        colors.Add(color);
        color = Color.cyan;
        color.a = 15f / 255f;
        colors.Add(color);
        color = Color.yellow;
        color.a = 15f / 255f;
        colors.Add(color);
    }

	public void RunAnimation() {
		// 80% of lines fall in the middle band from -120 to 120. The rest split evenly between
		// -240 to -120 and 120 to 240.
		var checkMiddle = RandomByPercent(80);
		if (checkMiddle) {
			linePos.x = Random.Range(-screenWidth/4, screenWidth/4);
		}
		else {
			var checkLeft = RandomByPercent(50);
			if (checkLeft) {
				linePos.x = Random.Range(-screenWidth/2, -screenWidth/4);
			}
			else {
				linePos.x = Random.Range(screenWidth/4, screenWidth/2);
			}
		}
		
		// Width of 0 to 70 that shrinks to 0, so each line ends invisible.
		startWidth = Random.Range(0f, 70f);
		endWidth = 0;
        int index = UnityEngine.Random.Range(0, colors.Count);
        image.color = colors[index];
		transform.localPosition = linePos;
		// Each line lasts 0.3 seconds after a random delay of up to 1 second; a new line ends the
		// one still running.
		StopAllCoroutines();
		StartCoroutine(_RunAnimation(0.3f));

	}

	IEnumerator _RunAnimation(float timer) {
		float ranDelay = UnityEngine.Random.Range(0f, 100f) / 100f;
		yield return new WaitForSeconds(ranDelay);
		if (timer > 0) {
            float t = 0;
		   	while( t < 1 ){
				t += Time.deltaTime/timer;
				float width = Mathf.Lerp(startWidth, endWidth, t);
				// Changes only the horizontal size; height stays as laid out.
				image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Random.Range(0, 100) yields 0 to 99, so percent 80 is true for values 0 to 79.
	/// </summary>
	bool RandomByPercent(int percent) {		
		int value = Random.Range(0, 100);
		
		if (value >= 0 && value < percent) {
			return true;
		}

		return false;
	}
}
