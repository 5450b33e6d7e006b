/*
 * Ends the round when anything enters this trigger while a game is running, by playing the death
 * sound and calling GameStop. It registers as a game subscriber in Start but does nothing on any
 * event.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour, GameSubscriber
{
    public void gameOver()
    {
        
    }

    public void gamePrepare()
    {
        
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
        
    }

    // Use this for initialization
    void Start()
    {
        GameController.c.addSubcriber(this);
    }
    void OnTriggerEnter(Collider other)
    {
        // A contact after the stop does not replay the sound.
        if (GameController.c.game == true)
        {
            SoundManager.instance.PlayDie();
            GameController.c.GameStop();
        }
   
    }

}
