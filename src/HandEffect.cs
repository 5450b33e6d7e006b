/*
 * Switches emission between the left and right hand particle systems depending on the object's
 * horizontal movement. This runs only while the left system is playing.
 */
using UnityEngine;

public class HandEffect : MonoBehaviour 
{
    public ParticleSystem left, right;
    /// <summary>
    /// Emission modules are cached in Start; setting rateOverTime through these struct handles
    /// changes the particle systems themselves.
    /// </summary>
    ParticleSystem.EmissionModule leftEmi, rightEmi;
    /// <summary>
    /// x-position from the previous frame; it starts at 0, so the first comparison is against the
    /// origin.
    /// </summary>
    float x;
    // Use this for initialization
    void Start ()
    {
        leftEmi = left.emission;
        rightEmi = right.emission;
    }
	
    // Update is called once per frame
    void Update () 
    {
        if (left.isPlaying)
        {
            // Moving right emits only from the right system at 1.8 per second. A frame with no
            // movement or leftward movement emits only from the left.
            if (((transform.position.x) - x) > 0)
            {
                leftEmi.rateOverTime = 0f;
                rightEmi.rateOverTime = 1.8f;
            }
            else
            {
                leftEmi.rateOverTime = 1.8f;
                rightEmi.rateOverTime = 0f;
            }
            
            x = transform.position.x;
        }
    }
}
