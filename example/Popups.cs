/*
 * Registers a factory for every resource path the code loads, passing Host.RegisterPrefab a method
 * or lambda that builds a new object tree each time it runs. Each popup root is a Ui object with
 * its popup component, labels and buttons wired to methods of that component; NoticePrefab covers
 * the popups that only show text. Ball skins are registered for ids 1 to BallCount - 1 as a sprite
 * object each.
 */
using UnityEngine;

// The prefabs the code loads from Resources: the popups that Util.ShowPopUp opens on the Canvas, and the
// ball skins.
public static class Popups
{
    public static void Register()
    {
        // Method groups are passed, not called, so nothing is built at registration.
        Host.RegisterPrefab("Popups/MessagePopup", MessagePopupPrefab);
        Host.RegisterPrefab("Popups/Shop", ShopPrefab);
        Host.RegisterPrefab("Popups/RateUs", RateUsPrefab);
        // Closing the touch tip leads back to the prepare screen, as the result's Replay does.
        Host.RegisterPrefab("Popups/TouchTip", () => NoticePrefab("TouchTip", "Touch to play", p =>
        {
            // Closes the tip first, then calls Replay on the GameCompletedUI reached through
            // UIController.ui.gameover, which the Game scene's UI sets.
            p.Close();
            UIController.ui.gameover.GetComponent<GameCompletedUI>().Replay();
        }));
        // EasterEvent passes no close action, so its button falls back to the popup's own Close.
        Host.RegisterPrefab("Popups/EasterEvent", () => NoticePrefab("EasterEvent", "Event"));
        Host.RegisterPrefab("Popups/AchievementPopUp", AchievementPopUpPrefab);
        Host.RegisterPrefab("Popups/DailyGift", DailyGiftPrefab);
        Host.RegisterPrefab("Popups/Tips", TipsPrefab);
        Host.RegisterPrefab("Popups/LeaderBoard", LeaderBoardPrefab);
        Host.RegisterPrefab("Popups/SongDetails", SongDetailsPrefab);
        Host.RegisterPrefab("Popups/FileSelector", FileSelectorPrefab);
        // Ball 0 has no skin.
        for (int i = 1; i < LoadingScene.BallCount; i++)
        {
            // Copied so that each lambda keeps its own id; this registers paths "Balls/1" to
            // "Balls/9".
            int id = i;
            Host.RegisterPrefab("Balls/" + id, () => BallPrefab(id));
        }
    }

    static GameObject MessagePopupPrefab()
    {
        GameObject go = Build.Ui("MessagePopup");
        MessagePopup popup = go.AddComponent<MessagePopup>();
        popup.message = Build.Label("Message", go.transform);
        Build.Button("Close", go.transform, popup, p => p.Close(), "OK", 0, -200);
        return go;
    }

    static GameObject ShopPrefab()
    {
        GameObject go = Build.Ui("Shop");
        Shop shop = go.AddComponent<Shop>();
        shop.needMoreText = Build.Label("NeedMore", go.transform, "", 0, 400);
        string[] packs = { "", "500 gems", "1500 gems", "5000 gems", "No ads", "VIP" };
        // Index 0 is an empty entry that the loop skips, so Buy gets 1 to 5 in step with packs; y
        // = 300 - 120 * pack puts pack 1 at 180 and pack 5 at -300, above Close at -500.
        for (int i = 1; i < packs.Length; i++)
        {
            int pack = i;
            Build.Button("Pack" + pack, go.transform, shop, s => s.Buy(pack), packs[pack], 0, 300 - 120 * pack);
        }
        Build.Button("Close", go.transform, shop, s => s.Close(), "Close", 0, -500);
        return go;
    }

    static GameObject RateUsPrefab()
    {
        GameObject go = Build.Ui("RateUs");
        RateUs rate = go.AddComponent<RateUs>();
        Build.Label("Title", go.transform, "Enjoying the game? Rate us!", 0, 200);
        Build.Button("Rate", go.transform, rate, r => r.Rate(), "Rate", -150);
        Build.Button("Later", go.transform, rate, r => r.Later(), "Later", 150);
        Build.Button("Close", go.transform, rate, r => r.Close(), "Close", 0, -200);
        return go;
    }

    // A popup that only shows a text until closed.
    static GameObject NoticePrefab(string name, string text, System.Action<PopupUI> close = null)
    {
        GameObject go = Build.Ui(name);
        PopupUI popup = go.AddComponent<PopupUI>();
        Build.Label("Title", go.transform, text, 0, 200);
        // When close is null, the button calls p.Close().
        Build.Button("Close", go.transform, popup, close ?? (p => p.Close()), "Close", 0, -200);
        return go;
    }

