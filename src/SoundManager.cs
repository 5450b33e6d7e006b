/*
 * Keeps a single SoundManager across scene loads and loads every named clip once in Start. Each
 * Play method sends one fixed clip name to one of four channel numbers, grouping UI, item, game
 * and result sounds.
 */
using UnityEngine;

/// <summary>
/// Persistent singleton playing the short UI and game sounds through AudioPlayer, which sits on
/// the same object.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    const int CHANNEL_UI = 0;
    const int CHANNEL_ITEM = 1;
    const int CHANNEL_GAME = 2;
    const int CHANNEL_RESULT = 3;

    /// <summary>
    /// Every name a Play method uses is in this list; a clip played but not listed here would never
    /// be loaded.
    /// </summary>
    static string[] sounds = { "button", "select", "coins", "diamond", "die", "checkpoint", "impact_extend", "completed" };

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // A copy arriving with a reloaded scene is removed, so instance stays the first one.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        for (int i = 0; i < sounds.Length; i++)
        {
            AudioPlayer.Load(sounds[i]);
        }
    }

    public void PlayGameButton()
    {
        AudioPlayer.Play(CHANNEL_UI, "button");
    }

    public void PlaySelect()
    {
        AudioPlayer.Play(CHANNEL_UI, "select");
    }

    public void PlayCoins()
    {
        AudioPlayer.Play(CHANNEL_ITEM, "coins");
    }

    public void PlayDiamond()
    {
        AudioPlayer.Play(CHANNEL_ITEM, "diamond");
    }

    public void PlayDie()
    {
        AudioPlayer.Play(CHANNEL_GAME, "die");
    }

    public void PlayCheckPoint()
    {
        AudioPlayer.Play(CHANNEL_GAME, "checkpoint");
    }

    public void PlayImpactExtend()
    {
        AudioPlayer.Play(CHANNEL_GAME, "impact_extend");
    }

    public void PlayGameCompleted()
    {
        AudioPlayer.Play(CHANNEL_RESULT, "completed");
    }
}
