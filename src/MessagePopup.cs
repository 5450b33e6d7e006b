/*
 * Shows a single message popup and, when it closes, runs the action chosen in Set. Action 1 goes
 * home and action 2 shows the game-over panel. Any open continue screen is cancelled before the
 * popup hides. Awake keeps only the first instance and destroys later copies.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : PopupUI
{
    public Text message;
    int func = 0; // 1 = go to home
    public static MessagePopup instance;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Each call overwrites the pending action; the default 0 means closing does nothing more.
    /// </summary>
    public void Set(string msg, int setFunc = 0)
    {
        message.text = msg;
        gameObject.SetActive(true);
        func = setFunc;
    }

    public void Close()
    {
        SoundManager.instance.PlayGameButton();

        if (func == 1)
        {
            // Outside the home scene the game fades to Home; inside it, only the home tab is shown
            // again.
            if (HomeManager.instance == null)
            {
                SceneFader.instance.FadeTo("Home");
            }
            else
            {
                HomeManager.instance.ShowHome();
            }
        }
        else if (func == 2)
        {
            UIController.ui.gameover.SetActive(true);
        }

        if (UIController.ui != null && UIController.ui.continueui.activeSelf)
        {
            UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
        }

        StartCoroutine(HidePopup());
    }
    
}
