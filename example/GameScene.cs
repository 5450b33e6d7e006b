/*
 * Builds the Game scene graph and wires each component by assigning fields directly, so an object
 * is created before the component that points at it. Create makes the background canvas, the
 * controller object holding GameController and Spawner, the effects, the boost road and the ball,
 * then the camera rig and its children, and then fills Spawner with the platform template and
 * colour sets before building the UI last. Templates and effects are mostly created inactive
 * through Hidden, which leaves the components to show them. ColorSets sizes both the background
 * images and the spawner's colour sets, so index i of one lines up with index i of the other.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The Game scene: the platform template, the ball, the camera rig with the collector and the death
// trigger, the boost road, and the UI (prepare, continue and result screens, top bar, background).
public static class GameScene
{
    /// <summary>
    /// Also indexes the four-entry tints array when colour sets are built, so it must not exceed
    /// the number of tints.
    /// </summary>
    public const int ColorSets = 4;

    public static void Create()
    {
        GameObject background = Build.Ui("Background");
        // The background canvas's RectTransform is later handed to Follow as both its background
        // and its overlay rect.
        background.AddComponent<Canvas>();
        Image[] backgrounds = new Image[ColorSets];
        for (int i = 0; i < ColorSets; i++)
        {
            backgrounds[i] = Build.Picture("Bg" + i, background.transform);
        }
        List<BackgroundLine> lines = new List<BackgroundLine>();
        List<BackgroundBoost> boosts = new List<BackgroundBoost>();
        // Three lines and three boosts are made in step, and the two lists go to the Ball as
        // listLine and listBoostLine.
        for (int i = 0; i < 3; i++)
        {
            lines.Add(Build.Picture("Line" + i, background.transform).gameObject.AddComponent<BackgroundLine>());
            boosts.Add(Build.Picture("Boost" + i, background.transform).gameObject.AddComponent<BackgroundBoost>());
        }

        GameObject controller = Build.Node("GameController");
        GameController gameController = controller.AddComponent<GameController>();
        Spawner spawner = controller.AddComponent<Spawner>();

        // Placed at (0, -100, -100) and inactive until used; its trigger collider and the
        // "ScoreEffect" tag are set before it is hidden.
        GameObject scoreEffect = Build.Node("ScoreEffect", null, 0, -100, -100);
        scoreEffect.AddComponent<TextMesh>();
        scoreEffect.AddComponent<Animation>();
        scoreEffect.AddComponent<BoxCollider>().isTrigger = true;
        scoreEffect.tag = "ScoreEffect";
        scoreEffect.Hidden();

        GameObject boostRoad = Build.Node("BoostRoad");
        // The collector moves each passed tile up by Block_Total spans; a tile is thicker than the
        // boosting ball's climb between two physics steps (up to two frames), so none is skipped.
        for (int i = 0; i < RemoteVariables.Block_Total; i++)
        {
            // Every tile sits at the road's local origin, because Node is given no offset; each is
            // a trigger tagged "BoostRoad" measuring 400 by 8 by 400.
            BoxCollider tile = Build.Node("Road" + i, boostRoad.transform).AddComponent<BoxCollider>().Tagged("BoostRoad");
            tile.isTrigger = true;
            tile.size = new Vector3(400, 8, 400);
        }
        // The whole road starts inactive; Physics2 keeps a reference to it through boostRoad.
        boostRoad.Hidden();

        GameObject ball = Build.Node("Ball");
        // The ball's collider is a trigger, and the Rigidbody added next is what lets Unity report
        // its trigger contacts with the static colliders it meets, such as tiles, platform
        // squares, the collector and the death slab.
        ball.AddComponent<SphereCollider>().isTrigger = true;
        Rigidbody body = ball.AddComponent<Rigidbody>();
        Physics2 physics = ball.AddComponent<Physics2>();
        physics.rb = body;
        physics.boostRoad = boostRoad;
        Ball ballScript = ball.AddComponent<Ball>();
        ballScript.ph = physics;
        ballScript.scoreEffect = scoreEffect.GetComponent<TextMesh>();
        ballScript.listLine = lines;
        ballScript.listBoostLine = boosts;
        ballScript.hexagon = Build.Node("Hexagon", ball.transform).AddComponent<SpriteRenderer>();
        gameController.b = ballScript;

        GameObject rig = Build.Node("Follow");
        Follow follow = rig.AddComponent<Follow>();
        follow.aim = ball;
        follow.bgRectTransform = (RectTransform)background.transform;
        // Both rect references point at the same background transform.
        follow.overlayRectTransform = (RectTransform)background.transform;
        SpriteRenderer glow = Build.Node("GlowEffect", rig.transform).AddComponent<SpriteRenderer>();
        Build.Node("Glow", glow.transform).AddComponent<SpriteRenderer>();
        glow.gameObject.Hidden();
        // As a child of the rig the camera sits 6 units above and 10 behind the rig's origin, so
        // it moves with the rig.
        Build.Node("Main Camera", rig.transform, 0, 6, -10).AddComponent<Camera>();
        GameObject explosion = Build.Node("BoostExplosion", rig.transform);
        Build.Node("Ring0", explosion.transform).AddComponent<SpriteRenderer>();
        Build.Node("Ring1", explosion.transform).AddComponent<SpriteRenderer>();
        explosion.Hidden();
        GameObject gemEffect = Build.Node("BoostGemEffect", rig.transform);
        gemEffect.AddComponent<ParticleSystem>();
        gemEffect.AddComponent<BoostGemEffect>();
        gemEffect.Hidden();
        // The platforms climb straight up: the collector, under the camera, takes the platforms the ball has
        // left behind below it; the death trigger lies lower still and catches a ball that missed.
        GameObject collector = Build.Node("Collector", rig.transform, 0, -7, 0);
        // A slab 400 wide and 6 thick, 7 units below the rig's origin.
        collector.AddComponent<BoxCollider>().size = new Vector3(400, 6, 400);
        // Kinematic, so the collector moves only with its parent rig and is not pulled by gravity
        // or pushed by contacts.
        collector.AddComponent<Rigidbody>().isKinematic = true;
        collector.AddComponent<Colletor>();
        // Placed at -21, which is 14 units below the collector; it has no Rigidbody of its own, so
        // its contacts come through the ball's Rigidbody.
        GameObject death = Build.Node("Death", rig.transform, 0, -21, 0);
        death.AddComponent<BoxCollider>().size = new Vector3(400, 2, 400);
        death.AddComponent<DeathTrigger>();
        ParticleSystem snow = Build.Node("Snow", rig.transform).AddComponent<ParticleSystem>();
        snow.loop = true;
        gameController.streakPs = snow;
        // The snow system is one instance shared by GameController as streakPs and by the
        // BoliderEffect as ps.
        Build.Node("Bolider", rig.transform).AddComponent<BoliderEffect>().ps = snow;

        GameObject boostMarker = Build.Node("BoostMarker");
        boostMarker.AddComponent<RotateObject>();
        boostMarker.Hidden();

        // The BEST text sits one unit above this line object at y 1, so with no parent it ends up
        // at y 2; the collider spans 400 along x and 1 along y and z.
        GameObject best = Build.Node("LineHighScore", null, 0, 1, 0);
        Build.Node("Text", best.transform, 0, 1, 0).AddComponent<TextMesh>().text = "BEST";
        Build.Node("Line", best.transform);
        best.AddComponent<BoxCollider>().size = new Vector3(400, 1, 1);
        best.AddComponent<LineBreak>();
        best.Hidden();

        spawner.block = Platform();
        spawner.boostObj = boostMarker;
        spawner.lineHighScore = best;
        spawner.followCamera = rig;
        spawner.bgsIm = backgrounds;
        spawner.colorSet = new ColorSet[ColorSets];
        // The tints run cyan, yellow, green, red; set i uses tints[i] for its block, fog and clone
        // colours, while combo is always white.
        Color[] tints = { Color.cyan, Color.yellow, Color.green, Color.red };
        for (int i = 0; i < ColorSets; i++)
        {
            // Every set gets two fresh blank 2 by 2 textures of its own.
            spawner.colorSet[i] = new ColorSet { block = tints[i], combo = Color.white, fog = tints[i], clone = tints[i], mainTexture = Build.Blank(), subTexture = Build.Blank() };
        }
        // The same four tints also serve as the combo colours.
        spawner.comboColors = tints;

        Interface(gameController);
    }

    // The platform template: Spawner.InsertBlock looks up every child here, and clones it for the others.
    static GameObject Platform()
    {
        GameObject block = Build.Node("Block");
        PlatformJoker joker = block.AddComponent<PlatformJoker>();
        // The curve starts at 0, dips to -1 at time 0.5 and comes back to 0 at 1; curve_moving
        // rises in a straight line from -1 at time 0 to 1 at time 1.
        joker.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, -1), new Keyframe(1, 0));
        joker.curve_moving = AnimationCurve.Linear(0, -1, 1, 1);

        GameObject square = Build.Node("Square", block.transform);
        BoxCollider squareCollider = square.AddComponent<BoxCollider>().Tagged("Block");
        squareCollider.isTrigger = true;
        // The square is a 3 by 0.6 by 3 trigger tagged "Block", the part of a platform the ball's
        // trigger touches.
        squareCollider.size = new Vector3(3, 0.6f, 3);
        square.AddComponent<Animation>();
        // The number of material slots differs by child: one for Cone, three for Clylinder and for
        // ClylinderSub's Model, and two for Combo.
        Renderer(Build.Node("Cone", square.transform), 1);
        Renderer(Build.Node("Clylinder", square.transform), 3);
        GameObject sub = Build.Node("ClylinderSub", square.transform);
        Renderer(Build.Node("Model", sub.transform), 3);
        sub.Hidden();

        Build.Node("PS-Hit", block.transform).AddComponent<ParticleSystem>();
        Build.Node("Brust", block.transform).AddComponent<ParticleSystem>();

        GameObject combo = Build.Node("Combo", block.transform, 0, 2.5f, 0);
        // With the 0.035 scale, the 80 by 60 by 80 box of the combo collider spans 2.8 by 2.1 by
        // 2.8 units under an unscaled block, placed 2.5 above it.
        combo.transform.localScale = Vector3.one * 0.035f;
        combo.AddComponent<BoxCollider>().Tagged("Combo").size = new Vector3(80, 60, 80);
        Renderer(combo, 2);
        Build.Node("Sparks", combo.transform).AddComponent<ParticleSystem>();
        combo.Hidden();

        Gem(block.transform, "Diamond", 0, 0);
        GameObject extra = Build.Node("DiamondExtra", block.transform);
        // Each offset is one square width (3) from the centre along x or z, so the four extra gems
        // sit over the neighbouring positions; they are named "1" to "4".
        float[,] around = { { -3, 0 }, { 3, 0 }, { 0, -3 }, { 0, 3 } };
        for (int i = 0; i < 4; i++)
        {
            Gem(extra.transform, (i + 1).ToString(), around[i, 0], around[i, 1]);
        }

        GameObject flags = Build.Node("Flags", block.transform);
        foreach (string flag in new[] { "Switching", "HyperJump", "Boost", "Hit" })
        {
            // Each flag is an empty inactive child under Flags, named Switching, HyperJump, Boost
            // or Hit.
            Build.Node(flag, flags.transform).Hidden();
        }
        return block;
    }

    static void Renderer(GameObject go, int materials)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        // Sets the slot count; the entries are created by the loop.
        renderer.sharedMaterials = new Material[materials];
        for (int i = 0; i < materials; i++)
        {
            renderer.sharedMaterials[i] = new Material { name = go.name + i };
        }
    }

    // A gem floats just above the platform, where the ball passes through it before landing.
    static void Gem(Transform parent, string name, float x, float z)
    {
        // At 1.2 above the platform with radius 0.6, the sphere covers heights 0.6 to 1.8.
        GameObject gem = Build.Node(name, parent, x, 1.2f, z);
        gem.AddComponent<SphereCollider>().radius = 0.6f;
        Diamond diamond = gem.AddComponent<Diamond>();
        diamond.model = Build.Node("Model", gem.transform);
        diamond.highlight = Build.Node("Highlight", gem.transform);
        diamond.effect = Build.Node("Effect", gem.transform).AddComponent<ParticleSystem>();
        // Every gem, the central one and the four extras, starts inactive.
        gem.Hidden();
    }

    /// <summary>
    /// Builds the game canvas with UIController and its three screens: prepare, continue and
    /// result; only prepare is left active.
    /// </summary>
    static void Interface(GameController gameController)
    {
        GameObject canvas = Build.Ui("Canvas");
        canvas.AddComponent<Canvas>();
        UIController ui = canvas.AddComponent<UIController>();

        // The top bar sits at y 900, with the gem count at x 400 and the score at its centre.
        GameObject bar = Build.Ui("TopBar", canvas.transform, 0, 900);
        TopBar topBar = bar.AddComponent<TopBar>();
        topBar.diamiondText = Build.Label("Gems", bar.transform, "", 400, 0);
        topBar.scoreText = Build.Label("Score", bar.transform);

        GameObject prepare = Build.Ui("Prepare", canvas.transform);
        Build.Label("Tap", prepare.transform, "Tap to play", 0, -400);
        GameObject hand = Build.Ui("Hand", prepare.transform, 0, -600);
        HandEffect handEffect = hand.AddComponent<HandEffect>();
        handEffect.left = Build.Node("Left", hand.transform).AddComponent<ParticleSystem>();
        handEffect.right = Build.Node("Right", hand.transform).AddComponent<ParticleSystem>();
        // Both hand particle systems loop.
        handEffect.left.loop = handEffect.right.loop = true;
        prepare.AddComponent<GameUI>().handEffect = handEffect;
        // The prepare screen stays active, unlike continue and result, so it is the screen that
        // shows first.
        ui.gameui = prepare;

        GameObject next = Build.Ui("Continue", canvas.transform);
        ContinueUI continueUI = next.AddComponent<ContinueUI>();
        continueUI.countDownText = Build.Label("CountDown", next.transform, "", 0, 200);
        continueUI.continueText = Build.Label("Text", next.transform, "", 0, 400);
        // The three buttons are stacked at y 0, -150 and -300 and get no listener here; ContinueUI
        // only keeps references to them.
        continueUI.continueButton = Build.Button("Video", next.transform, "Continue (video)", 0, 0);
        continueUI.continueButtonDiamond = Build.Button("Gems", next.transform, "Continue (50 gems)", 0, -150);
        continueUI.cancelButton = Build.Button("Cancel", next.transform, "No thanks", 0, -300);
        // An empty array rather than null, so a loop over the parts runs zero times.
        continueUI.countDownParts = new GameObject[0];
        next.Hidden();
        ui.continueui = next;

        GameObject over = Build.Ui("Result", canvas.transform);
        GameCompletedUI result = over.AddComponent<GameCompletedUI>();
        result.menuButton = Build.Button("Home", over.transform, result, r => r.Back(), "Home", -300, 800);
        result.songName = Build.Label("SongName", over.transform, "", 0, 600);
        result.scoreText = Build.Label("Score", over.transform, "", 0, 450);
        result.bestScoreText = Build.Label("Best", over.transform, "", 0, 350);
        result.diamondText = Build.Label("Gems", over.transform, "", 0, 250);
        // Rank is given "" rather than null so that its button has a Text child; that child, not
        // the button, is stored as rankText.
        result.rankText = Build.Button("Rank", over.transform, result, r => r.Rank_Click(), "", 300, 350).GetComponentInChildren<Text>();
        result.replayButton = Build.Button("Replay", over.transform, result, r => r.Replay(), "Replay", 0, -600);
        result.shareButton = Build.Button("Share", over.transform, result, r => r.Share(), "Share", 300, -600);
        result.x2Diamond = Build.Ui("X2Diamond", over.transform, 0, 150);
        Build.Button("VideoButton", result.x2Diamond.transform, result, r => r.X2Diamond_Click(), "x2 gems (video)");
        GameObject unlock = Build.Ui("NextSong", over.transform, 0, -200);
        result.unlockSong = unlock;
        result.unlockSongName = Build.Label("Name", unlock.transform);
        result.unlockSongAuthor = Build.Label("Author", unlock.transform, "", 0, -50);
        result.unlockSongDesc = Build.Label("Desc", unlock.transform, "", 0, 50);
        // Play, Video and Purchase all sit at (0, -150) under NextSong, and Video and Purchase
        // both call UnlockNextSong.
        result.unlockSongPlay = Build.Button("Play", unlock.transform, result, r => r.PlayNextSong(), "Play", 0, -150).gameObject;
        result.unlockVideo = Build.Button("Video", unlock.transform, result, r => r.UnlockNextSong(), "Unlock (video)", 0, -150).gameObject;
        // Passing null leaves Purchase without a Text of its own, so its only label is the Price
        // child added below.
        GameObject purchase = Build.Button("Purchase", unlock.transform, result, r => r.UnlockNextSong(), null, 0, -150).gameObject;
        result.unlockPurchase = purchase;
        result.unlockSongPrice = Build.Label("Price", purchase.transform);
        over.Hidden();
        // UIController holds the result screen as gameover; the TouchTip popup reaches
        // GameCompletedUI through this reference.
        ui.gameover = over;
    }
}
