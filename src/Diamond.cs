/*
 * A collectible whose pickup happens in two steps: a trigger contact with the ball only marks it,
 * and a later CheckEat call performs the eat. Eating credits one or two diamonds, plays a sound
 * and shows a burst before hiding, and Show resets it for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Diamond : MonoBehaviour
{

    public ParticleSystem effect;
    public GameObject model;
    public GameObject highlight;
    private bool eating;
    public bool x2; // counts as two diamonds

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void Show()
    {
        eating = false;
        model.SetActive(true);
        highlight.SetActive(true);
        gameObject.SetActive(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        // The model check keeps a diamond that is already bursting from being marked again.
        if (other.gameObject.name == "Ball" && model.activeSelf == true)
        {
            eating = true;
        }
    }

    public void CheckEat()
    {
        if (eating && gameObject.activeSelf)
        {
            Eat();
            // Cleared after Eat so that repeated CheckEat calls credit the diamond once.
            eating = false;
        }
    }

    private void Eat()
    {
        
        int diamond_count = 1;
        if (x2)
        {
            diamond_count *= 2;
        }
        TopBar.instance.UpdateDiamond(diamond_count, Income_Type.NONE);
        GameController.c.diamond += diamond_count;
        SoundManager.instance.PlayDiamond();
        StartCoroutine(BrustEffect());
    }

    IEnumerator BrustEffect()
    {
        model.SetActive(false);
        highlight.SetActive(false);
        // Re-parents the effect under this diamond, keeping its local position, rotation and
        // scale.
        effect.transform.SetParent(transform, false);
        effect.Play();
        // The whole object is hidden one second later, after the burst has played.
        yield return new WaitForSeconds(1);
        Hide();
    }
}
