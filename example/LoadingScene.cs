/*
 * Builds the Loading scene: a root object per manager, the scene fader canvas, and the loading
 * canvas. Managers creates each root as a plain Node at the origin with no parent, and the
 * component is added right after. CoreData gets a gradient for every ball and the achievement list
 * built by Achievements, and the fader's image, overlay and message start hidden. LoadingScript on
 * the last canvas gets a loadingTime of 1.5.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The Loading scene: the persistent singletons (each on a root object that keeps itself across scenes)
// and the loading screen.
public static class LoadingScene
{
    /// <summary>
    /// HomeScene's ball grid and the ball skins registered in Popups also use this count.
    /// </summary>
    public const int BallCount = 10;

    public static void Create()
    {
        CoreData coreData = Managers("CoreData").AddComponent<CoreData>();
        coreData.ballGradient = new Gradient[BallCount];
        for (int i = 0; i < BallCount; i++)
        {
            coreData.ballGradient[i] = new Gradient();
            // Each gradient runs from white to (i / 10, 0.5, 1); ball 0 ends at (0, 0.5, 1) and
            // ball 3 at (0.3, 0.5, 1).
            coreData.ballGradient[i].SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(new Color(i / (float)BallCount, 0.5f, 1f), 1) });
        }
        coreData.achievementList = Achievements();

        Managers("CoreUser").AddComponent<CoreUser>();
        Managers("RemoteFilesData").AddComponent<RemoteFilesData>();
        Managers("SuperpoweredSDK").AddComponent<SuperpoweredSDK>();
        GameObject sound = Managers("SoundManager");
        sound.AddComponent<AudioPlayer>();
        // AudioPlayer and SoundManager share one root object.
        sound.AddComponent<SoundManager>();
        Managers("AppsFlyerInit").AddComponent<AppsFlyerInit>();
        Managers("InAppPurchaser").AddComponent<InAppPurchaser>();
        Managers("Configuration").AddComponent<Configuration>();
        Managers("LocalizationManager").AddComponent<LocalizationManager>();
        Managers("AdsManager").AddComponent<AdsManager>();

        GameObject fader = Build.Ui("SceneFader");
        fader.AddComponent<Canvas>();
        SceneFader sceneFader = fader.AddComponent<SceneFader>();
        sceneFader.fadeImage = Build.Picture("Fade", fader.transform);
        // The fade image is black and inactive until the fader uses it.
        sceneFader.fadeImage.color = Color.black;
        sceneFader.fadeImage.gameObject.Hidden();
        sceneFader.overlay = Build.Label("Overlay", fader.transform, "...").gameObject.Hidden();
        sceneFader.messageText = Build.Label("Message", fader.transform);
        sceneFader.messageText.gameObject.Hidden();

        GameObject canvas = Build.Ui("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<LoadingScript>().loadingTime = 1.5f;
        Build.Label("Loading", canvas.transform, "Loading...");
    }

    static GameObject Managers(string name)
    {
        return Build.Node(name);
    }

    // One AchievementObj per AchievementType; a goal of 0 means "all".
    static List<AchievementObj> Achievements()
    {
        // Every AchievementType needs a key here, since goals[type] throws KeyNotFoundException
        // for a missing one; a repeated key throws when the initializer adds it.
        Dictionary<AchievementType, int> goals = new Dictionary<AchievementType, int>
        {
            { AchievementType.LOGIN_1ST, 1 }, { AchievementType.SCORE_100, 100 }, { AchievementType.SCORE_250, 250 },
            { AchievementType.SCORE_500, 500 }, { AchievementType.SCORE_1000, 1000 }, { AchievementType.STARS_1, 1 },
            { AchievementType.STARS_10, 10 }, { AchievementType.STARS_ALL, 0 }, { AchievementType.UNLOCK_SONG_5, 5 },
            { AchievementType.UNLOCK_SONG_10, 10 }, { AchievementType.UNLOCK_SONG_ALL, 0 }, { AchievementType.UNLOCK_BALL_5, 5 },
            { AchievementType.UNLOCK_BALL_10, 10 }, { AchievementType.UNLOCK_BALL_ALL, 0 }, { AchievementType.UNLOCK_THEME_2, 2 },
            { AchievementType.UNLOCK_THEME_ALL, 0 }, { AchievementType.RETRY_50, 50 }, { AchievementType.RETRY_100, 100 },
            { AchievementType.REVIVE_20, 20 }, { AchievementType.REVIVE_50, 50 }, { AchievementType.HIGHEST_SCORE, 1 },
            { AchievementType.PERFECT_10, 10 },
        };
        List<AchievementObj> list = new List<AchievementObj>();
        // Enum.GetValues returns the values sorted by their underlying numbers, so that is the
        // order of the list.
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
        {
            AchievementObj obj = new AchievementObj();
            obj.SetType(type);
            obj.value = goals[type];
            // The reward steps with the enum value modulo 5: value 0 gives 10, 4 gives 50, and 5
            // goes back to 10, so non-negative values give 10 to 50.
            obj.diamonds = 10 + 10 * ((int)type % 5);
            obj.icon = Build.BlankSprite(type.ToString());
            list.Add(obj);
        }
        return list;
    }
}
