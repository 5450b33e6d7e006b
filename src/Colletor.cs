/*
 * Recycles scenery and boost-road pieces that reach this trigger, and reports the blocks it
 * touches. Trees jump 120 units forward and score effects are hidden. While boosting, boost-road
 * pieces are moved ahead with a sideways offset that swings back and forth, and a block is passed
 * to Spawner by its parent's name unless a boost is under way.
 */
using UnityEngine;
using System;

public class Colletor : MonoBehaviour {
    /// <summary>
    /// Shared by every boost-road piece this trigger meets, so each piece continues the zigzag from
    /// the one before it.
    /// </summary>
    private float boost_positionX = 0;
    private float boost_step = 1;
    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Tree")) {
            col.gameObject.transform.position += Vector3.forward * 120;
        } else if (col.CompareTag ("ScoreEffect")) {
            col.gameObject.SetActive (false);
        } else if (col.CompareTag ("BoostRoad"))
        {
            if (GameController.c.b.ph.boosting)
            {
                // Once the offset passes 5 heading outward, the step flips and halves, so a step
                // of 1 becomes -0.5, then 0.25.
                if (Math.Abs(boost_positionX) > 5 && Math.Sign(boost_positionX) == Math.Sign(boost_step))
                {
                    boost_step *= -0.5f;
                }
                boost_positionX += boost_step;
                // Passes the running offset, and the old Y raised by 20 times Block_Total, to
                // Util.SetPositionXY.
                col.gameObject.transform.position = Util.SetPositionXY(col.gameObject.transform.position, boost_positionX, col.gameObject.transform.position.y + 20 * RemoteVariables.Block_Total);

            }
        }
        // Blocks are skipped only when the ball's physics reports boosting and isBoost is also
        // set; either one alone still reports the hit.
        if (col.CompareTag("Block") && !(GameController.c.b.ph.boosting && GameController.c.isBoost))
        {
            Spawner.s.HitByColector(col.transform.parent.gameObject.name);
        }
    }

}
