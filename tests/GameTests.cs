/*
 * Plays the example scene through xUnit facts and checks what the play screen shows, plays and
 * saves. Each fact starts from Scene or Saved, which empty the engine and point PlayerPrefs at a
 * fresh temp file. The fact then seeds prefs after Build and before its first Wait. The facts move
 * time only through scene.Wait, so each timing check is written as seconds waited. Boards are read
 * back from the ItemScript tiles under listItems: GetPos gives the cell and the name gives the
 * kind. Parallel runs are off because the engine, clock and prefs are static and shared.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The play screen's jobs, played in the example's scene as a player would.
/// </summary>
public class GameTests
{
    /// <summary>
    /// This is just past the 1 second the loading window waits (LoadingGame.timeLoading), so the
    /// level is built within this wait.
    /// </summary>
    const float LOADED = 1.1f;
    /// <summary>
    /// All facts share this one file, which works only because they run one at a time.
    /// </summary>
    static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "onet-test-prefs.txt");

    /// <summary>
    /// A new scene with no saved prefs; nothing has run yet.
    /// </summary>
    static OnetScene Scene()
    {
        // Clears the scene, the coroutines, the pending destroys, the clock and any menu name an
        // earlier fact asked for.
        Engine.Reset();
        // The file is deleted before the path is set, and the setter drops the cached values. The
        // next read therefore finds no file and starts empty, without keeping the previous fact's
        // prefs.
        File.Delete(prefsFile);
        PlayerPrefs.filePath = prefsFile;
        return OnetScene.Build();
    }

    /// <summary>
    /// A new scene with a saved game at that level (0 is the first), 3 searches and 3 swaps, and the board given
    /// as kinds, "." for empty, a row at a time from the bottom one (x = 1) up; no board: a new one.
    /// </summary>
    static OnetScene Saved(int level, string board)
    {
        OnetScene scene = Scene();
        PlayerPrefs.SetInt("PassLevel", level);
        PlayerPrefs.SetInt("Search", 3);
        PlayerPrefs.SetInt("Swap", 3);
        // "." becomes -1 and the kinds go into DataMap as one space-separated list, row by row.
        // For example, "0 0 . ." saves "0 0 -1 -1", with kind 0 at (1,1) and (1,2).
        if (board != null) PlayerPrefs.SetString("DataMap", string.Join(" ", board.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(c => c == "." ? "-1" : c)));
        return scene;
    }

    /// <summary>
    /// A pair of 0 that no path joins: each corner between them is taken by a single tile.
    /// </summary>
    const string BLOCKED = ". . . .  . 0 1 .  . 2 0 .  . . . .";

    static ItemScript[] Tiles(OnetScene scene)
    {
        // GetComponentsInChildren skips inactive objects, so a hidden tile is not counted here.
        return scene.game.listItems.GetComponentsInChildren<ItemScript>();
    }

    static string Layout(OnetScene scene)
    {
        return string.Join(" ", Tiles(scene).Select(t => t.GetPos().x + "," + t.GetPos().y + ":" + t.name).OrderBy(t => t));
    }

    static int PathPieces(OnetScene scene)
    {
        // Path pieces are the sprites under listItems that carry no ItemScript; the facts count 3
        // for each straight line of a path.
        return scene.game.listItems.GetComponentsInChildren<UISprite>().Count(s => s.GetComponent<ItemScript>() == null);
    }

    static void Match(OnetScene scene, int x1, int y1, int x2, int y2)
    {
        // Both clicks must return true, and a zero-second wait follows before any assert.
        Assert.True(scene.Click(x1, y1));
        Assert.True(scene.Click(x2, y2));
        scene.Wait(0);
    }

    [Fact]
    public void StartShowsLoadingThenTheFirstLevelEasyOrHard()
    {
        foreach (int mode in new[] { 0, 1 })
        {
            OnetScene scene = Scene();
            PlayerPrefs.SetInt("Mode", mode);
            // Nothing has waited past the loading time yet, so the loading window shows and no
            // tile exists.
            scene.Wait(0);
            Assert.True(scene.game.loadingWindow.activeSelf);
            Assert.Empty(Tiles(scene));

            scene.Wait(LOADED);
            HUDGame hud = scene.game.hudGame;
            ItemScript[] tiles = Tiles(scene);
            Assert.False(scene.game.loadingWindow.activeSelf);
            Assert.True(hud.hudWindow.activeSelf);
            // 16 distinct cells within 1..4 on both axes make a full 4 by 4 board. Each kind
            // appears an even number of times, so every tile has a partner.
            Assert.Equal(16, tiles.Select(t => t.GetPos()).Distinct().Count());
            Assert.All(tiles, t => Assert.True(t.GetPos().x >= 1 && t.GetPos().x <= 4 && t.GetPos().y >= 1 && t.GetPos().y <= 4));
            Assert.All(tiles.GroupBy(t => t.name), kind => Assert.Equal(0, kind.Count() % 2));
            // Easy uses kinds 0 to 2, hard uses 0 to 4.
            Assert.Equal(mode == 0 ? 2 : 4, tiles.Max(t => int.Parse(t.name)));
            Assert.Equal(new[] { "1", mode == 0 ? "Easy" : "Hard", "0", "3", "3" }, new[] { hud.txtlevel, hud.lblMode, hud.txtscore, hud.txtsearch, hud.txtswap }.Select(l => l.text));
            Assert.Same(scene.game.soundGame.clipLevelLoaded, scene.game.soundGame.levelSound.clip);

            scene.Wait(12);
            // Twelve seconds on, easy shows 1 − 12/240 = 0.95. Hard's 0.9 means its timeline has
            // dropped twice as far in the same time.
            Assert.Equal(mode == 0 ? 0.95 : 0.9, hud.timeLine.value, 0.005);
        }
    }

    [Fact]
    public void MatchingAPairRemovesItScoresAndAddsTime()
    {
        OnetScene scene = Saved(0, "0 0 . .  . . . .  . . . .  . . 1 1");
        // A saved time of 100 seconds leaves the timeline below full, so the time a match adds
        // shows as a rise.
        PlayerPrefs.SetFloat("CurTimeLevel", 100);
        scene.Wait(LOADED);
        HUDGame hud = scene.game.hudGame;
        float time = hud.timeLine.value;

        Match(scene, 1, 1, 1, 2);
        Assert.Null(scene.Tile(1, 1));
        Assert.Null(scene.Tile(1, 2));
        Assert.Equal(2, Tiles(scene).Length);
        Assert.InRange(hud.score, 11, 30);
        Assert.Equal("" + hud.score, hud.txtscore.text);
        Assert.Equal("+" + hud.score, hud.scoreText.GetComponent<UILabel>().text);
        Assert.Equal("Cat", hud.lblNameItem.GetComponent<UILabel>().text);
        Assert.True(hud.timeLine.value > time);
        Assert.Same(scene.game.soundGame.clipCorrect, scene.game.soundGame.actionSound.clip);
        // Adjacent cells join in one straight line, drawn as 3 pieces.
        Assert.Equal(3, PathPieces(scene));

        // After 1.1 s the path pieces are gone and the TextEffect, shown for 1 second, has cleared
        // its label.
        scene.Wait(1.1f);
        Assert.Equal(0, PathPieces(scene));
        Assert.Equal("", hud.scoreText.GetComponent<UILabel>().text);
    }

    [Fact]
    public void APairOfTwoKindsIsWrong()
    {
        OnetScene scene = Saved(0, "0 1 . .  . . . .  . . . .  . . 1 0");
        scene.Wait(LOADED);

        Match(scene, 1, 1, 1, 2);
        Assert.Equal(4, Tiles(scene).Length);
        // A wrong pair drops both selections and leaves the score at 0.
        Assert.DoesNotContain(Tiles(scene), t => t.isSelected);
        Assert.Equal(0, scene.game.hudGame.score);
        Assert.Same(scene.game.soundGame.clipWrong, scene.game.soundGame.actionSound.clip);
    }

    [Fact]
    public void PathsOfAtMostThreeLinesJoinAndABlockedOneDoesNot()
    {
        // The cases go from one line (adjacent cells, then the two ends of row 1) to two lines
        // round an empty corner. Next come three lines when both corners between (1,1) and (3,3)
        // hold tiles 1 and 2. Last is a path that must leave the 4 by 4 cells, because (1,3) and
        // all of row 2 are taken.
        var cases = new[]
        {
            // board, the pair clicked, path pieces shown (3 a line), 0 where it may not join
            (board: "0 0 . .  . . . .  . . . .  . . . .", x1: 1, y1: 1, x2: 1, y2: 2, pieces: 3),
            (board: "0 . . 0  . . . .  . . . .  . . . .", x1: 1, y1: 1, x2: 1, y2: 4, pieces: 3),
            (board: "0 . . .  . . . .  . . 0 .  . . . .", x1: 1, y1: 1, x2: 3, y2: 3, pieces: 6),
            (board: "0 . 1 .  . . . .  2 . 0 .  . . . .", x1: 1, y1: 1, x2: 3, y2: 3, pieces: 9),
            (board: ". 0 1 0  2 3 4 5  . . . .  . . . .", x1: 1, y1: 2, x2: 1, y2: 4, pieces: 9),
            (board: BLOCKED, x1: 2, y1: 2, x2: 3, y2: 3, pieces: 0)
        };
        foreach (var c in cases)
        {
            OnetScene scene = Saved(0, c.board);
            scene.Wait(LOADED);
            int count = Tiles(scene).Length;

            Match(scene, c.x1, c.y1, c.x2, c.y2);
            Assert.Equal(c.pieces, PathPieces(scene));
            // Both clicked tiles remain only when the pair may not join.
            Assert.Equal(c.pieces == 0, scene.Tile(c.x1, c.y1) != null && scene.Tile(c.x2, c.y2) != null);
            Assert.Equal(c.pieces == 0 ? count : count - 2, Tiles(scene).Length);
        }
    }

    [Fact]
    public void OnALevelWithADirectionTheTilesLeftSlide()
    {
        // Level index 1 is the second level, where the tiles left after a match slide.
        OnetScene scene = Saved(1, "0 0 . .  1 3 . .  2 . . .  . . . .");
        scene.Wait(LOADED);

        Match(scene, 1, 1, 1, 2);
        // The tiles pack toward x = 4 and keep their order. In column 1, tiles 1 and 2 move from x
        // = 2 and 3 to x = 3 and 4; in column 2, tile 3 moves from x = 2 to 4.
        Assert.Equal(new[] { "4,1:2", "3,1:1", "4,2:3" }, Tiles(scene).OrderBy(t => t.GetPos().y).ThenByDescending(t => t.GetPos().x).Select(t => t.GetPos().x + "," + t.GetPos().y + ":" + t.name));
    }

    [Fact]
    public void SearchBlinksAJoinablePairOrShufflesOrDoesNothingWithoutSearches()
    {
        OnetScene scene = Saved(0, "0 0 . .  . . . .  . . . .  . . . .");
        scene.Wait(LOADED);
        scene.game.ButtonClickSearch();
        scene.Wait(0);
        // A joinable pair blinks and costs one search, so 3 becomes 2.
        Assert.True(scene.Tile(1, 1).isBlinking && scene.Tile(1, 2).isBlinking);
        Assert.Equal(2, scene.game.hudGame.search);

        scene = Saved(0, BLOCKED);
        scene.Wait(LOADED);
        scene.game.ButtonClickSearch();
        scene.Wait(0);
        // With no joinable pair, the search count is kept and one swap is spent instead, with the
        // swap clip.
        Assert.Equal(new[] { 3, 2 }, new[] { scene.game.hudGame.search, scene.game.hudGame.swap });
        Assert.Same(scene.game.soundGame.clipLevelSwap, scene.game.soundGame.levelSound.clip);

        scene = Saved(0, "0 0 . .  . . . .  . . . .  . . . .");
        PlayerPrefs.SetInt("Search", 0);
        scene.Wait(LOADED);
        scene.game.ButtonClickSearch();
        scene.Wait(0);
        // With 0 searches, nothing blinks and neither count moves.
        Assert.DoesNotContain(Tiles(scene), t => t.isBlinking);
        Assert.Equal(new[] { 0, 3 }, new[] { scene.game.hudGame.search, scene.game.hudGame.swap });
    }

    [Fact]
    public void SwapRedrawsTheTilesAndWithoutSwapsTheGameIsOver()
    {
        OnetScene scene = Saved(0, BLOCKED);
        scene.Wait(LOADED);
        ItemScript[] before = Tiles(scene);
        scene.game.ButtonClickSwap();
        scene.Wait(0);
        // Destroyed tiles compare equal to null through UnityEngine.Object's ==, so this checks
        // that every old tile is gone.
        Assert.All(before, t => Assert.True(t == null));
        // The redrawn tiles keep the old kinds: two 0s, a 1 and a 2.
        Assert.Equal(new[] { "0", "0", "1", "2" }, Tiles(scene).Select(t => t.name).OrderBy(n => n));
        Assert.Equal("2", scene.game.hudGame.txtswap.text);
        Assert.Same(scene.game.soundGame.clipLevelSwap, scene.game.soundGame.levelSound.clip);

        // The swap count is set straight to 0, which reaches game over without spending swaps.
        scene.game.hudGame.swap = 0;
        scene.game.ButtonClickSwap();
        scene.Wait(0);
        Assert.True(scene.game.overGame.gameOverWindow.activeSelf);
    }

    [Fact]
    public void ThreeSecondsAfterAMatchThatLeavesNoPairTheBoardShuffles()
    {
        OnetScene scene = Saved(0, ". . . .  . 0 1 .  . 2 0 .  . . 3 3");
        scene.Wait(LOADED);

        // Matching the pair of 3s leaves only the BLOCKED pair, which no path joins.
        Match(scene, 4, 3, 4, 4);
        // Match's zero wait plus 2.8 s is still before the shuffle. The next 0.3 s, 3.1 s in all,
        // is past it, and the shuffle costs a swap.
        scene.Wait(2.8f);
        Assert.Equal(3, scene.game.hudGame.swap);
        scene.Wait(0.3f);
        Assert.Equal(2, scene.game.hudGame.swap);
    }

    [Fact]
    public void ClearingALevelWithNoSwapLeftShowsCompletedThenNextLoadsTheNextLevel()
    {
        OnetScene scene = Saved(0, "0 0 . .  . . . .  . . . .  . . . .");
        // No swap is left, yet clearing the board shows Completed rather than game over.
        PlayerPrefs.SetInt("Swap", 0);
        scene.Wait(LOADED);

        Match(scene, 1, 1, 1, 2);
        scene.Wait(3.1f);
        CompletedGame completed = scene.game.completedGame;
        HUDGame hud = scene.game.hudGame;
        Assert.True(completed.completedWindow.activeSelf);
        Assert.False(scene.game.overGame.gameOverWindow.activeSelf);
        Assert.Equal("Completed Level 1", completed.txtTitle.text);
        Assert.Equal("Score: " + hud.score, completed.txtScore.text);
        Assert.Equal("Next level: 2\nRow: 4\nCollumn: 4\nUnlock Items: 3\n", completed.txtDescription.text);
        Assert.True(completed.btnNext.activeSelf);
        // Clearing level 1 saves PassLevel 1 and the score. It also adds one search and one swap,
        // so 3 becomes 4 and 0 becomes 1.
        Assert.Equal(new[] { 1, hud.score, 4, 1 }, new[] { "PassLevel", "Score", "Search", "Swap" }.Select(PlayerPrefs.GetInt));

        scene.game.BtnClickNextLevel();
        scene.Wait(0);
        Assert.True(scene.game.loadingWindow.activeSelf);
        scene.Wait(LOADED);
        Assert.Equal(16, Tiles(scene).Length);
        Assert.Equal("2", hud.txtlevel.text);
    }

    [Fact]
    public void ClearingTheLastLevelWinsTheGame()
    {
        // Level index 2 has four rows of six; clearing it wins the game.
        OnetScene scene = Saved(2, "0 0 . . . .  . . . . . .  . . . . . .  . . . . . .");
        scene.Wait(LOADED);

        Match(scene, 1, 1, 1, 2);
        scene.Wait(3.1f);
        CompletedGame completed = scene.game.completedGame;
        Assert.Equal("Completed Game", completed.txtTitle.text);
        Assert.False(completed.btnNext.activeSelf);
        // Winning saves the best score and the best level index and removes PassLevel.
        Assert.Equal(new[] { scene.game.hudGame.score, 2 }, new[] { "BestScore", "BestPassLevel" }.Select(PlayerPrefs.GetInt));
        Assert.False(PlayerPrefs.HasKey("PassLevel"));
    }

    [Fact]
    public void TimeOutFailsAndTakesASwapReplayReloadsThenWithoutSwapsTheGameIsOver()
    {
        OnetScene scene = Saved(0, null);
        PlayerPrefs.SetInt("Swap", 1);
        PlayerPrefs.SetInt("Score", 30);
        // The one second left on the saved clock runs out within LOADED + 1.1.
        PlayerPrefs.SetFloat("CurTimeLevel", 1);
        scene.Wait(LOADED + 1.1f);
        Assert.True(scene.game.failedGame.failedWindow.activeSelf);
        Assert.Equal("Failed Level 1", scene.game.failedGame.txtTitle.text);
        // The failure spends the only swap and empties the board.
        Assert.Equal(0, scene.game.hudGame.swap);
        Assert.Empty(Tiles(scene));

        scene.game.BtnClickReplay();
        scene.Wait(LOADED);
        Assert.False(scene.game.failedGame.failedWindow.activeSelf);
        Assert.Equal(16, Tiles(scene).Length);
        // Replay starts with a full timeline.
        Assert.Equal(1, scene.game.hudGame.timeLine.value, 0.005);

        // 241 s runs past the 240 s of a full timeline. With no swap left, this failure is game
        // over, and BestScore takes the saved score of 30.
        scene.Wait(241);
        Assert.True(scene.game.overGame.gameOverWindow.activeSelf);
        Assert.Equal("Level: 1", scene.game.overGame.txtlevel.text);
        Assert.Equal(30, PlayerPrefs.GetInt("BestScore"));
        Assert.False(PlayerPrefs.HasKey("PassLevel"));
    }

    [Fact]
    public void PauseSavesBoardAndTimeAndStopsTheClockUntilContinue()
    {
        OnetScene scene = Saved(1, null);
        scene.Wait(LOADED + 1);
        scene.game.BtnClickPause();
        scene.Wait(0);
        HUDGame hud = scene.game.hudGame;
        float time = hud.timeLine.value;
        Assert.True(scene.game.pausedGame.pausedWindow.activeSelf);
        Assert.False(hud.hudWindow.activeSelf);
        Assert.Equal("Level: 2", scene.game.pausedGame.txtlevel.text);
        Assert.Equal("Score: 0", scene.game.pausedGame.txtScore.text);
        Assert.Equal(16, PlayerPrefs.GetString("DataMap").Split(' ', StringSplitOptions.RemoveEmptyEntries).Length);
        // CurTimeLevel holds the seconds left, which is the timeline fraction times 240.
        Assert.Equal(time * 240, PlayerPrefs.GetFloat("CurTimeLevel"), 0.1);

        scene.Wait(2);
        // While paused, 2 s leave the timeline exactly where it was.
        Assert.Equal(time, hud.timeLine.value);
        scene.game.BtnClickContinuePause();
        scene.Wait(1);
        Assert.True(hud.hudWindow.activeSelf);
        Assert.False(scene.game.pausedGame.pausedWindow.activeSelf);
        Assert.True(hud.timeLine.value < time);
    }

    [Fact]
    public void EscapeAsksForTheMenuOnlyWhilePaused()
    {
        OnetScene scene = Scene();
        scene.Wait(LOADED);
        // ReleaseKey shows up in the next frame's GetKeyUp. During play, Escape asks for no scene.
        Input.ReleaseKey(KeyCode.Escape);
        scene.Wait(0);
        Assert.Null(Application.loadedLevelName);

        scene.game.BtnClickPause();
        // Pausing first makes the same Escape ask for the menu scene.
        Input.ReleaseKey(KeyCode.Escape);
        scene.Wait(0);
        Assert.Equal("1.Menu", Application.loadedLevelName);
    }

    [Fact]
    public void AGameLeftPausedComesBackOnTheNextStart()
    {
        OnetScene scene = Saved(1, null);
        PlayerPrefs.SetInt("Score", 40);
        scene.Wait(LOADED + 1);
        scene.game.BtnClickPause();
        scene.Wait(0);
        float time = scene.game.hudGame.timeLine.value;
        string board = Layout(scene);

        // Reset keeps the prefs file. Setting the path again drops the cached values, so the next
        // read comes from the file as it was saved at pause.
        Engine.Reset();
        PlayerPrefs.filePath = prefsFile;
        scene = OnetScene.Build();
        scene.Wait(LOADED);
        HUDGame hud = scene.game.hudGame;
        // The board, the labels and the time come back as they were at pause.
        Assert.Equal(board, Layout(scene));
        Assert.Equal(new[] { "2", "40", "3", "3" }, new[] { hud.txtlevel, hud.txtscore, hud.txtsearch, hud.txtswap }.Select(l => l.text));
        Assert.Equal(time, hud.timeLine.value, 0.005);
    }

    [Fact]
    public void LockSoundOneTurnsEverySourceOnAnythingElseOff()
    {
        foreach (int lockSound in new[] { 1, 0 })
        {
            OnetScene scene = Scene();
            PlayerPrefs.SetInt("LockSound", lockSound);
            scene.Wait(0);
            // Every AudioSource in the screen takes the LockSound value as its volume, 1 or 0.
            Assert.All(scene.game.GetComponentsInChildren<AudioSource>(), source => Assert.Equal(lockSound, source.volume));
        }
    }
}
