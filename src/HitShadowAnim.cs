/*
 * Scales its object from 0.3 to 0.57 over 0.1 seconds each time ActiveAnim is called, and Prepare
 * returns it to the small size.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HitShadowAnim : MonoBehaviour
{
    /// <summary>
    /// Starts at 1, above time, so nothing animates until ActiveAnim is called.
    /// </summary>
    private float t = 1;
    private float time = 0.1f;

    private Vector3 start = new Vector3(0.3f, 0.3f, 1);
    private Vector3 end = new Vector3(0.57f, 0.57f, 1);
    public void Prepare()
    {
        transform.localScale = start;
    }
    public void ActiveAnim()
    {
        t = 0;
    }

    private void Update()
    {
        if (t < time)
        {
            t += Time.deltaTime;
            // On the last frame t/time can exceed 1, but Lerp clamps it so the scale stops at end.
            transform.localScale = Vector3.Lerp(start, end, t/time);
        }
    }
}
