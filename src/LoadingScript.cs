/*
 * Holds the loading scene until a minimum time has passed and remote files are ready. It then goes
 * either to gameplay (first launch with the intro on) or to the preloaded Home scene. While the
 * data is not ready, Update asks for the config again every 5 seconds. gameloaded, once set, stops
 * all further work.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScript : MonoBehaviour
{
    bool moved = false;
    public float loadingTime;

    float startWaitTime;
    AsyncOperation async;

    void Start()
    {
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.LOADING_GAME);
        
        startWaitTime = Time.time;

        // Home is preloaded with activation held only on the intro-off path, so async is set only
        // there. Update calls ShowHome only when the intro is off.
        if (!Configuration.IntroIsOn())
        {            
            async = SceneManager.LoadSceneAsync ("Home");
            async.allowSceneActivation = false;
        }
        else
        {
            // A first launch logs its first-open events and starts the game in tutorial mode
            // without the Facebook login prompt.
            AnalyticHelper.FireEvent(FIRE_EVENT.First_Open_Game);
            AppsFlyerInit.TrackEvent(AppsFlyerInit.KEY.firstopen);
            Configuration.instance.showFacebookLogin = false;
            Configuration.instance.isTutorial = true;
        }

        AnalyticHelper.FireString("loading");
    }

    void Update()
    {
        if (!Configuration.instance.gameloaded)
        {
            // moved stops the intro path from starting gameplay twice.
            if (Time.time - startWaitTime > loadingTime && RemoteFilesData.instance.IsReady() && !moved) 
                // wait if server isn't load
            {
                AnalyticHelper.ABTest();
                Configuration.instance.gameloaded = true;
                AdsManager.instance.LoadBanner();
                if (Configuration.IntroIsOn())
                {                  
                    moved = true;                    
                    Util.GoToGamePlay(CoreData.instance.GetCurrentSong().path);
                    Configuration.SetIntroOff();
                }
                else
                {
                    ShowHome();
                }
            }
            else if(Time.time - startWaitTime > 5)
            {
                RemoteFilesData.instance.LoadConfigData();
                startWaitTime = Time.time;
            }

        }
    }

    void ShowHome()
    {
        // The fade-in is turned off before the preloaded Home scene is allowed to activate.
        SceneFader.instance.allowFadeIn = false;
        async.allowSceneActivation = true; 
    }
}
