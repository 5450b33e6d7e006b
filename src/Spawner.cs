/*
 * Lays out a reused pool of platform blocks along a rising, forward-moving track timed to the
 * current song, and drives music playback, background colour changes and per-block landing
 * effects. Awake builds the pool once and derives beat timing. gamePrepare or gameContinue call
 * ResetGame, which picks a stage with PrepareStage and places every block through Spawn. During
 * play, HitByColector recycles a touched block by calling Spawn again, which puts it one span
 * beyond the last placed block. Spawn reads the stage, combo and diamond windows that PrepareStage
 * stores as ranges of spawnCount, and calls PrepareStage itself when a window ends; after stageMax
 * stages it places a boost and leaves further blocks in place until the windows move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

public class Spawner : MonoBehaviour, GameSubscriber {

    /// <summary>
    /// Song tempo value from the current song; jumpTime is one beat of it, so bmp 120 gives 60 /
    /// 120 = 0.5 s.
    /// </summary>
    [HideInInspector] public float bmp;
    [HideInInspector] public float jumpTime;
    [HideInInspector] public int spawnCount;
    /// <summary>
    /// Playable music length: the track length minus the start delay computed in Awake.
    /// </summary>
    [HideInInspector] public float fullTime;
    /// <summary>
    /// Music position that PlayMusic(true) resumes from when a run is continued.
    /// </summary>
    [HideInInspector] public float savedMusicTime;


    public GameObject block;
    public GameObject boostObj;
    public GameObject lineHighScore;
    public GameObject followCamera;
    public Image[] bgsIm;
    /// <summary>
    /// Static handle set in Awake; if several spawners exist, the last one to wake wins.
    /// </summary>
    public static Spawner s;


    private float delayTime;

    public ColorSet[] colorSet;
    public Color[] comboColors;

    /// <summary>
    /// Fixed pool of Block_Total blocks built in Awake and recycled for the whole run; each block's
    /// object name is its index in this list, which GetBlockByName relies on.
    /// </summary>
    public List<Block> blockList;
    private Vector3 blockScale;


    private int currentBg;
    private float prevPosX;
    private GameObject cloneTrees;
    [HideInInspector] public int themeId;

    private void Awake() {
        s = this;

        themeId = CoreData.GetSelectedTheme();

        // The pool, timing and game config are only set up when the audio SDK is ready.
        if (SuperpoweredSDK.instance != null && SuperpoweredSDK.instance.IsReady()) {
            //今現在の曲
            song = CoreData.instance.GetCurrentSong();
            bmp = song.bmp;
            delayTime = song.startTime;
            //ブロック配置の間
            jumpTime = 60f / bmp;
            //ゲーム開始する前
            if (delayTime > jumpTime) {
                delayTime -= jumpTime;
            }
            fullTime = SuperpoweredSDK.instance.musicLength - delayTime;

            blockScale = block.transform.Find("Square").localScale;
            blockList = new List<Block>();
            if (blockList.Count == 0) {
                // The prefab itself becomes block 0 and Block_Total - 1 clones follow, so the pool
                // holds Block_Total entries.
                InsertBlock(block);
                for (int i = 1; i < RemoteVariables.Block_Total; i++) {
                    GameObject clone = Instantiate(block);

                    InsertBlock(clone);
                }
            }

            // Both fields hold copies of block 0's first burst; the double one gets twice the
            // particle count.
            psBrustNormal = blockList[0].brustEmi.GetBurst(0);
            psBrustDouble = blockList[0].brustEmi.GetBurst(0);
            ParticleSystem.MinMaxCurve countDouble = psBrustDouble.count;
            countDouble.constant *= 2;
            psBrustDouble.count = countDouble;

            //  Init/Reset games config
            GAME_CONFIG.CreateConfig();
        }
    }

    // Use this for initialization
    private void Start() {
        // Runs in Start, after the Awake calls of scene objects, so GameController.c is expected
        // to exist by then.
        GameController.c.addSubcriber(this);
    }

    private List<SpriteRenderer> colorySprites = new List<SpriteRenderer>();
    /// <summary>
    /// One curve reused by Hit, which sets its constant before assigning it to a block's hit
    /// particles.
    /// </summary>
    private ParticleSystem.MinMaxCurve brustGravityModifier = new ParticleSystem.MinMaxCurve(0);
    /// <summary>
    /// Combo and diamond windows are inclusive ranges of spawnCount set by PrepareStage; -1 means
    /// no window.
    /// </summary>
    private int comboTriggerStart = -1;
    private int comboTriggerEnd = -1;
    private int diamondTriggerStart = -1;
    private int diamondTriggerEnd = -1;
    /// <summary>
    /// Combo scale taken from the first pooled block in InsertBlock and reapplied whenever a combo
    /// block is spawned.
    /// </summary>
    private Vector3 comboScale = Vector3.zero;
    /// <summary>
    /// Flipped on every Stretch or Switching block, so successive blocks of those stages alternate
    /// sides.
    /// </summary>
    private int switchingSign = 1;

    /// <summary>
    /// Holds the position of the most recent block placed by Spawn, not a maximum; once the pool is
    /// laid out, each new block goes one span above and ahead of it.
    /// </summary>
    public Vector3 maxPosition = Vector3.zero;

    /// <summary>
    /// Places one pooled block as the next step of the track, decorates it for the current stage,
    /// and starts the next stage when a stage window has ended.
    /// </summary>
    public void Spawn(Block bl) {
        // spawnCount starts at -1 after gamePrepare, so the first placement is number 0 at height
        // 0.
        spawnCount++;
        // Past the boost block of the last stage, further calls still count but leave the block
        // where it was.
        if (spawnCount > stageTriggerEnd + 2 && stageCount >= stageMax) {
            return;
        }
        Vector3 pos = bl.obj.transform.position;
        float[] posx = GetMapPositions();
        int index = 0;

        // While the initial pool is laid out, heights are multiples of the span; afterwards each
        // block is one span past the previous one, so the track stays continuous whatever earlier
        // offsets were added.
        if (spawnCount > RemoteVariables.Block_Total) {
            pos.y = RemoteVariables.Block_Span + maxPosition.y;
            pos.z = RemoteVariables.Block_SpanZ + maxPosition.z;
        } else {
            pos.y = RemoteVariables.Block_Span * spawnCount;
            pos.z = RemoteVariables.Block_SpanZ * spawnCount;
        }

        // Set by a HyperJump block, so only the block after it gets the wider gap before it is
        // cleared.
        if (extraPositionY > 0) {
            pos.y += extraPositionY;
            extraPositionY = 0;
        }

        if (spawnCount <= 2) {
            pos.x = axisX;
        } else {
            // Block 3 draws from the last two table entries, both maxRadius, so the first turn is
            // the widest.
            if (spawnCount == 3) {
                index = UnityEngine.Random.Range(posx.Length - 2, posx.Length);
            } else {
                index = UnityEngine.Random.Range(0, posx.Length);
            }
            // Zigzag rule: after a block right of the axis, a positive offset is mirrored to the
            // left; otherwise it goes right. prevPosX keeps this x even when later code overrides
            // pos.x.
            if (prevPosX - axisX > 0 && posx[index] > 0) {
                pos.x = -posx[index] + axisX;
            } else {
                pos.x = posx[index] + axisX;
            }
            prevPosX = pos.x;
        }

        bool triggerTiming = false;
        bool moveSide = UnityEngine.Random.Range(0, 2) == 0 ? true : false;

        ResetBlockState(bl);

        // Inside the stage window the stage type decides the layout; outside it every block sits
        // on axisX at normal size. The random x above therefore only survives for Nonstop, Timing
        // and Aiming blocks.
        if (spawnCount >= stageTriggerStart && spawnCount <= stageTriggerEnd) {
            switch (GAME_CONFIG.config[gameStageId].type) {
                case GAME_STAGE.Stretch:
                    switchingSign *= -1;
                    pos.x = switchingSign * posx[posx.Length - 1] + axisX;
                    break;
                case GAME_STAGE.Nonstop:
                    bl.cone.SetActive(false);
                    break;
                case GAME_STAGE.Timing:
                    triggerTiming = true;
                    break;
                case GAME_STAGE.Aiming:
                    break;
                case GAME_STAGE.Relax:
                    // The first Relax block stays on the axis; each later one moves axisX by 5,
                    // right when relaxCount is 1 and left when it is 2, so a window of length 4
                    // shifts the axis by 20.
                    if (spawnCount > stageTriggerStart) {
                        if (relaxCount == 1) {
                            axisX += 5;
                        } else if (relaxCount == 2) {
                            axisX -= 5;
                        }
                    }
                    bl.diamond.Show();
                    foreach (Diamond d in bl.diamondExtra) {
                        d.Show();
                    }
                    pos.x = axisX;
                    bl.cone.SetActive(false);
                    break;
                case GAME_STAGE.HyperJump:
                    bl.clylinderSub.SetActive(true);
                    bl.hyperJumpFlag.SetActive(true);

                    extraPositionY = 2 * RemoteVariables.Block_Span;
                    break;
                case GAME_STAGE.Switching:
                    bl.switchingFlag.gameObject.SetActive(true);
                    switchingSign *= -1;
                    bl.pj.switchingSign = switchingSign;
                    // The side depends on both this block's sign and the global sign that Hit
                    // flips on every landing.
                    pos.x = switchingSign * PlatformJoker.switchingSignGlobal * -1 * posx[posx.Length - 1] + axisX;
                    break;
            }
            bl.sq.transform.localScale = Util.SetPositionXZ_Ratio(bl.sq.transform.localScale, GAME_CONFIG.config[gameStageId].blockSize[gameLevel], GAME_CONFIG.config[gameStageId].blockSize[gameLevel]);
        } else {
            bl.sq.transform.localScale = Util.SetPositionXZ_Ratio(bl.sq.transform.localScale, 1f, 1f);

            pos.x = axisX;
        }
        bl.pj.Moving(triggerTiming, moveSide, false);
        bl.obj.transform.position = pos;
        maxPosition = pos;

        // Don't show combo, diamond in these stage.
        if (GAME_CONFIG.config[gameStageId].type != GAME_STAGE.Relax && GAME_CONFIG.config[gameStageId].type != GAME_STAGE.HyperJump) {
            if (spawnCount <= comboTriggerEnd && spawnCount >= comboTriggerStart) {
                bl.combo.SetActive(true);
                bl.combo.transform.localScale = comboScale;
                Color comboMaColor = colorSet[currentBg].combo;
                comboMaColor.a = 50 / 255f;
                bl.comboMa.SetColor("_TintColor", comboMaColor);
                bl.combo.transform.SetScale(.035f);
                bl.combo.transform.SetLocalPosition(new Vector3(0, 2.5f, 0));

                bl.comboPar.gameObject.SetActive(true);
                bl.comboPar.startColor = colorSet[currentBg].combo;
                var sh = bl.comboPar.shape;
                sh.radius = comboScale.x * 18;
                bl.comboPar.Play();
                // Combo particle speed grows with the ball's time scale: 4 at time scale 1, 10 at
                // 1.2.
                bl.comboPar.startSpeed = 4 + (Ball.b.ph.timeScale - 1) * 30;
            } else {
                bl.combo.SetActive(false);
            }

            if (spawnCount >= diamondTriggerStart && spawnCount <= diamondTriggerEnd) {
                bl.diamond.Show();
            }
        }

        // The high-score line can appear only after the pool has cycled twice. The threshold takes
        // the base score of Block_Total - 2 blocks off the best: best 100, base 2 and Block_Total
        // 10 give 84. It appears at most once per run.
        if (spawnCount > blockList.Count * 2 && !showedHighScore && GameController.c.GetScore() >= (bestScore - GameController.c.GetBaseScore() * (RemoteVariables.Block_Total - 2))) {
            showedHighScore = true;
            lineHighScore.SetActive(true);
            lineHighScore.transform.SetParent(bl.obj.transform, false);
        }
        // In the last stage before a background change, block end + 2 carries the boost and has no
        // combo or diamond; in earlier stages that same block starts the next stage and keeps the
        // background.
        if (spawnCount == stageTriggerEnd + 2 && stageCount >= stageMax) {
            boostObj.SetActive(true);
            boostObj.transform.position = pos.SetPositionY(pos.y + 4);
            bl.combo.SetActive(false);
            bl.diamond.Hide();
            bl.clylinderSub.SetActive(true);
            bl.boostFlag.SetActive(true);
        } else if (spawnCount >= stageTriggerEnd + 2 && stageCount < stageMax) {
            PrepareStage(false, false);
        }
    }

    public float GetMaxDistance() {
        // Half-width of the stage's horizontal range at the current level, used as the widest
        // sideways offset.
        return GAME_CONFIG.config[gameStageId].distanceHorizontal[gameLevel] / 2f;
    }

    // Distance  Horizontal range
    private float[] GetMapPositions() {
        // Five steps from 2 towards maxRadius, then eight copies of maxRadius, so a uniform pick
        // lands on the widest offset 8 times in 13; maxRadius 7 gives 2, 3, 4, 5, 6 and then 7s.
        float radius = 2;
        float maxRadius = GetMaxDistance();

        float[] positions = new float[] {
            radius,
            radius + 0.2f * (maxRadius - radius) ,
            radius + 0.4f * (maxRadius - radius),
            radius + 0.6f * (maxRadius - radius),
            radius + 0.8f * (maxRadius - radius),
            maxRadius,
            maxRadius,
            maxRadius,
            maxRadius,
            maxRadius,
            maxRadius,
            maxRadius,
            maxRadius,
        };

        return positions;
    }

    /// <summary>
    /// Wraps a block object in a Block record by finding its children by path, so the object needs
    /// every named child (Square, Cone, Flags, DiamondExtra/1 to 4 and the rest).
    /// </summary>
    private void InsertBlock(GameObject obj) {
        Block b = new Block();
        b.obj = obj;
        // The name is the index the block is about to take in blockList, which GetBlockByName
        // matches.
        b.obj.name = blockList.Count.ToString();
        b.pj = obj.GetComponent<PlatformJoker>();
        b.sq = obj.transform.Find("Square").gameObject;
        b.cone = b.sq.transform.Find("Cone").gameObject;
        b.clylinderSub = b.sq.transform.Find("ClylinderSub").gameObject;
        b.ma = b.sq.transform.Find("Clylinder").GetComponent<MeshRenderer>().materials;
        // Union merges the cylinder and cone materials into one array and drops duplicates.
        b.ma = b.ma.Union(b.cone.GetComponent<MeshRenderer>().materials).ToArray();
        b.subMa = b.clylinderSub.transform.Find("Model").GetComponent<MeshRenderer>().materials[2];

        b.ps = b.obj.transform.Find("PS-Hit").GetComponent<ParticleSystem>();
        b.brust = b.obj.transform.Find("Brust").GetComponent<ParticleSystem>();
        b.brustMain = b.brust.main;

        b.psMain = b.ps.main;
        b.brustEmi = b.brust.emission;
        b.springAnimator = b.sq.GetComponent<Animation>();
        b.combo = b.obj.transform.Find("Combo").gameObject;
        b.comboMa = b.combo.GetComponent<MeshRenderer>().materials[1];
        // Only the first block with a non-zero combo scale sets comboScale.
        if (comboScale == Vector3.zero) {
            comboScale = b.combo.transform.localScale;
        }

        b.comboPar = b.combo.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
        b.diamond = b.obj.transform.Find("Diamond").GetComponent<Diamond>();

        b.diamondExtra = new Diamond[4];
        b.diamondExtra[0] = b.obj.transform.Find("DiamondExtra/1").GetComponent<Diamond>();
        b.diamondExtra[1] = b.obj.transform.Find("DiamondExtra/2").GetComponent<Diamond>();
        b.diamondExtra[2] = b.obj.transform.Find("DiamondExtra/3").GetComponent<Diamond>();
        b.diamondExtra[3] = b.obj.transform.Find("DiamondExtra/4").GetComponent<Diamond>();
        b.switchingFlag = b.obj.transform.Find("Flags/Switching").gameObject;
        b.hyperJumpFlag = b.obj.transform.Find("Flags/HyperJump").gameObject;
        b.boostFlag = b.obj.transform.Find("Flags/Boost").gameObject;
        b.hitFlag = b.obj.transform.Find("Flags/Hit").gameObject;



        blockList.Add(b);
    }

    private ParticleSystem.Burst psBrustNormal;
    private ParticleSystem.Burst psBrustDouble;

    public GameObject paintDrop;

    private int stageCount = 0;
    private int playCount = 0;

    /// <summary>
    /// Chooses the next stage and level and sets the windows that Spawn reads. newBackground
    /// decides whether the stage change also brings a new colour set and restarts the stage count.
    /// </summary>
    public void PrepareStage(bool isDefault = false, bool newBackground = true) {
        // The level rises by one per BoosterInterval spawns, plus one after 10 plays, capped at 3:
        // spawnCount 45 with interval 20 gives 2, or 3 after 10 plays. At spawnCount -1, integer
        // division gives 0 for any interval above 1.
        gameLevel = spawnCount / RemoteVariables.BoosterInterval;
        if (playCount >= 10) {
            gameLevel += 1;
        }
        if (gameLevel > 3) {
            gameLevel = 3;
        }
        // Only the default call resets to stage 0; a new background after a boost plays the
        // checkpoint sound and draws a stage like Spawn does.
        if (isDefault) {
            gameStageId = 0;
        } else {
            if (newBackground && spawnCount > RemoteVariables.Block_Total) {
                SoundManager.instance.PlayCheckPoint();
            }
            // Before 10 plays the last config entry is left out of the draw. A repeat of the
            // previous stage is bumped to the next id, wrapping to 0, which can still land on that
            // last entry.
            int stageId = UnityEngine.Random.Range(0, playCount < 10 ? GAME_CONFIG.config.Count - 1 : GAME_CONFIG.config.Count);
            if (stageId == prevStageId) {
                stageId++;
                if (stageId >= GAME_CONFIG.config.Count) {
                    stageId = 0;
                }
            }
            gameStageId = stageId;
            prevStageId = stageId;
        }

        // relaxCount cycles 0, 1, 2 over successive Relax stages, starting from -1; in Spawn these
        // mean no shift, right and left.
        if (GAME_CONFIG.config[gameStageId].type == GAME_STAGE.Relax) {
            relaxCount++;
            if (relaxCount > 2) {
                relaxCount = 0;
            }
        }

        // Both ends of the window are inclusive, so it covers length + 1 spawns: length 4 at
        // spawnCount 10 gives 11 to 15.
        stageTriggerStart = spawnCount + 1;
        stageTriggerEnd = stageTriggerStart + GAME_CONFIG.config[gameStageId].length[gameLevel];
        // A new run is drawn only after earlier combo and diamond runs have ended and the pool has
        // been laid out. A 1-in-5 draw gives a combo on 2 to 5 blocks; failing that, another
        // 1-in-5 draw gives diamonds on 3 to 5 blocks. Both start with the stage.
        if (spawnCount > comboTriggerEnd && spawnCount > diamondTriggerEnd && spawnCount > RemoteVariables.Block_Total) {
            if (UnityEngine.Random.Range(0, 5) == 0) {
                comboTriggerStart = stageTriggerStart;
                comboTriggerEnd = comboTriggerStart + UnityEngine.Random.Range(1, 5);
            } else if (UnityEngine.Random.Range(0, 5) == 0) {
                diamondTriggerStart = stageTriggerStart;
                diamondTriggerEnd = diamondTriggerStart + UnityEngine.Random.Range(2, 5);
            }
        }

        // stageCount counts stages since the last background change; Spawn compares it with
        // stageMax to place the boost.
        if (spawnCount > RemoteVariables.Block_Total && newBackground) {
            GameController.c.IncreaseBaseScore();
            SwitchBackGround();
            stageCount = 0;
        } else {
            stageCount++;
        }
    }

    private int gameStageId = 0;
    private int prevStageId = 0;
    private int gameLevel = 0;
    private int relaxCount = -1;

    /// <summary>
    /// Highest block y, floored at 0 because max starts there.
    /// </summary>
    public float getMaxPosition() {
        float max = 0;
        for (int i = 0; i < blockList.Count; i++) {
            if (max < blockList[i].obj.transform.position.y) {
                max = blockList[i].obj.transform.position.y;
            }
        }
        return max;
    }

    public void gameStart() {
        if (GameController.c.replayCount > 0) {
            PlayMusic(true);
        } else {
            PlayMusic(false);
        }
    }

    /// <summary>
    /// Starts the song at the saved position, or at the start delay shifted by FixLatency. A
    /// negative result is waited out by a coroutine: delay 0.2 with FixLatency -0.5 gives -0.3, so
    /// playback begins after 0.3 s.
    /// </summary>
    public void PlayMusic(bool isContinue = false) {
        if (!Configuration.instance.MusicIsOn()) {
            SuperpoweredSDK.instance.SetVolume(0);
        } else {
            SuperpoweredSDK.instance.SetVolume(1);
        }

        var music = 0f;
        if (isContinue) {
            music = savedMusicTime;
        } else {
            music = delayTime + RemoteVariables.FixLatency;
        }

        SuperpoweredSDK.instance.SetPosition(music, false);
        if (music < 0f) {
            StartCoroutine(PlayMusicDelay(-music));
        } else {
            SuperpoweredSDK.instance.SmoothPlay(1f);
        }
    }

    public IEnumerator PlayMusicDelay(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        SuperpoweredSDK.instance.SmoothPlay(1f);
    }

    public float GetMusicTime() {
        // Subtracts the FixLatency that PlayMusic adds to the start position.
        return SuperpoweredSDK.instance.GetPosition() - RemoteVariables.FixLatency;
    }

    public void gamePrepare() {
        // spawnCount -1 makes the first placement number 0. A best score of 0 marks the line as
        // already shown, so it never appears on a song with no best score.
        playCount = PlayerPrefs.GetInt("PlayCount", 0);
        spawnCount = -1;
        bestScore = CoreData.GetBestScore(song.path);
        showedHighScore = bestScore == 0;
        ResetGame();
    }


    /// <summary>
    /// Keeps spawnCount, so level and windows continue from the run's count, while the zeroed
    /// maxPosition restarts the heights near the origin.
    /// </summary>
    public void gameContinue() {
        ResetGame();
    }

    public void gameOver() {
        foreach(Block b in blockList){
            b.obj.SetActive(false);
        }
        GameController.c.b.ph.rb.velocity = Vector3.zero;
        GameController.c.b.gameObject.SetActive(false);
        SuperpoweredSDK.instance.SmoothStop(0.1f);
    }

    public void onGame() { }

    public void offGame() {

    }

    /// <summary>
    /// Centre line of the track; Relax stages move it, and on-axis blocks and the camera in
    /// ResetGame use it.
    /// </summary>
    public float axisX = 0;
    private int bestScore;
    private Coroutine bgCoroutine;
    private bool onTransition;
    private bool showedHighScore;
    public Item song;

    private int stageTriggerStart = 0;
    private int stageTriggerEnd = 0;
    /// <summary>
    /// Number of stages played before the boost block.
    /// </summary>
    private int stageMax = 5;
    /// <summary>
    /// Extra height for the next block only, set by HyperJump blocks and cleared by Spawn once
    /// used.
    /// </summary>
    [HideInInspector]public float extraPositionY = 0f;


    /// <summary>
    /// Restores run state, shows one random background, lays out the whole pool from stage 0, and
    /// puts the ball on block 0 with the camera one unit below and behind it on the axis.
    /// PrepareStage has to run before the Spawn loop because Spawn reads the stage id and windows
    /// it sets.
    /// </summary>
    public void ResetGame() {
        gameStageId = 0;
        axisX = 0;
        currentBlockSize = RemoteVariables.Block_MaxSize;
        extraPositionY = 0f;
        maxPosition = Vector3.zero;

        comboTriggerEnd = -1;
        comboTriggerStart = -1;
        diamondTriggerEnd = -1;
        diamondTriggerStart = -1;
        boostObj.SetActive(false);
        lineHighScore.SetActive(false);
        foreach (TextMesh t in GameController.c.b.scoreEffectList) {
            t.gameObject.SetActive(false);
        }

        currentBg = GetRandomColorIndex();
        // A transition stopped early never reaches the line that clears onTransition, so it is
        // cleared here.
        if (bgCoroutine != null) {
            StopCoroutine(bgCoroutine);
            onTransition = false;
        }
        for (var i = 0; i < bgsIm.Length; i++) {
            bgsIm[i].transform.gameObject.SetActive(false);
        }

        // Skips the image when colorSet has more entries than bgsIm.
        if (bgsIm.Length > currentBg) {
            bgsIm[currentBg].transform.gameObject.SetActive(true);
        }

        PrepareStage(true);
        for (int i = 0; i < blockList.Count; i++) {
            Spawn(blockList[i]);
        }
        // Overrides x for the first four blocks: block 1 goes 4.3 to a random side and blocks 0, 2
        // and 3 stay on the axis, so the pool needs at least four blocks.
        MoveSecondBlock();

        GameController.c.b.transform.position = blockList[0].obj.transform.position;
        Vector3 camPos = followCamera.transform.position;
        camPos.y = GameController.c.b.transform.position.y - 1;
        camPos.z = GameController.c.b.transform.position.z - 1;
        camPos.x = axisX;
        followCamera.transform.position = camPos;

    }

    /// <summary>
    /// Linear search by object name; a null or unknown name returns block 0.
    /// </summary>
    public Block GetBlockByName(string name) {
        Block collitionBlock = blockList[0];
        if (name != null) {
            for (int i = 0; i < blockList.Count; i++) {
                if (name == blockList[i].obj.name) {
                    collitionBlock = blockList[i];
                    break;
                }
            }
        }
        return collitionBlock;
    }

    public void Hit(Block bl, bool isTouchCombo = false) {
        // Blocks wider than 10 skip the sink effect; the spring animation plays only when the sub
        // cylinder is shown, as on HyperJump and boost blocks.
        if (bl.sq.transform.localScale.x <= 10f) {
            bl.pj.SinkEffect();
        }
        if (bl.clylinderSub.activeSelf) {
            bl.springAnimator.Play();
        }
        // Flips the global sign that Spawn multiplies into Switching positions, so every landing
        // swaps the side of later switching blocks.
        PlatformJoker.switchingSignGlobal *= -1;
        for (var i = 0; i < blockList.Count; i++) {
            // Hidden switching blocks are shown again, with a fly effect when the landed block is
            // on the axis; any switching block off the axis is told to switch.
            if (blockList[i].switchingFlag.activeSelf) {
                if (!blockList[i].obj.activeSelf) {
                    blockList[i].obj.SetActive(true);
                    if (Mathf.Approximately(bl.obj.transform.position.x, axisX)) {
                        blockList[i].pj.FlyEffect();
                    }
                }
                if (!Mathf.Approximately(blockList[i].obj.transform.position.x, axisX)) {
                    blockList[i].pj.Switching(true);
                }
            }
        }

        // The combo effect needs an active combo and either an explicit combo touch or a block
        // wider than 2.
        if (isTouchCombo || bl.sq.transform.localScale.x > 2f) {
            if (bl.combo.activeSelf) {
                StartCoroutine(ComboEffect(bl, 0.5f));
            }
        }

        bl.ps.gameObject.SetActive(true);
        // gravityModifier scales Physics.gravity, so the hit particles always fall at 2 units/s²:
        // with gravity -9.81 the modifier is about 0.204.
        brustGravityModifier.constant = 2 / Mathf.Abs(Physics.gravity.y);
        bl.psMain.gravityModifier = brustGravityModifier;
        // Clear, Stop, Play restarts the effect from the beginning even if it is still playing.
        bl.ps.Clear();
        bl.ps.Stop();
        bl.ps.Play();
        bl.diamond.CheckEat();
        foreach (Diamond d in bl.diamondExtra) {
            d.CheckEat();
        }
    }


    /// <summary>
    /// Returns a block to its plain state with the current background textures. Spawn calls it
    /// before applying stage decorations, so nothing from the block's previous use carries over.
    /// </summary>
    public void ResetBlockState(Block b) {
        b.obj.SetActive(true);
        b.brust.gameObject.SetActive(false);
        b.ps.gameObject.SetActive(false);
        b.combo.SetActive(false);
        b.cone.SetActive(true);
        b.diamond.Hide();
        foreach (Diamond d in b.diamondExtra) {
            d.Hide();
        }
        b.pj.Moving(false, false, false);
        b.clylinderSub.SetActive(false);
        b.hyperJumpFlag.SetActive(false);
        b.switchingFlag.SetActive(false);
        b.boostFlag.SetActive(false);
        b.SetTexture(colorSet[currentBg].mainTexture, colorSet[currentBg].subTexture);
        b.hitFlag.SetActive(false);

    }

    /// <summary>
    /// Recycles the block a collector touched by placing it at the far end of the track, then stops
    /// its particles after Spawn has moved it.
    /// </summary>
    public void HitByColector(string name) {
        Block collitionBlock = GetBlockByName(name);
        Spawn(collitionBlock);
        collitionBlock.brust.Stop();
        collitionBlock.brust.gameObject.SetActive(false);
        collitionBlock.ps.Stop();
        collitionBlock.ps.gameObject.SetActive(false);
    }



    private float currentBlockSize;

    /// <summary>
    /// After one beat divided by the ball's time scale, drops the block at 150 units per second for
    /// up to time seconds, stopping once it is no longer below the ball.
    /// </summary>
    private IEnumerator NoneStop(Block bl, float time = 0.3f) {
        yield return new WaitForSeconds(jumpTime / GameController.c.b.ph.timeScale);
        float t = 0;
        while (t < time) {
            t += Time.deltaTime;
            if (bl.obj.transform.position.y < GameController.c.b.transform.position.y) {
                bl.obj.transform.position += Vector3.down * Time.deltaTime * 150f;
                yield return null;
            } else {
                break;
            }
        }

    }


    private void MoveSecondBlock() {
        blockList[1].obj.transform.position = blockList[1].obj.transform.position.SetPositionX((UnityEngine.Random.Range(0, 2) == 1 ? -1 : 1) * 4.3f + axisX);
        blockList[0].obj.transform.position = blockList[0].obj.transform.position.SetPositionX(axisX);
        blockList[2].obj.transform.position = blockList[2].obj.transform.position.SetPositionX(axisX);
        blockList[3].obj.transform.position = blockList[3].obj.transform.position.SetPositionX(axisX);

    }
    /// <summary>
    /// Returns all blocks to Block_MaxSize, animated over time seconds, or at once when time is 0
    /// or less.
    /// </summary>
    public void ResetBlockSize(float time = 0.3f) {
        StartCoroutine(ResetBlockSizeIE(time));
    }
    private IEnumerator ResetBlockSizeIE(float time) {
        Vector3 destination = Util.SetPositionXZ_Ratio(blockList[0].sq.transform.localScale, RemoteVariables.Block_MaxSize, RemoteVariables.Block_MaxSize);
        if (time > 0) {
            float t = 0;
            while (t < time) {
                t += Time.deltaTime;
                foreach (Block bl in blockList) {
                    // Lerps from the current scale each frame, which eases in; on the last frame
                    // the factor is at least 1, so the loop ends exactly at destination.
                    bl.sq.transform.localScale = Vector3.Lerp(bl.sq.transform.localScale, destination, t / time);
                }
                yield return null;
            }
        } else {
            foreach (Block bl in blockList) {
                bl.sq.transform.localScale = destination;
            }
        }
        currentBlockSize = RemoteVariables.Block_MaxSize;
    }

    /// <summary>
    /// Fades to a different random colour set; when the bag returns the current one, the next index
    /// is used instead, wrapping at the end.
    /// </summary>
    public void SwitchBackGround() {
        onTransition = true;
        int nextColorIndex = GetRandomColorIndex();

        if (nextColorIndex == currentBg) {
            nextColorIndex += 1;
            if (nextColorIndex == colorSet.Length) {
                nextColorIndex = 0;
            }
        }
        bgCoroutine = StartCoroutine(BackgroundTransition(currentBg, nextColorIndex));
    }

    /// <summary>
    /// Bag of colour indices not yet drawn; refilled when empty, so each index is drawn once per
    /// refill.
    /// </summary>
    private List<int> alreadySelected = new List<int>();
    private int GetRandomColorIndex() {
        if (alreadySelected.Count == 0) {
            for (var i = 0; i < colorSet.Length; i++) {
                alreadySelected.Add(i);
            }
        }
        var index = UnityEngine.Random.Range(0, alreadySelected.Count);
        var result = alreadySelected[index];
        alreadySelected.RemoveAt(index);
        return result;
    }

    private IEnumerator BackgroundTransition(int current, int next) {
        float time = 0.3f;
        // currentBg changes at once, so blocks spawned during the fade already use the new
        // colours.
        currentBg = next;
        if (bgsIm.Length > current && bgsIm.Length > next) {
            bgsIm[next].transform.gameObject.SetActive(true);
            bgsIm[current].CrossFadeAlpha(0, time, false);
            bgsIm[next].canvasRenderer.SetAlpha(0f);
            bgsIm[next].CrossFadeAlpha(1, time, false);
        }

        // Every block is retextured and its cone shown again, undoing cones hidden by Nonstop and
        // Relax blocks.
        for(int i =0; i< blockList.Count; i++){
            blockList[i].SetTexture(colorSet[currentBg].mainTexture, colorSet[currentBg].subTexture);
            blockList[i].cone.SetActive(true);
        }

        yield return new WaitForSeconds(time);
        if (bgsIm.Length > current)
            bgsIm[current].transform.gameObject.SetActive(false);
        onTransition = false;
    }

    /// <summary>
    /// Grows the combo object from scale 0.035 to 0.35 over timer seconds while raising it and
    /// fading its tint alpha from 50/255 to 0, then hides it. Halfway, the scale is 0.1925 and the
    /// height 12.1. With timer 0 or less it is hidden at once.
    /// </summary>
    private IEnumerator ComboEffect(Block bl, float timer) {
        Color comboMaColor = bl.comboMa.GetColor("_TintColor");
        comboMaColor.a = 50 / 255f;
        bl.comboMa.SetColor("_TintColor", comboMaColor);
        if (timer > 0) {
            float t = 0;
            while (t < 1f) {
                t += Time.deltaTime / timer;
                var scale = Mathf.Lerp(0.035f, 0.35f, t);
                bl.combo.transform.SetScale(scale);
                // Height is proportional to scale: 2.2 at the start scale, 22 at the end.
                Vector3 pos = new Vector3(0, scale / 0.035f * 2.2f, 0);
                bl.combo.transform.SetLocalPosition(pos);
                comboMaColor.a = Mathf.Lerp(50, 0, t) / 255f;
                bl.comboMa.SetColor("_TintColor", comboMaColor);
                yield return null;
            }
        }

        bl.combo.SetActive(false);
    }
}
