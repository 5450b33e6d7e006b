using UnityEngine;

public class UIController : MonoBehaviour, GameSubscriber
{
    public static UIController ui;
    public GameObject gameui;
    public GameObject continueui;
    public GameObject gameover;

    void Awake()
    {
        ui = this;
    }

    void Start()
    {
        GameController.c.addSubcriber(this);
    }

    public void gameStart()
    {
        // The prepare screen goes away once the player starts; GameController shows it again on
        // the next prepare or continue.
        gameui.SetActive(false);
    }

    public void gameOver()
    {
    }

    public void gameContinue()
    {
    }

    public void onGame()
    {
    }

    public void offGame()
    {
    }
}
