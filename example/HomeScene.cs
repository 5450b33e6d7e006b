/*
 * Builds the Home scene on one canvas that holds HomeManager and GroundMusic. Create lays out the
 * top bar, the home tab with its disk, side buttons, profile and song list, then the hidden Balls,
 * Achievements and Settings tabs, and last the bottom menu. Buttons are wired through
 * Build.Button<T>, each naming a target component and the method the click calls on it. The menu
 * has five buttons but contentTabs has four entries, because Balls and Themes both use the Balls
 * object, which carries a BallList and a ThemeList.
 */
using UnityEngine;
using UnityEngine.UI;

// The Home scene: the top bar, the four tabs (home with the song list, balls, achievements, settings)
// and the menu that switches them.
public static class HomeScene
{
    public static void Create()
    {
        GameObject canvas = Build.Ui("Canvas");
        canvas.AddComponent<Canvas>();
        HomeManager home = canvas.AddComponent<HomeManager>();
        // GroundMusic lives on the same canvas object as HomeManager.
        home.groundMusic = canvas.AddComponent<GroundMusic>();

        Top(canvas.transform);

        GameObject main = Build.Ui("Home", canvas.transform);
        home.homeContainer = main;
        home.songName = Build.Label("Song", main.transform, "", 0, 700);
        // diskAnim is an array holding one Animation, the one Disk returns.
        home.diskAnim = new[] { Disk(main.transform) };
        Build.Button("Play", main.transform, home, h => h.Play(), "Play", 0, 300);
        Build.Button("Tips", main.transform, home, h => h.ShowTips(0), "?", -450, 800);
        // The two buttons differ only in the index passed to ShowTips: 0 and 1.
        Build.Button("HowTo", main.transform, home, h => h.ShowTips(1), "How to play", -450, 700);
        Build.Button("DailyGift", main.transform, home, h => h.ShowDailyGift(), "Daily gift", 450, 800);
        Build.Button("LeaderBoard", main.transform, home, h => h.ShowLeaderBoard(), "Leaderboard", 450, 700);
        Build.Button("Event", main.transform, home, h => h.Event_Click(), "Event", 450, 600);
        // The gift picture is placed at (-450, 600), under Tips at 800 and HowTo at 700 in the
        // same column.
        HourlyGift(main.transform);
        LeaderBoardUI profile = Profile(main.transform);
        // The profile goes into Songs so that the list's Facebook button calls FacebookLogin_Click
        // on the same LeaderBoardUI as the profile's own button.
        Songs(main.transform, profile);

        GameObject balls = Balls(canvas.transform);
        // BallList is added inside Balls, so it is fetched back with GetComponent, and ThemeList
        // goes on the same object.
        home.ballList = balls.GetComponent<BallList>();
        home.themeList = balls.AddComponent<ThemeList>();
        GameObject achievements = AchievementList(canvas.transform);
        GameObject settings = Build.Ui("Settings", canvas.transform).Hidden();
        Build.Label("Title", settings.transform, "Settings");
        // The tabs are in the order home, balls, achievements, settings.
        home.contentTabs = new[] { main, balls, achievements, settings };

        GameObject menu = Build.Ui("Menu", canvas.transform, 0, -900);
        // The buttons run from x -400 to 400 in steps of 200 along the menu at y -900.
        home.bottomButtons = new[]
        {
            Build.Button("Home", menu.transform, home, h => h.ShowHome_Click(), "Home", -400).gameObject,
            Build.Button("Balls", menu.transform, home, h => h.ShowBallList(), "Balls", -200).gameObject,
            Build.Button("Themes", menu.transform, home, h => h.ShowThemeList(), "Themes", 0).gameObject,
            Build.Button("Achievements", menu.transform, home, h => h.ShowAchievement(), "Achievements", 200).gameObject,
            Build.Button("Settings", menu.transform, home, h => h.ShowSettings(), "Settings", 400).gameObject,
        };
    }

    static void Top(Transform parent)
    {
        GameObject top = Build.Ui("Top", parent, 0, 900);
        TopBar topBar = top.AddComponent<TopBar>();
        topBar.diamiondText = Build.Label("Gems", top.transform, "0", 300);
        topBar.scoreText = Build.Label("Score", top.transform, "0");
        // The home screen hides the score label and shows only the gem count.
        topBar.scoreText.gameObject.Hidden();
        // The lambda does not use its TopBar argument; the click calls the static Util.ShowPopUp
        // with "Shop".
        Build.Button("Shop", top.transform, topBar, t => Util.ShowPopUp("Shop"), "+", 420);
    }

