using UnityEngine;

/// <summary>
/// Help pages opened from Home in place of the home content; style picks the page.
/// </summary>
public class Tips : PopupUI
{
    public static Tips instance;
    public GameObject[] pages;

    void Awake()
    {
        instance = this;
    }

    public void SetStyle(int style)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].SetActive(i == style);
        }
    }

    public override void Close()
    {
        SoundManager.instance.PlayGameButton();
        // Gives back the home panel unless another tab was opened meanwhile.
        if (!System.Array.Exists(HomeManager.instance.contentTabs, tab => tab.activeSelf))
        {
            HomeManager.instance.homeContainer.SetActive(true);
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        instance = null;
    }
}
