/*
 * A checkpoint line that, when the ball enters it, plays the checkpoint sound and slides its Text
 * and Line children apart for half a second. It then puts them back and disables itself, and
 * OnEnable clears the hiding flag so that a reused line can fire again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Description: 게임 도중 지나갈 라인을 설정해주는 작업
public class LineBreak : MonoBehaviour {
    private GameObject text;
    private GameObject line;
    private Vector3 originalText;
    private Vector3 originalline;   
    void Start(){
        text = transform.Find("Text").gameObject;
        line = transform.Find("Line").gameObject;
        // These local positions are saved once in Start and restored after each slide.
        originalText = text.transform.localPosition;
        originalline = line.transform.localPosition;
    }

    private bool isHiding = false;
    void OnEnable()
    {
        isHiding = false;
    }
	void OnTriggerEnter (Collider col)
	{
		if (col.gameObject.name == "Ball" && !isHiding)
		{
            StartCoroutine(Hide());
            SoundManager.instance.PlayCheckPoint();
            // Stops a second contact from starting another slide while one is running.
            isHiding = true;

        }
	}

    private IEnumerator Hide(float time = 0.5f)
    {
        float t = 0;    
        while(t < time)
        {
            t += Time.deltaTime;
            // Both children move in world space at 100 units per second, the text to the left and
            // the line to the right.
            text.transform.position += Vector3.left * Time.deltaTime * 100;
            line.transform.position += Vector3.right * Time.deltaTime * 100;
            yield return null;
        }
        text.transform.localPosition = originalText;
        line.transform.localPosition = originalline;
        // Positions are restored before disabling, so the line looks right when it is enabled
        // again.
        gameObject.SetActive(false);
    }
}
