/*
 * Holds the per-stage tables and the main game loop. GAME_CONFIG builds a list of seven stage
 * setups once, each with four-entry arrays. GameController is the static hub c: it keeps score,
 * diamonds and the revive count, relays game events to registered subscribers, and each frame runs
 * either OffGame, which waits for a tap to start, or OnGame, which steers the ball after the
 * finger. GamePrepare, GameStart, GameContinue and GameStop drive the round, and GameStop chooses
 * between the continue screen, the game over screen and a touch tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Game controller all game process
public class GAME_CONFIG
{
    public GAME_STAGE type;
    public int[] length;
    public float[] distanceVertical;
    public float[] distanceHorizontal;
    public float[] blockSize;

    public static List<GAME_CONFIG> config;
    /// <summary>
    /// The parameter order is length, blockSize, vertical, horizontal, which differs from the field
    /// order, and CreateConfig passes the arrays in this parameter order.
    /// </summary>
    public GAME_CONFIG(GAME_STAGE type, int[] length, float[] blockSize, float[] distanceVertical, float[] distanceHorizontal)
    {
        this.type = type;
        this.length = length;
        this.distanceVertical = distanceVertical;
        this.distanceHorizontal = distanceHorizontal;
        this.blockSize = blockSize;
    }
    public static void CreateConfig()
    {
        // Only the first call builds the list; later calls keep the existing one.
        if (config == null)
        {
            List<GAME_CONFIG> tmp = new List<GAME_CONFIG>();
            // Each array holds four values; in Normal, lengths grow from 8 to 14 and horizontal
            // distance from 6 to 12.
            tmp.Add(new GAME_CONFIG(GAME_STAGE.Normal, new int[] { 8, 10, 12, 14 }, new float[] { 1, 1, 1, 1 }, new float[] { 8, 8, 8, 8 }, new float[] { 6, 8, 10, 12 }));
            tmp.Add(new GAME_CONFIG(GAME_STAGE.Stretch, new int[] { 4, 5, 6, 7 }, new float[] { 1, 1, 1, 1 }, new float[] { 8, 8, 8, 8 }, new float[] { 11, 14, 17, 20 }));
            tmp.Add(new GAME_CONFIG(GAME_STAGE.Timing, new int[] { 4, 5, 6, 7 }, new float[] { 1, 1, 1, 1 }, new float[] { 8, 8, 8, 8 }, new float[] { 9, 12, 15, 18 }));
            tmp.Add(new GAME_CONFIG(GAME_STAGE.Aiming, new int[] { 4, 5, 6, 7 }, new float[] { 0.8f, 0.7f, 0.6f, 0.5f }, new float[] { 8, 8, 8, 8 }, new float[] { 10, 12, 14, 16 }));
            tmp.Add(new GAME_CONFIG(GAME_STAGE.Relax, new int[] { 1, 2, 3, 4 }, new float[] { 3, 3, 3, 3 }, new float[] { 8, 8, 8, 8 }, new float[] { 0, 0, 0, 0 }));
            tmp.Add(new GAME_CONFIG(GAME_STAGE.HyperJump, new int[] { 4, 5, 6, 7 }, new float[] { 1, 1, 1, 1 }, new float[] { 24, 24, 24, 24 }, new float[] { 9, 11, 13, 15 }));
            tmp.Add(new GAME_CONFIG(GAME_STAGE.Switching, new int[] { 2, 4, 6, 8 }, new float[] { 1, 1, 1, 1 }, new float[] { 8, 8, 8, 8 }, new float[] { 9, 12, 15, 18 }));
            // Assigned only after every entry is added, so config is not exposed half built.
            config = tmp;
        }
    }

}

public class GameController : MonoBehaviour
{
    [HideInInspector]
    public bool isCanControl = true;
    public bool game;

    /// <summary>
    /// Added on each IncreaseScore together with bonusScore, and reset to 1 for each round.
    /// </summary>
    private int baseScore = 1;
    private int score;
    private int bonusScore;

    public int diamond;
    public int replayCount;
    public static GameController c;

    public ParticleSystem streakPs;

    /// <summary>
    /// Created in Awake so that it exists before subscribers register from their Start methods.
    /// </summary>
    public ArrayList gameSubcribers;
    private float destination;
    /// <summary>
    /// Invokes the given event on each subscriber in the order they registered.
    /// </summary>
    public void callEvent(EventCall call)
    {
        foreach (GameSubscriber subscriber in gameSubcribers)
        {
            call.Invoke(subscriber);
        }
    }
    public void addSubcriber(GameSubscriber s)
    {
        gameSubcribers.Add(s);
    }
    void Awake()
    {
        gameSubcribers = new ArrayList();
        // Set in Awake so that other objects' Start methods can reach c; Start assigns it again.
        c = this;
        Input.multiTouchEnabled = false;
    }

    public delegate void EventCall(GameSubscriber s);
    /// <summary>
    /// These static delegates are created once and reused for every broadcast.
    /// </summary>
    private static EventCall callGameOver = (GameSubscriber s) =>
    {
        s.gameOver();
    };
    private static EventCall callGameStart = (GameSubscriber s) =>
    {
        s.gameStart();
    };
    private static EventCall callGameContinue = (GameSubscriber s) =>
    {
        s.gameContinue();
    };
    private static EventCall callOnGame = (GameSubscriber s) =>
    {
        s.onGame();
    };
    private static EventCall callOffGame = (GameSubscriber s) =>
    {
        s.offGame();
    };
    private int badTouchCount = 0;
    private float badTouchStartTime = 0;
    public bool isBoost = false;
    public Ball b;
    private DateTime playTime;
    void Start()
    {
        c = this;
        // The round is prepared only when the audio engine reports ready; otherwise a localized
        // message is shown and no first jump happens here.
        if (SuperpoweredSDK.instance.IsReady()){
            GamePrepare();
        }
        else
        {
            Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("CANT_LOAD_SONG"), 1);
        }
        // The song start event is sent whether or not preparation ran.
        AnalyticHelper.Song(SONG_STATUS.song_start, Spawner.s.song, 0, 0, SONG_PLAY_COST.None);
        if (Configuration.instance.isTutorial)
            AnalyticHelper.Tutorial("tutorial", 0, 0, 0, 0, 0);
        if (Configuration.instance.isTutorial)
            AnalyticHelper.Tutorial("tutorial_start", 0, 0, 0, 0, 0);
    }

    void Update()
    {
        if (game)
        {
            OnGame();
        }
        else
        {
            OffGame();
        }
    }

    public void GamePrepare()
    {
        // Increments a stored count of plays on each prepare.
        PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount", 0) + 1);       
        ResetVariables();
        b.ph.boostRoad.SetActive(false);
        UIController.ui.gameui.SetActive(true);
        TopBar.instance.GamePrepare();
        Spawner.s.gamePrepare();
        if (streakPs != null)
        {           
            streakPs.Clear();
            streakPs.Stop();
            // Only a particle system named Snow plays before the round starts; any other one waits
            // for GameStart.
            if (streakPs.name == "Snow")
            {
                streakPs.Play();
            }
        }
        // Launches the ball with a first jump before the starting tap arrives.
        FirstJump();
    }

    public void ResetVariables()
    {
        score = 0;
        baseScore = 1;
        bonusScore = 0;
        diamond = 0;
        isBoost = false;
        badTouchCount = 0;
    }

    public int GetScore()
    {
        return score;
    }
    public int GetBaseScore()
    {
        return baseScore;
    }

    public void IncreaseBaseScore()
    {
        baseScore++;
    }

    public void IncreaseBonusScore()
    {
        bonusScore++;
    }
    public void ResetBonusScore()
    {
        bonusScore = 0;
    }
    /// <summary>
    /// Adds baseScore plus bonusScore and returns that gain; for example, a base of 3 and a bonus
    /// of 2 add 5 and return 5.
    /// </summary>
    public int IncreaseScore()
    {
        score += baseScore + bonusScore;
        return baseScore + bonusScore;
    }

    public void GameStart()
    {
        game = true;
        // Marks the start of the span that GameStop adds to playDuration.
        playTime = DateTime.Now;
        b.ph.Reset();
        // Bad-touch timing is measured from this moment.
        badTouchStartTime = Time.time;
        callEvent(callGameStart);
        if(streakPs != null)
        {
            streakPs.Play();
        }  
    }

    public void GameContinue(SONG_PLAY_COST cost)
    {
        replayCount++;
        b.ph.boostRoad.SetActive(false);
        AnalyticHelper.Song(SONG_STATUS.song_revival, Spawner.s.song, Spawner.s.savedMusicTime, replayCount, cost);

        UIController.ui.gameui.SetActive(true);

        // Subscribers are told of a continue only when the round has stopped.
        if (!game)
        {
            callEvent(callGameContinue);
        }
        FirstJump();
    }

    public void FirstJump()
    {
        b.gameObject.SetActive(true);
        b.ph.Reset();
        b.ph.rb.useGravity = true;
        b.ph.Jump(false, true);
        b.ph.Reset_PositionScale();
    }

    public void GameStop()
    {
        // The game flag makes the stop handling run once per round.
        if (game)
        {
            game = false;
            Ball.b.ph.allowForward = false;
            // A tip appears after at least three bad touches with a score below 30, unless the
            // wrong-play setting is OFF, and the setting then becomes ON. A later round scoring 30
            // or more flips ON to OFF, and this method does not turn it back on.
            if (badTouchCount >= 3 && score < 30 && Configuration.GetWrongPlay() != "OFF")
            {
                Util.ShowPopUp("TouchTip");
                AnalyticHelper.FireEvent(FIRE_EVENT.Wrong_Play, null);
                if(Configuration.GetWrongPlay() != "ON")
                    Configuration.SetWrongPlay("ON");
            }            
            else
            {
                if (score >= 30 && Configuration.GetWrongPlay() == "ON") {
                    Configuration.SetWrongPlay("OFF");
                    AnalyticHelper.FireEvent(FIRE_EVENT.Wrong_Play_Fixed, null);
                }
                // A continue is offered only while replayCount is below MaxContinue and the score
                // exceeds Block_Total; otherwise the game over screen opens and an interstitial is
                // requested.
                if (replayCount < RemoteVariables.MaxContinue && score > RemoteVariables.Block_Total)
                {
                    UIController.ui.continueui.SetActive(true);
                }
                else
                {
                    UIController.ui.gameover.SetActive(true);
                    AdsManager.instance.RequestInterstitialVideo();
                }
            }       
            callEvent(callGameOver);
            // Adds the seconds since playTime, then restarts the clock so that a continue counts
            // only the new span.
            Configuration.instance.playDuration += (float)(DateTime.Now - playTime).TotalSeconds;
            playTime = DateTime.Now;
        }
    }
    public Vector2 mousePos;
    public float centerX;

    void OnGame()
    {
        callEvent(callOnGame);
        GameInput();
    }

    void OffGame()
    {
        if (SuperpoweredSDK.instance.IsReady())
        {
            mousePos = Input.mousePosition;
            // The tap that starts the round happens in this branch, so the first drag is measured
            // from that tap point and the spawner's axis.
            centerX = Spawner.s.axisX;
            callEvent(callOffGame);
            if (Input.GetMouseButtonDown(0) && UIController.ui.gameui.activeSelf)
            {
                GameStart();
            }
        }
    }

    void GameInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            mousePos = Input.mousePosition;
            // Each new touch measures its drag from this point, relative to the ball's current X.
            centerX = b.transform.position.x;
      
        }
        else if (Input.GetMouseButtonUp(0))
        {
            float badTouchTime = Time.time - badTouchStartTime;
            float jumpTime = b.ph.GetJumpTime();
            // A release counts as a bad touch when the time since the last counted one (or since
            // the start) lies between half and twice the jump time; with a jump time of 0.5 s,
            // gaps from 0.25 s to 1 s count.
            if (badTouchTime < jumpTime * 2 && badTouchTime > jumpTime / 2)
            {
                badTouchCount++;
                badTouchStartTime = Time.time;
            }
        }


        float dx = 0;
        if (isCanControl)
        {
            if (Input.GetMouseButton(0))
            {
                // The target is the center plus the drag scaled by FingerSpeed over the screen
                // width, so the same fraction of the screen gives the same move at any resolution.
                destination = centerX + (Input.mousePosition.x - mousePos.x) * RemoteVariables.FingerSpeed / Screen.width;
            }
            // The ball covers a share of the distance to destination each frame, scaled by
            // timeScale and bmp/100 and divided by FingerSensitivity. Destination keeps its last
            // value after release, so the ball keeps settling toward it.
            dx = b.ph.timeScale * (Spawner.s.bmp / 100) * (destination - b.transform.position.x) / RemoteVariables.FingerSensitivity;
            
            b.transform.position += Vector3.right * dx;
        }
        
        if (isBoost)
        {
            // During a boost the ball spins a fixed 10 degrees per frame; otherwise it rolls
            // against its sideways step.
            b.transform.Rotate(Vector3.forward, 10);
        }
        else
        {
            b.transform.Rotate(Vector3.forward, -1 * dx * 300);
        }
    }
}
