/*
 * Shakes the hourly gift button and shows its countdown. The gift counts as available once more
 * than 30 minutes have passed since the stored gift time. While it is available, Update jitters
 * the position and rotation with a decaying intensity, then pauses one second through Shake and
 * starts again. Otherwise the transform is held at its original pose. Every frame the label shows
 * either the remaining "mm : ss" or the localized FREE text, and the sprite switches between
 * inactive and active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItweenShakeEffect : MonoBehaviour 
{
    /// <summary>
    /// Intensity falls by 0.002 a frame from 0.2, so each burst lasts about 100 frames before the
    /// one-second pause.
    /// </summary>
    float shake_decay = 0.002f;
    float shake_intensity = 0.2f;
    Vector3 originPosition;
    Quaternion originRotation;
    float temp_shake_intensity = 0;
    /// <summary>
    /// Set while the Shake coroutine is pending, so only one pause runs at a time.
    /// </summary>
    bool waitsharking;
    public UnityEngine.UI.Image giftImg;
    public Sprite active, inactive;
    public UnityEngine.UI.Text text;

    string freeText = string.Empty;
    string TIMEFORMAT = "{0:00} : {1:00}";
    
    void Start()
    {
        originPosition = transform.localPosition;
        originRotation = transform.localRotation;

        freeText = LocalizationManager.instance.GetLocalizedValue("FREE");
    }

    void OnEnable()
    {
        if (isShake())
        {
            temp_shake_intensity = shake_intensity;
            waitsharking = false;
        }
    }
    
    void Update()
    {
        if (isShake())
        {
            if (temp_shake_intensity > 0)
            {
                // The offset reaches up to 0.2 × 20 = 4 units at the start of a burst and shrinks
                // as the intensity decays.
                transform.localPosition = originPosition + UnityEngine.Random.insideUnitSphere * temp_shake_intensity * 20;
                transform.localRotation = new Quaternion(
                    originRotation.x + UnityEngine.Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f,
                    originRotation.y + UnityEngine.Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f,
                    originRotation.z + UnityEngine.Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f,
                    originRotation.w + UnityEngine.Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f);
                temp_shake_intensity -= shake_decay;
            }
            else if (!waitsharking)
            {

                waitsharking = true;
                StartCoroutine(Shake());
            }
        }
        else
        {
            transform.localPosition = originPosition;
            transform.localRotation = originRotation;
        }

        // update text
        DateTime last = DateTime.Parse(Configuration.GetHourlyGiftTime());
        double pass = (DateTime.Now - last).TotalSeconds;
        // Remaining seconds of the 30-minute wait: 1000 s after the stored time leaves 800 s,
        // shown as "13 : 20".
        double timer = 30 * 60 - pass;

        if (timer > 0)
        {
            text.text = string.Format(TIMEFORMAT, (int)(timer / 60), (int)(timer % 60));
            giftImg.sprite = inactive;            
        }
        else
        {
            text.text = freeText;
            giftImg.sprite = active;
        }
    }

    IEnumerator Shake()
    {
        yield return new WaitForSeconds(1.0f);
        temp_shake_intensity = shake_intensity;
        waitsharking = false;
    }

    /// <summary>
    /// Returns the same 30-minute test the countdown uses; it is static and needs no instance.
    /// </summary>
    public static bool isShake()
    {
        DateTime last = DateTime.Parse(Configuration.GetHourlyGiftTime());
        double pass = (DateTime.Now - last).TotalSeconds;
        return pass > 30 * 60; // (in second)
    }
}
