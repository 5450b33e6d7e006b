using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
    public static TopBar instance;
    public Text diamiondText;
    public Text scoreText;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        diamiondText.text = CoreData.instance.GetDiamonds().ToString();
    }

    public void GamePrepare()
    {
        UpdateScore(0);
        ToggleScore(true);
        ToggleDiamond(true);
    }

    public void UpdateScore(int score)
    {
        scoreText.text = score.ToString();
    }

    /// <summary>
    /// Adds change to the gems (negative to spend); only income with a known source is reported.
    /// Collected gems were already added as they were picked up.
    /// </summary>
    public void UpdateDiamond(int change, Income_Type type = Income_Type.NONE)
    {
        if (type != Income_Type.COLLECT_DIAMOND)
        {
            CoreData.instance.IncreaseDiamonds(change);
        }
        diamiondText.text = CoreData.instance.GetDiamonds().ToString();

        if (change > 0 && type != Income_Type.NONE)
        {
            AnalyticHelper.Currency_Income(type, change);
        }
    }

    public void ToggleDiamond(bool show)
    {
        diamiondText.gameObject.SetActive(show);
    }

    public void ToggleScore(bool show)
    {
        scoreText.gameObject.SetActive(show);
    }
}