    // The spinning disk of the current song; it beats with the music and changes its picture now and then.
    static Animation Disk(Transform parent)
    {
        GameObject disk = Build.Ui("Disk", parent, 0, 500);
        DiskIcons icons = disk.AddComponent<DiskIcons>();
        icons.disk1 = Build.Picture("Icon1", disk.transform);
        icons.disk2 = Build.Picture("Icon2", disk.transform);
        // The three sprites are blank 2 by 2 images named disk1, disk2 and disk3.
        icons.diskIcons = new[] { Build.BlankSprite("disk1"), Build.BlankSprite("disk2"), Build.BlankSprite("disk3") };
        return disk.AddComponent<Animation>();
    }

    static void HourlyGift(Transform parent)
    {
        Image gift = Build.Picture("Gift", parent, -450, 600);
        ItweenShakeEffect shake = gift.gameObject.AddComponent<ItweenShakeEffect>();
        shake.giftImg = gift;
        shake.active = Build.BlankSprite("gift_active");
        shake.inactive = Build.BlankSprite("gift_inactive");
        shake.text = Build.Label("Text", gift.transform);
    }

    static LeaderBoardUI Profile(Transform parent)
    {
        GameObject go = Build.Ui("Profile", parent, 0, 150);
        LeaderBoardUI profile = go.AddComponent<LeaderBoardUI>();
        profile.profileImage = Build.Picture("Photo", go.transform, -400);
        // The photo starts hidden, and EventEgg sits at the same x of -400.
        profile.profileImage.gameObject.Hidden();
        Build.Picture("EventEgg", go.transform, -400);
        profile.profileText = Build.Label("Name", go.transform, "", -250);
        profile.titleText = Build.Label("Title", go.transform);
        profile.diamondText = Build.Label("Gems", go.transform, "", 0, -40);
        Build.Button("Facebook", go.transform, profile, p => p.FacebookLogin_Click(), "Facebook", 400);
        return profile;
    }

    // The song menu: rows are copies of the hidden templates, stacked below the Facebook button in the
    // same content object that holds the upload buttons.
    static void Songs(Transform parent, LeaderBoardUI profile)
    {
        GameObject go = Build.Ui("Songs", parent, 0, -100);
        SongList list = go.AddComponent<SongList>();
        GameObject view = Build.Ui("Scroll View", go.transform);
        ScrollRect scroll = view.AddComponent<ScrollRect>();
        GameObject content = Build.Ui("Content", view.transform);
        scroll.content = (RectTransform)content.transform;
        list.container = scroll.content;
        // ScrollChange runs on every change of the scroll position.
        scroll.onValueChanged.AddPersistentListener(list, l => l.ScrollChange());
        // container and currentTransform both refer to the same content object.
        list.currentTransform = content.transform;

        list.facebookButton = Build.Button("Facebook", content.transform, profile, p => p.FacebookLogin_Click(), "Log in with Facebook").gameObject;
        Build.Button("Button1", content.transform, list, l => l.UploadButton_Click(1), "Add your song (free)").gameObject.Hidden();
        Build.Button("Button2", content.transform, list, l => l.UploadButton_Click(2), "Add your song (video)").gameObject.Hidden();
        // The price is placed in the label text when the button is built, so a later change to
        // SongList.localItemPrice does not reach this label.
        Build.Button("Button3", content.transform, list, l => l.UploadButton_Click(3), "Add your song (" + SongList.localItemPrice + ")").gameObject.Hidden();

        list.openedItem = SongRow("Opened", content.transform, SONGTYPE.OPEN);
        list.lockedItem = SongRow("Locked", content.transform, SONGTYPE.LOCK);
        list.videoItem = SongRow("Video", content.transform, SONGTYPE.VIDEO);
        list.inviteItem = SongRow("Invite", content.transform, SONGTYPE.INVITE);
        // Local uses the OPEN type, so it gets the best score and stars like Opened, but its extra
        // is Details, because the Rank panel depends on the name "Opened".
        list.localItem = SongRow("Local", content.transform, SONGTYPE.OPEN);

        // Up is a child of Songs rather than of the content, so it does not scroll with the rows.
        list.upButton = Build.Button("Up", go.transform, list, l => l.ScrollToTop(), "Top", 450, 0).gameObject.Hidden();
        list.lineObj = Build.Picture("Line", go.transform).gameObject;
        Build.Ui("Banner", go.transform).Hidden();
    }

