/*
 * Changes the disk artwork every 10 seconds with a half-second cross-fade. disk1 always holds the
 * current sprite. On each change, disk2 takes the old sprite and fades out while disk1 fades in
 * with the next one. disk2 is then hidden and the coroutine starts itself again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiskIcons : MonoBehaviour
{
    public Image disk1;
    public Image disk2;

    public Sprite[] diskIcons;

    int selected = 0;

    void Start()
    {
        selected = Random.Range(0, diskIcons.Length);
        disk1.sprite = GetSprite();
        disk2.gameObject.SetActive(false);

        StartCoroutine(Change());
    }

    Sprite GetSprite()
    {
        // Steps to the next sprite and wraps back to 0 after the last one.
        selected++;
        if (selected == diskIcons.Length)
        {
            selected = 0;
        }
        return diskIcons[selected];
    }


    IEnumerator Change()
    {
        yield return new WaitForSeconds(10);

        disk2.gameObject.SetActive(true);

        disk2.sprite = disk1.sprite;
        disk1.sprite = GetSprite();

        disk1.canvasRenderer.SetAlpha(0);
        disk2.canvasRenderer.SetAlpha(1);

        float time = 0.5f;

        disk2.CrossFadeAlpha(0, time, false);
        disk1.CrossFadeAlpha(1, time, false);

        yield return new WaitForSeconds(time);

        disk2.gameObject.SetActive(false);

        StartCoroutine(Change());
    }
}
