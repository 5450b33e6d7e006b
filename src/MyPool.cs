using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed ring of 10 pickup sprites, and Spawn reuses the oldest one even while it is still shown.
/// </summary>
public class MyPool : MonoBehaviour {
    const int DEFAULT_POOL_SIZE = 10;

    public static Queue<SpriteRenderer> queue;

    public static void Init(GameObject prefab) {

        queue = new Queue<SpriteRenderer>();

        // Instantiate objects as children of pool manager
        // and add them to the queue
        for (int i = 0; i < DEFAULT_POOL_SIZE; i++) {
            GameObject obj = GameObject.Instantiate(prefab);
            queue.Enqueue(obj.GetComponent<SpriteRenderer>());
            obj.SetActive(false);
        }
        // Hides the template so only the pool copies appear.
        prefab.SetActive(false);
    }

    public static void SetColor(Color c) {
        foreach (SpriteRenderer ps in queue) {
            ps.color = c;
        }
    }

    public static void Spawn(Vector3 pos, Transform parent) {

        // Rotated on every reuse, so the angles add up over repeated spawns.
        SpriteRenderer ps = queue.Dequeue();
        ps.gameObject.SetActive(true);
        ps.transform.position = pos;
        ps.transform.Rotate(Vector3.up * Random.Range(0, 360));
        ps.transform.SetParent(parent, true);

        // Re-enqueued at once, so the queue never empties and the 11th spawn takes back the first
        // sprite.
        queue.Enqueue(ps);
    }

    public static void Reset() {
        foreach (SpriteRenderer ps in queue) {
            ps.gameObject.SetActive(false);
        }
    }

    public static void Hide(float y) {
        foreach (SpriteRenderer ps in queue) {
            // Hides sprites below the given height plus one unit.
            if (ps.transform.position.y < y + 1) {
                ps.gameObject.SetActive(false);
            }
        }
    }
}