    // A row template: the row itself is the button (ItemClick); the disk beside it previews the song.
    static GameObject SongRow(string name, Transform parent, SONGTYPE type)
    {
        // A label-less button: the row's visible text comes from the Name label added below.
        Button button = Build.Button(name, parent);
        GameObject row = button.gameObject.Hidden();
        SongItem item = row.AddComponent<SongItem>();
        item.type = type;
        button.onClick.AddPersistentListener(item, i => i.ItemClick());
        item.nameText = Build.Label("Name", row.transform, "", -200, 20);

        GameObject music = Build.Ui("Music", row.transform, -400);
        GameObject disk = Build.Picture("Disk", music.transform).gameObject;
        Build.Picture("Loading", disk.transform).gameObject.Hidden();
        item.diskAnim = disk.AddComponent<Animation>();
        Build.Button("Play", music.transform, item, i => i.ItemPlaySong(), "Play");
        // Play and Pause both call ItemPlaySong; Pause starts hidden.
        Build.Button("Pause", music.transform, item, i => i.ItemPlaySong(), "Pause").gameObject.Hidden();

        if (type == SONGTYPE.OPEN)
        {
            // The best score sits under the name at y -20, and the three hidden stars sit at x
            // 100, 150 and 200.
            item.bestScoreText = Build.Label("Best", row.transform, "", -200, -20);
            item.star1 = Build.Picture("Star1", row.transform, 100).gameObject.Hidden();
            item.star2 = Build.Picture("Star2", row.transform, 150).gameObject.Hidden();
            item.star3 = Build.Picture("Star3", row.transform, 200).gameObject.Hidden();
        }
        if (name == "Opened")
        {
            item.rankPanel = Build.Button("Rank", row.transform, item, i => i.ShowBoard(), null, 400).gameObject;
            Build.Label("Text", item.rankPanel.transform, "--");
        }
        if (name == "Local")
        {
            Build.Button("Details", row.transform, item, i => i.ShowDetails_Click(), "...", 400);
        }
        // The extra for each type is placed at x 400 on the right of the row: Rank, Details, the
        // price, or a fixed "Video" or "Free" label.
        if (type == SONGTYPE.LOCK)
        {
            item.priceText = Build.Label("Price", row.transform, "", 400);
        }
        if (type == SONGTYPE.VIDEO)
        {
            Build.Label("Watch", row.transform, "Video", 400);
        }
        if (type == SONGTYPE.INVITE)
        {
            Build.Label("Free", row.transform, "Free", 400);
        }
        return row;
    }

    static GameObject Balls(Transform parent)
    {
        GameObject go = Build.Ui("Balls", parent).Hidden();
        BallList list = go.AddComponent<BallList>();
        list.priceText = Build.Label("Price", go.transform, "", 0, 700);
        list.ballContainer = Build.Ui("Grid", go.transform);
        for (int i = 0; i < LoadingScene.BallCount; i++)
        {
            // Copies the loop variable so that each lambda captures its own index; capturing i
            // would let every click see the loop's last value.
            int id = i;
            // Four columns at x -300, -100, 100 and 300 and rows 300 apart; with BallCount 10,
            // ball 9 lands in column 1 of row 2 at (-100, -300).
            Transform ball = Build.Button("Ball" + i, list.ballContainer.transform, list, l => l.Click(id), null, -300 + 200 * (i % 4), 300 - 300 * (i / 4)).transform;
            Build.Picture("Normal", ball);
            GameObject locked = Build.Ui("Lock", ball);
            Build.Picture("Video", locked.transform);
            Build.Label("Text", Build.Ui("Purchase", locked.transform).transform);
            // Each ball has a Normal picture, a Lock group holding Video and Purchase with a Text,
            // and a hidden Select marker.
            Build.Picture("Select", ball).gameObject.Hidden();
        }
        Build.Button("Close", go.transform, list, l => l.Close(), "Close", 0, -700);
        return go;
    }

    static GameObject AchievementList(Transform parent)
    {
        GameObject go = Build.Ui("Achievements", parent).Hidden();
        Achievements achievements = go.AddComponent<Achievements>();
        GameObject content = Build.Ui("Content", Build.Ui("Scroll View", go.transform).transform, 0, 600);
        achievements.container = (RectTransform)content.transform;
        // The row template is created inactive inside the container that Achievements fills.
        achievements.item = AchievementRow(content.transform);
        Build.Button("Close", go.transform, achievements, a => a.Close(), "Close", 0, -700);
        Build.Ui("Banner", go.transform).Hidden();
        return go;
    }

    static GameObject AchievementRow(Transform parent)
    {
        GameObject row = Build.Ui("Item", parent).Hidden();
        AchievementItem item = row.AddComponent<AchievementItem>();
        item.icon = Build.Picture("Icon", row.transform, -400);
        item.titleText = Build.Label("Title", row.transform, "", -200, 20);
        item.subText = Build.Label("Sub", row.transform, "", -200, -20);
        item.diamondText = Build.Label("Gems", Build.Ui("Reward", row.transform, 200).transform);
        item.statusIcon = Build.Ui("Status", row.transform, 0, -20);
        item.progressIcon = Build.Picture("Bar", item.statusIcon.transform);
        // Filled is the image type for which fillAmount draws a partial bar.
        item.progressIcon.type = Image.Type.Filled;
        item.progressText = Build.Label("Progress", item.statusIcon.transform);
        Build.Button("Claim", row.transform, item, i => i.Claim(), "Claim", 400);
        return row;
    }
}
