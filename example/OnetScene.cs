/*
 * Builds the play scene by hand and drives it from typed commands. Build wires the GamePlayOnet
 * component to its sounds, tile parent, prefabs, HUD, result windows and three levels. Window
 * records each window so Screen can list the open ones. Command turns words into tile clicks,
 * button callbacks or a key release, then runs one frame. Screen prints the open windows, time
 * bar, board and path as text. Time moves only through Engine.RunFrame in steps of FRAME, so Build
 * must run before any other member, since all of them read game.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The play scene as Unity would load it, and what a player's clicks and keys do in it.
/// </summary>
public class OnetScene
{
    /// <summary>
    /// Fixed frame step: 0.05 s gives 20 frames per second of game time, in both Wait and Command.
    /// </summary>
    public const float FRAME = 0.05f;

    public GamePlayOnet game;
    /// <summary>
    /// Every window made by Window, in creation order; Screen lists the active ones in this order.
    /// </summary>
    List<GameObject> windows = new List<GameObject>();

    /// <summary>
    /// Builds the scene: the play screen with its sounds and tiles' parent, the HUD, the windows, the prefabs and
    /// the levels, set as the inspector would set them.
    /// </summary>
    public static OnetScene Build()
    {
        OnetScene scene = new OnetScene();
        GameObject root = new GameObject("GamePlayOnet");
        GamePlayOnet game = scene.game = root.AddComponent<GamePlayOnet>();

        game.soundGame = new SoundGame();
        game.soundGame.levelSound = Child(root, "LevelSound").AddComponent<AudioSource>();
        game.soundGame.actionSound = Child(root, "ActionSound").AddComponent<AudioSource>();
        game.soundGame.clipLevelLoaded = new AudioClip { name = "LevelLoaded" };
        game.soundGame.clipSelection = new AudioClip { name = "Selection" };
        game.soundGame.clipWrong = new AudioClip { name = "Wrong" };
        game.soundGame.clipCorrect = new AudioClip { name = "Correct" };
        game.soundGame.clipLevelSwap = new AudioClip { name = "LevelSwap" };
        game.listItems = Child(root, "ListItems").transform;

        // The inactive parent keeps the templates out of GetComponentsInChildren, so RunFrame
        // never starts or updates them; Instantiate copies each template's own active flag, so its
        // copies come out active at the root.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        game.items = new ItemDetail();
        game.items.itemPrefab = Child(prefabs, "Item");
        game.items.itemPrefab.AddComponent<UISprite>();
        game.items.itemPrefab.AddComponent<ItemScript>();
        game.items.listNames = new[] { "Cat", "Dog", "Fox", "Owl", "Bee", "Cow", "Pig", "Elk", "Yak", "Ant" };
        game.pathPrefab = Child(prefabs, "Path");
        game.pathPrefab.AddComponent<UISprite>();
        game.pointPrefab = Child(prefabs, "Point");
        game.pointPrefab.AddComponent<UISprite>();

        HUDGame hud = game.hudGame = new HUDGame();
        hud.search = 3;
        hud.swap = 3;
        // Each window is a hidden root object; its labels hang under it for Screen to find.
        hud.hudWindow = scene.Window("HUD");
        hud.txtlevel = Label(hud.hudWindow, "Level");
        hud.lblMode = Label(hud.hudWindow, "Mode");
        hud.txtscore = Label(hud.hudWindow, "Score");
        hud.txtsearch = Label(hud.hudWindow, "Search");
        hud.txtswap = Label(hud.hudWindow, "Swap");
        // TextEffect reads the UILabel on its own object when it shows or clears text, so the
        // label is added first on the same child.
        hud.scoreText = Label(hud.hudWindow, "Points").gameObject.AddComponent<TextEffect>();
        hud.lblNameItem = Label(hud.hudWindow, "Name").gameObject.AddComponent<TextEffect>();
        hud.timeLine = Child(hud.hudWindow, "Time").AddComponent<UISlider>();

        CompletedGame completed = game.completedGame = new CompletedGame();
        completed.completedWindow = scene.Window("Completed");
        completed.txtTitle = Label(completed.completedWindow, "Title");
        completed.txtScore = Label(completed.completedWindow, "Score");
        completed.txtDescription = Label(completed.completedWindow, "Description");
        completed.btnNext = Child(completed.completedWindow, "Next");

        FailedGame failed = game.failedGame = new FailedGame();
        failed.failedWindow = scene.Window("Failed");
        failed.txtTitle = Label(failed.failedWindow, "Title");
        failed.txtScore = Label(failed.failedWindow, "Score");
        failed.txtDescription = Label(failed.failedWindow, "Description");

        PauseGame paused = game.pausedGame = new PauseGame();
        paused.pausedWindow = scene.Window("Paused");
        paused.txtlevel = Label(paused.pausedWindow, "Level");
        paused.txtScore = Label(paused.pausedWindow, "Score");

        GameOver over = game.overGame = new GameOver();
        over.gameOverWindow = scene.Window("GameOver");
        over.txtlevel = Label(over.gameOverWindow, "Level");
        over.txtScore = Label(over.gameOverWindow, "Score");

        game.loadingWindow = scene.Window("Loading");
        // The loading window carries LoadingGame, whose coroutine hides the window and then calls
        // CreateNewLevel.
        game.loadingWindow.AddComponent<LoadingGame>();

        // Arguments are level, rows, columns, unlockItem, maxTime in minutes and the move
        // direction; level 2 is a 4 by 6 board with 3 minutes.
        game.listLevel = new[]
        {
            Level(0, 4, 4, 4, 2, LevelDetail.DirectionMove.None),
            Level(1, 4, 4, 6, 2, LevelDetail.DirectionMove.BotToTop),
            Level(2, 4, 6, 8, 3, LevelDetail.DirectionMove.None)
        };
        return scene;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static UILabel Label(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<UILabel>();
    }

    GameObject Window(string name)
    {
        GameObject window = new GameObject(name);
        // Windows start hidden; the game code decides which to show.
        window.SetActive(false);
        windows.Add(window);
        return window;
    }

    static LevelDetail Level(int level, int row, int col, int unlockItem, float maxTime, LevelDetail.DirectionMove direction)
    {
        LevelDetail detail = new LevelDetail();
        detail.level = level;
        detail.row = row;
        detail.col = col;
        detail.unlockItem = unlockItem;
        detail.maxTime = maxTime;
        detail.directionType = direction;
        return detail;
    }

    /// <summary>
    /// Runs frames for that many seconds of game time, one frame at the least.
    /// </summary>
    public void Wait(float seconds)
    {
        // The half-frame slack absorbs float drift: Wait(1) at time t runs 20 frames rather than a
        // stray 21st, and the do-while still runs one frame for Wait(0).
        float end = Time.time + seconds;
        do
        {
            Engine.RunFrame(FRAME);
        }
        while (Time.time < end - FRAME / 2);
    }

    /// <summary>
    /// The tile drawn at map row x, column y, or null.
    /// </summary>
    public ItemScript Tile(int x, int y)
    {
        // Only tiles on active objects under listItems are searched; a destroyed tile leaves the
        // tree in its destroy frame and is then not found.
        return game.listItems.GetComponentsInChildren<ItemScript>().FirstOrDefault(item => item.GetPos().x == x && item.GetPos().y == y);
    }

    /// <summary>
    /// A player's click on the tile at map row x, column y, as NGUI sends it; false where none can be clicked.
    /// </summary>
    public bool Click(int x, int y)
    {
        ItemScript tile = Tile(x, y);
        // Clicks count only while the HUD window itself is set active.
        if (tile == null || !game.hudGame.hudWindow.activeSelf) return false;
        // SendMessage finds OnClick by reflection even though it is private; ItemScript marks the
        // tile selected and hands it to GamePlayOnet.instance.
        tile.gameObject.SendMessage("OnClick");
        return true;
    }

    /// <summary>
    /// Carries out one typed command and runs a frame; says what could not be done, or null.
    /// </summary>
    public string Command(string[] words)
    {
        string said = null;
        switch (words[0])
        {
            case "click":
                // Two coordinates are needed; a missing one or an empty cell gives the message.
                if (words.Length < 3 || !Click(int.Parse(words[1]), int.Parse(words[2]))) said = "no tile to click there";
                break;
            case "search": said = Press(game.hudGame.hudWindow, game.ButtonClickSearch); break;
            case "swap": said = Press(game.hudGame.hudWindow, game.ButtonClickSwap); break;
            case "pause": said = Press(game.hudGame.hudWindow, game.BtnClickPause); break;
            case "continue": said = Press(game.pausedGame.pausedWindow, game.BtnClickContinuePause); break;
            case "replay": said = Press(game.failedGame.failedWindow, game.BtnClickReplay); break;
            // btnNext sits under the completed window, so it counts as on screen only when both
            // are active.
            case "next": said = Press(game.completedGame.btnNext, game.BtnClickNextLevel); break;
            case "home": game.BtnClickHome(); break;
            // GetKeyUp reports the key in the next frame, which is the RunFrame below.
            case "esc": Input.ReleaseKey(KeyCode.Escape); break;
            case "wait":
                // Defaults to one second and reads a dot decimal in any locale; it returns early
                // because Wait has already run its frames.
                Wait(float.Parse(words.Length > 1 ? words[1] : "1", CultureInfo.InvariantCulture));
                return null;
            // An unknown word only returns the help text and runs no frame.
            default: return "commands: click X Y, search, swap, pause, continue, replay, next, home, esc, wait SECONDS, quit";
        }
        // This frame lets Update, coroutines and due destroys act on the command before Screen is
        // drawn.
        Engine.RunFrame(FRAME);
        return said;
    }

    static string Press(GameObject button, Action click)
    {
        // activeInHierarchy also requires every parent to be active, not just the button.
        if (!button.activeInHierarchy) return "that button is not on screen";
        click();
        return null;
    }

    /// <summary>
    /// The screen as text: the open windows with their labels, the board, the path on show.
    /// </summary>
    public string Screen()
    {
        List<string> lines = new List<string> { string.Format(CultureInfo.InvariantCulture, "--- time {0:0.00} s", Time.time) };
        foreach (GameObject window in windows.Where(w => w.activeSelf))
        {
            // Empty labels are skipped, and the name prefix is dropped when the text already
            // starts with it: label "Score" with "120" prints "Score: 120", while "Level" with
            // "Level 2" prints "Level 2".
            IEnumerable<string> labels = window.GetComponentsInChildren<UILabel>().Where(l => l.text != "").Select(l => (l.text.StartsWith(l.name) ? "" : l.name + ": ") + l.text.Replace("\n", " / "));
            lines.Add("[" + window.name + "] " + string.Join(" | ", labels));
        }
        // A slider value of 0.375 prints as "37.5%".
        if (game.hudGame.hudWindow.activeSelf) lines.Add(string.Format(CultureInfo.InvariantCulture, "Time bar: {0:0.0}%", game.hudGame.timeLine.value * 100));
        if (game.completedGame.completedWindow.activeSelf && game.completedGame.btnNext.activeSelf) lines.Add("[Next]");

        ItemScript[] tiles = game.listItems.GetComponentsInChildren<ItemScript>();
        if (tiles.Length > 0)
        {
            // The grid size comes from the level at idxTestLevel.
            LevelDetail level = game.listLevel[game.idxTestLevel];
            lines.Add("board (* selected, ! blinking):");
            lines.Add("     " + string.Concat(Enumerable.Range(1, level.col).Select(y => y.ToString().PadLeft(4))));
            // Rows print from the top number down, so row 1 is at the bottom; empty cells print as
            // a dot.
            for (int x = level.row; x >= 1; x--)
            {
                string row = x.ToString().PadLeft(4) + " ";
                for (int y = 1; y <= level.col; y++)
                {
                    ItemScript tile = tiles.FirstOrDefault(t => t.GetPos().x == x && t.GetPos().y == y);
                    // Selection wins over blinking; each cell is padded to four characters, so a
                    // three-letter name plus its mark fills it exactly.
                    row += tile == null ? "  . " : (tile.name + (tile.isSelected ? "*" : tile.isBlinking ? "!" : " ")).PadLeft(4);
                }
                lines.Add(row);
            }
        }
        // Any active UISprite under listItems without an ItemScript counts, so path and point
        // pieces both add to this number.
        int pathPieces = game.listItems.GetComponentsInChildren<UISprite>().Count(s => s.GetComponent<ItemScript>() == null);
        if (pathPieces > 0) lines.Add("path on show: " + pathPieces + " pieces");
        return string.Join(Environment.NewLine, lines);
    }
}
