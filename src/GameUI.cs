/*
 * Plays the two hand particle effects 0.1 seconds after this panel is enabled and stops them when
 * it is disabled. The current location reads PREPARE_GAME while the panel is shown and PLAY_GAME
 * once it is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    public HandEffect handEffect;

    // Use this for initialization
    void OnEnable()
    {
        StartCoroutine(DelayPlay());
        
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.PREPARE_GAME);
    }

    IEnumerator DelayPlay()
    {
        yield return new WaitForSeconds(0.1f);
        handEffect.left.Play();
        handEffect.right.Play();
    }

    void OnDisable()
    {
        handEffect.left.Stop();
        handEffect.right.Stop();
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.PLAY_GAME);
    }

}