    static GameObject AchievementPopUpPrefab()
    {
        GameObject go = Build.Ui("AchievementPopUp");
        AchievementPopUp popup = go.AddComponent<AchievementPopUp>();
        popup.icon = Build.Picture("Icon", go.transform, 0, 300);
        popup.titleText = Build.Label("Title", go.transform, "", 0, 150);
        popup.diamondText = Build.Label("Gems", go.transform);
        Build.Button("Claim", go.transform, popup, p => p.Claim(), "Claim", 0, -150);
        Build.Button("Close", go.transform, popup, p => p.Close(), "Close", 0, -300);
        return go;
    }

    static GameObject DailyGiftPrefab()
    {
        GameObject go = Build.Ui("DailyGift");
        DailyGift gift = go.AddComponent<DailyGift>();
        // One day slot for every entry of DailyGift.gifts.
        gift.days = new Transform[DailyGift.gifts.Length];
        for (int i = 0; i < gift.days.Length; i++)
        {
            // Four slots per row: slot i = 6 goes to column 2 and row 1, at x 100 and y 50.
            Transform day = Build.Ui("Day" + (i + 1), go.transform, -300 + 200 * (i % 4), 300 - 250 * (i / 4)).transform;
            Build.Label("Gems", day);
            Build.Picture("Claimed", day).gameObject.Hidden();
            Build.Picture("Today", day).gameObject.Hidden();
            gift.days[i] = day;
        }
        gift.claimButton = Build.Button("Claim", go.transform, gift, g => g.Claim(), "Claim", 0, -300);
        Build.Button("Close", go.transform, gift, g => g.Close(), "Close", 0, -450);
        return go;
    }

    static GameObject TipsPrefab()
    {
        GameObject go = Build.Ui("Tips");
        Tips tips = go.AddComponent<Tips>();
        tips.pages = new[]
        {
            Build.Label("Page1", go.transform, "Tips").gameObject,
            Build.Label("Page2", go.transform, "How to play").gameObject,
        };
        Build.Button("Close", go.transform, tips, t => t.Close(), "Close", 0, -500);
        return go;
    }

    static GameObject LeaderBoardPrefab()
    {
        GameObject go = Build.Ui("LeaderBoard");
        BoardManager board = go.AddComponent<BoardManager>();
        board.titleText = Build.Label("Title", go.transform, "", 0, 700);
        board.yourScoreText = Build.Label("YourScore", go.transform, "", 0, 600);
        GameObject rows = Build.Ui("Rows", go.transform, 0, 450);
        // The row template is an active child of Rows, with Rank at x -400, Name at the centre and
        // Score at x 400.
        board.rowTemplate = Build.Ui("Row", rows.transform);
        Build.Label("Rank", board.rowTemplate.transform, "", -400);
        Build.Label("Name", board.rowTemplate.transform);
        Build.Label("Score", board.rowTemplate.transform, "", 400);
        Build.Button("Close", go.transform, board, b => b.Close(), "Close", 0, -700);
        return go;
    }

    static GameObject SongDetailsPrefab()
    {
        GameObject go = Build.Ui("SongDetails");
        SongDetails details = go.AddComponent<SongDetails>();
        details.nameText = Build.Label("Name", go.transform, "", 0, 200);
        details.pathText = Build.Label("Path", go.transform, "", 0, 100);
        Build.Button("Remove", go.transform, details, d => d.Remove(), "Remove", 0, -100);
        Build.Button("Close", go.transform, details, d => d.Close(), "Close", 0, -250);
        return go;
    }

    // Rows are copies of the row template; FileSelector wires their clicks itself.
    static GameObject FileSelectorPrefab()
    {
        GameObject go = Build.Ui("FileSelector");
        FileSelector selector = go.AddComponent<FileSelector>();
        GameObject content = Build.Ui("Content", Build.Ui("Scroll View", go.transform).transform, 0, 600);
        selector.container = (RectTransform)content.transform;
        // A Button without a label; its Name label is added on the next line.
        selector.rowTemplate = Build.Button("Row", content.transform).gameObject;
        Build.Label("Name", selector.rowTemplate.transform);
        Build.Button("Close", go.transform, selector, s => s.Close(), "Close", 0, -700);
        return go;
    }

    static GameObject BallPrefab(int id)
    {
        GameObject go = Build.Node("Skin");
        // The sprite is a blank 2 by 2 image named after the ball id, such as ball_3.
        go.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite("ball_" + id);
        return go;
    }
}
