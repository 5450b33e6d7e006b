/*
 * Drives the player ball's collision responses: when the ball falls onto a block during play it
 * either starts a boost or bounces, snaps onto the block, updates combo and score, and shows a
 * pooled floating score text. Awake stores the instance in a static field for other code to reach.
 * The combo flag is set by passing a Combo trigger and used by the next successful bounce, so the
 * order of trigger hits carries state between calls. Outside play, falling onto a block only
 * bounces and notifies the spawner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour
{
    public static Ball b = null;
    public Physics2 ph;
    /// <summary>
    /// Vertical offset added to the block's y when the ball is snapped onto it after a bounce.
    /// </summary>
    public static float ballPFix;
    public TextMesh scoreEffect;
    /// <summary>
    /// Pool of score texts: the scene's own instance plus eight clones made in Awake, nine in all.
    /// </summary>
    [HideInInspector]
    public List<TextMesh> scoreEffectList;
    
    /// <summary>
    /// Set when the ball passes a Combo trigger and cleared after the next successful bounce.
    /// </summary>
    bool isTouchCombo;
    
    Vector3 originalHitScale;

    public List<BackgroundLine> listLine;
    public List<BackgroundBoost> listBoostLine;

    public SpriteRenderer hexagon;

    private void Awake()
    {
        b = this;
        GameObject bgBallObj = Util.GetBallHexagon();
        if (bgBallObj != null)
        {
            Instantiate(bgBallObj, transform);
        }
        scoreEffectList = new List<TextMesh>();
        scoreEffectList.Add(scoreEffect);
        for(int i = 0; i < 8; i ++)
        {
            scoreEffectList.Add(Instantiate(scoreEffect).GetComponent<TextMesh>());
        }
        
    }

    /// <summary>
    /// Shows the first inactive text in the pool; if all nine are active, nothing is shown for this
    /// score. A perfect hit puts a random line from PerfectText above the score.
    /// </summary>
    public void SetScoreEffect(bool isPerfect, int score)
	{
        for (int i = 0; i < scoreEffectList.Count; i ++)
        {
            if(!scoreEffectList[i].gameObject.activeSelf)
            {
                scoreEffectList[i].gameObject.SetActive(true);
                if (isPerfect)
                {
                    scoreEffectList[i].text = CONFIG_STRING.PerfectText[UnityEngine.Random.Range(0,CONFIG_STRING.PerfectText.Length)] + "\n+ " + score;
                }
                else
                    scoreEffectList[i].text = "+ " + score;
                // While boosting, the text's animation is stopped and it sits on the ball;
                // otherwise it appears two units above it.
                if (GameController.c.isBoost)
                {
                    scoreEffectList[i].GetComponent<Animation>().Stop();
                    scoreEffectList[i].transform.position = this.transform.position;
                }
                else
                {
                    scoreEffectList[i].transform.position = transform.position + Vector3.up * 2;
                }
                
                break;
            }
        }
    }

	private void OnTriggerEnter(Collider col)
	{
        if (GameController.c.game)
        {
            if (!GameController.c.isBoost)
            {
                // Only downward contact counts, so rising through a block does nothing.
                if (ph.rb.velocity.y < 0 && col.CompareTag("Block"))
                {

                    // The block is found by the name of the collider's parent object.
                    Block blockScript = Spawner.s.GetBlockByName(col.transform.parent.gameObject.name);
                    if (blockScript.boostFlag.activeSelf)
                    {
                        StartBoostEffect();
                        ph.SetBoost();
                      

                    }
                    else
                    {
                        HitEffect();
                        // Jump is told whether the block carries the hyper-jump flag; the snap,
                        // combo handling and scoring run only when it returns true.
                        if (ph.Jump(blockScript.hyperJumpFlag.activeSelf))
                        {
                            // Keeps x, takes the block's z and rests the ball at block y plus
                            // ballPFix, e.g. a block at y 4 with ballPFix 0.5 puts the ball at
                            // 4.5.
                            transform.position = new Vector3(transform.position.x, blockScript.obj.transform.position.y + ballPFix, blockScript.obj.transform.position.z);

                            if (isTouchCombo)
                            {
                                GameController.c.IncreaseBonusScore();
                                SoundManager.instance.PlayImpactExtend();
                            }
                            else
							{
                                GameController.c.ResetBonusScore();
                            }

                            // hitFlag marks a block as scored, so landing on it again still goes
                            // through combo handling and Hit but adds no score.
                            if (!blockScript.hitFlag.activeSelf)
                            {
                                blockScript.hitFlag.SetActive(true);

                                SetScoreEffect(isTouchCombo, GameController.c.IncreaseScore());
                                TopBar.instance.UpdateScore(GameController.c.GetScore());
                            }
                            Spawner.s.Hit(blockScript, isTouchCombo);

                            // A collider wider than ten units in local x scale plays the
                            // checkpoint sound.
                            if (col.transform.localScale.x > 10)
                            {
                                SoundManager.instance.PlayCheckPoint();
                            }

                            isTouchCombo = false;
                        }
                    }

                    

                }
            }
            // These tags are checked on every trigger during play, whether boosting or not.
            if (col.CompareTag("BoostRoad"))
            {
                SetScoreEffect(false, GameController.c.IncreaseScore());
                TopBar.instance.UpdateScore(GameController.c.GetScore());
            }
            else if (col.CompareTag("Combo"))
            {
                isTouchCombo = true;
            }
        }
		else
		{
            // Outside play the ball keeps bouncing on blocks with a normal jump, without scoring
            // or effects.
            if (ph.rb.velocity.y < 0 && col.CompareTag("Block"))
            {
                ph.Jump(false);
                Block blockScript = Spawner.s.GetBlockByName(col.transform.parent.gameObject.name);
                Spawner.s.Hit(blockScript);
            }
        }
	}

	void HitEffect()
    {
        foreach( BackgroundLine bl in listLine)
		{
            bl.RunAnimation();
        }
    }

    void StartBoostEffect()
    {
        foreach (BackgroundBoost bl in listBoostLine)
        {
            bl.RunAnimation();
        }
    }

    public void EndBoostEffect()
    {
        foreach (BackgroundBoost bl in listBoostLine)
        {
            bl.StopAnimation();
        }
    }

    /// <summary>
    /// Waits one frame, moves the object 1.8 units down over 0.1 s, waits three frames, then hides
    /// it and restores its start position so it can be shown again.
    /// </summary>
    IEnumerator ComboEffect(GameObject cb)
    {
        yield return null;
        float t = 0;
        float time = 0.1f;
        Vector3 original = cb.transform.position;
        Vector3 destination = original + Vector3.down * 1.8f;
        while ( t < time)
        {
            t += Time.deltaTime;
            cb.transform.position = Vector3.Lerp(original, destination, t / time);
            yield return null;
        }
        yield return null;
        yield return null;
        yield return null;
        cb.SetActive(false);
        cb.transform.position = original;
        
        
    }
}
