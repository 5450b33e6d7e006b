/*
 * Keeps a fixed ring of ten SpriteRenderer copies of a prefab in a static queue. Init must be
 * called before any other member. Spawn reuses the copy at the front and puts it back at the end,
 * so the eleventh spawn moves the first copy again. SetColor, Reset and Hide act on every copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyPool : MonoBehaviour {
    const int DEFAULT_POOL_SIZE = 10;

    public static Queue<SpriteRenderer> queue;

    public static void Init(GameObject prefab) {

        queue = new Queue<SpriteRenderer>();

        // Instantiate objects as children of pool manager
        // and add them to the queue
        for (int i = 0; i < DEFAULT_POOL_SIZE; i++) {
            GameObject obj = GameObject.Instantiate(prefab);
            // The prefab must carry a SpriteRenderer for the pooled entry to be usable.
            queue.Enqueue(obj.GetComponent<SpriteRenderer>());
            obj.SetActive(false);
        }
        // Only the original prefab object is hidden here; it is not in the queue.
        prefab.SetActive(false);
    }

    public static void SetColor(Color c) {
        foreach (SpriteRenderer sprite in queue) {
            sprite.color = c;
        }
    }

    public static void Spawn(Vector3 pos, Transform parent) {

        SpriteRenderer sprite = queue.Dequeue();
        sprite.gameObject.SetActive(true);
        sprite.transform.position = pos;
        // Rotate adds to the existing rotation, so turns accumulate each time a copy is reused.
        sprite.transform.Rotate(Vector3.up * Random.Range(0, 360));
        // True keeps the world position just set while reparenting.
        sprite.transform.SetParent(parent, true);

        queue.Enqueue(sprite);
    }

    public static void Reset() {
        foreach (SpriteRenderer sprite in queue) {
            sprite.gameObject.SetActive(false);
        }
    }

    public static void Hide(float y) {
        foreach (SpriteRenderer sprite in queue) {
            // Hides copies below y + 1 in world space, including those up to one unit above y.
            if (sprite.transform.position.y < y + 1) {
                sprite.gameObject.SetActive(false);
            }
        }
    }
}
