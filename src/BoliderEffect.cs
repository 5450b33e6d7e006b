/*
 * Scales a particle system's emission with game speed: the starting rate is cached once, and on
 * entering play it becomes rate times the ball's timeScale squared, e.g. 10 at timeScale 1.5 gives
 * 22.5; game over and prepare restore the cached rate.
 */
using UnityEngine;

public class BoliderEffect : MonoBehaviour, GameSubscriber
{
    public ParticleSystem ps;
    public ParticleSystem.EmissionModule psEmi;

    float rate;

    void Start()
    {
        psEmi = ps.emission;
        GameController.c.addSubcriber(this);
        rate = psEmi.rateOverTime.constant;

    }

    public void gameOver()
	{
        psEmi.rateOverTime = rate;
    }

    public void gamePrepare()
	{
        psEmi.rateOverTime = rate;
    }

    public void gameStart()
    {
    }

    public void gameContinue()
    {
    }

    public void offGame()
	{
		
	}

	public void onGame()
    {
        psEmi.rateOverTime = rate * GameController.c.b.ph.timeScale * GameController.c.b.ph.timeScale;
    }
}
