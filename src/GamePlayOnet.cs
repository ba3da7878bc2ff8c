/*
 * Runs a tile-matching board game in which two tiles of the same type are removed when a line of
 * at most three straight segments through empty cells can join them. The board is a jagged int
 * grid in curLevel.map, padded with one empty ring around the playable interior so lines can run
 * outside the tiles; -1 marks an empty cell and any other value is a tile type. Clicks go through
 * SelectOneItem to CheckPath, whose search (checkTwoPoint and its helpers) records the corners in
 * pathResult for ShowPath; ActionToAddScore then empties the cells, may slide the remaining tiles
 * and redraws them. Update counts down the level timer and watches for stuck boards, while
 * PlayerPrefs keys keep progress, the paused board and best scores between sessions.
 * SetCurrentLevel must run before any map method, because it sets the padded grid size the others
 * index with.
 */
using System;
using UnityEngine;
using System.Collections;

public class GamePlayOnet : MonoBehaviour
{
    /// <summary>
    /// Value of an empty cell in curLevel.map; the border ring and removed tiles hold it, and the
    /// line checks treat any cell greater than it as blocked.
    /// </summary>
    private const int DEFAULT_MIN = -1;
    /// <summary>
    /// Delay in seconds shared by three timers: the idle check in Update, the win check after a
    /// match, and the re-check after a reshuffle.
    /// </summary>
    private const int TIME_RESEARCH = 3;

    /// <summary>
    /// Set in Start to the running component so other scripts can reach it; it holds whichever
    /// instance ran Start last.
    /// </summary>
    public static GamePlayOnet instance;
    /// <summary>
    /// Index into listLevel of the level CreateNewLevel builds; LoadGame overwrites it with the
    /// saved level, and SetCurrentLevel sets it to the level value it loaded.
    /// </summary>
    public int idxTestLevel;
    public HUDGame hudGame;
    public CompletedGame completedGame;
    public FailedGame failedGame;
    public PauseGame pausedGame;
    public GameOver overGame;

    public GameObject loadingWindow;
    /// <summary>
    /// Working copy of the active level, rebuilt by SetCurrentLevel; its row and col include the
    /// empty border ring and its map holds each cell's tile type.
    /// </summary>
    LevelDetail curLevel;
    /// <summary>
    /// Level table read by index; UpLevel, ShowCompletedGame and ShowFailedGame index it with a
    /// level value, so each entry's level must equal its position.
    /// </summary>
    public LevelDetail[] listLevel;

    public ItemDetail items;

    public SoundGame soundGame;

    /// <summary>
    /// Parent of every tile, path dot and path line; DeleteAllItems, CheckWin and
    /// Note2ObjectSearched find the tiles through it.
    /// </summary>
    public Transform listItems;
    public GameObject pathPrefab;
    public GameObject pointPrefab;

    /// <summary>
    /// Corner cells of the last connection found, two to four entries; every successful check under
    /// checkTwoPoint writes it as a side effect, ShowPath reads it and CheckPath clears it.
    /// </summary>
    [HideInInspector]
    public Vector2[] pathResult;
    /// <summary>
    /// Remaining and full level time in seconds; the HUD timeline shows their ratio.
    /// </summary>
    float curTimeLevel = 0;
    float maxTimeLevel = 0;
    /// <summary>
    /// Idle timer in seconds: 0 means disarmed, a match sets a small positive value, and Update
    /// grows it until it passes TIME_RESEARCH.
    /// </summary>
    float lastTimeSwap = 0;

    /// <summary>
    /// isPause freezes the countdown once a window opens; isLoading is set while the loading window
    /// shows and makes the result and pause windows ignore calls.
    /// </summary>
    bool isPause = false;
    bool isLoading = false;
    bool isLoadAds = false;
    /// <summary>
    /// Time.time of the previous match, used to size the speed bonus in ActionToAddScore.
    /// </summary>
    float timeLastAddScore = 0;

    /// <summary>
    /// The two clicked tiles; both set means a pair is being handled, and further clicks are
    /// ignored until ResetSelection clears them.
    /// </summary>
    GameObject firstItem, nextItem;
    /// <summary>
    /// Size of one cell in local units, recomputed by DrawMap and reused by ShowPath so path lines
    /// land on tile centres.
    /// </summary>
    float CellWidth = 100;
    float CellHeight = 100;

    // Use this for initialization
    void Start()
    {
        instance = this;

        TurnOnOffSound();

        // Restores level index, score, hints and swaps before the loading window opens, so the
        // next CreateNewLevel builds the saved level.
        if (PlayerPrefs.HasKey("PassLevel"))
        {
            LoadGame();
        }

        ShowLoading();
    }

    /// <summary>
    /// Shows the loading.
    /// </summary>
    void ShowLoading()
    {
        loadingWindow.SetActive(true);
        // Tells the loading window to restart its sequence; with isLoading set, Update freezes the
        // timer and handles only Escape until CreateNewLevel clears the flag.
        loadingWindow.SendMessage("CallRestartStart");
        hudGame.hudWindow.SetActive(false);
        isLoading = true;
        isPause = false;
    }

    public void CreateNewLevel()
    {
        // Clearing both flags lets Update resume the countdown; SetCurrentLevel must then run
        // before ResetNewLevel, since it sets the padded grid size and the time limit the map
        // builders and the timer use.
        isPause = false;
        isLoading = false;

        hudGame.hudWindow.SetActive(true);
        //SET CURRENT LEVEL
        SetCurrentLevel(idxTestLevel);
        ResetNewLevel();
    }


    /// <summary>
    /// TURN ON OR OFF SOUND
    /// </summary>
    void TurnOnOffSound()
    {
        // PlayerPrefs.GetInt reads 0 for a missing key, so sound starts muted until the key holds
        // 1; any value other than 1 mutes.
        int yn = PlayerPrefs.GetInt("LockSound");
        if (yn == 1)
        {
            TurnOnOrOffAudioSource(1);
        }
        else
        {
            TurnOnOrOffAudioSource(0);
        }
    }
    /// <summary>
    /// TURNES the ON or OFF audio source.
    /// </summary>
    /// <param name="volum">Volum.</param>
    void TurnOnOrOffAudioSource(float volum)
    {
        // Sets the same volume on every AudioSource on this object and its children; 0 mutes and 1
        // is full volume.
        AudioSource[] listAudioSource = gameObject.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource audio in listAudioSource)
        {
            audio.volume = volum;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While a window or the loading screen is up, the countdown is frozen and Escape returns
        // to the menu.
        if (isPause || isLoading)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                BtnClickHome();
            }
        }
        else
        {
            if (curTimeLevel > 0)
            {
                //CountDown Time of level
                curTimeLevel -= Time.deltaTime;
                // The slider takes the remaining fraction, e.g. 90 s left of a 360 s limit shows
                // 0.25.
                hudGame.timeLine.value = curTimeLevel / maxTimeLevel;

                // Grows only once a match has armed it; TIME_RESEARCH seconds after the last match
                // it is disarmed and, if no tile pair can connect, the board is reshuffled.
                if (lastTimeSwap > 0) lastTimeSwap += Time.deltaTime;
                if (lastTimeSwap > TIME_RESEARCH)
                {
                    lastTimeSwap = 0;
                    if (!IsSearchAllItem(false))
                    {
                        ButtonClickSwap();
                    }
                }
            }
            else
            {
                // ShowFailedGame, or ShowGameOver when no swaps remain, sets isPause, so this
                // branch runs once per timeout.
                curTimeLevel = 0;
                hudGame.timeLine.value = 0;
                ShowFailedGame();
            }
        }
    }

    /// <summary>
    /// RESET FOR NEW LEVEL
    /// </summary>
    public void ResetNewLevel()
    {
        PlayLevelSound(soundGame.clipLevelLoaded);
        // A saved board is restored only when progress is also saved: FillMap(true) empties every
        // cell first so cells the saved string lacks stay empty; otherwise a fresh paired board is
        // built and shuffled.
        if (PlayerPrefs.HasKey("DataMap") && PlayerPrefs.HasKey("PassLevel"))
        {
            FillMap(true);
            LoadAllDataMap();
            DrawMap();
        }
        else
        {
            FillMap();
            RandomMap();
            DrawMap();
        }
    }

    /// <summary>
    /// DRAW NEW MAP WITH NEW DATA
    /// </summary>
    void DrawMap(bool isShowEffect = true)
    {
        //ichana mỗi viên 1 cell theo AreaWidth, cộng lại tạo thành area
        CellWidth = 100;
        CellHeight = 100;

        int x, y;
        int curType;

        int baseX, baseY;

        // The interior is scaled to span FIX_COL by FIX_ROW nominal 100-unit cells whatever the
        // grid size; e.g. FIX_COL 8 with col 18 (16 playable columns) gives CellWidth 800 / 16 =
        // 50.
        float AreaWidth = CellWidth * curLevel.FIX_COL;
        float AreaHeight = CellHeight * curLevel.FIX_ROW;
        CellWidth = AreaWidth / (curLevel.col - 2);
        CellHeight = AreaHeight / (curLevel.row - 2);

        // Origin that centres the grid horizontally: with col 18 and CellWidth 50, baseX = -(50 *
        // 8.5) = -425, so column 1 sits at -375 and column 16 at 375. Row index x maps to local Y
        // and column index y to local X.
        baseX = (int)(-(CellWidth * ((curLevel.col - 1) / 2.0f)));
        baseY = (int)(-(CellHeight * (curLevel.row / 2.0f)));

        for (x = 1; x < curLevel.row - 1; x++)
        {
            for (y = 1; y < curLevel.col - 1; y++)
            {
                curType = curLevel.map[x][y];
                // Empty cells get no object, and only the interior is drawn because the border
                // ring holds no tiles.
                if (curType == DEFAULT_MIN) continue;

                GameObject newObj = (GameObject)Instantiate(items.itemPrefab, transform.position, Quaternion.identity);
                // The object name carries the tile type; SelectOneItem compares names to match
                // types, and Note2ObjectSearched and ActionToAddScore parse it back to an int.
                newObj.name = "" + curLevel.map[x][y];
                newObj.transform.parent = listItems;
                newObj.transform.localPosition = new Vector3(baseX + (y * CellWidth), baseY + (x * CellHeight), 0);

                UISprite sprite = newObj.GetComponent<UISprite>();
                // The sprite is picked by type, e.g. type 3 uses "item3", then forced to the cell
                // size.
                sprite.spriteName = "item" + curLevel.map[x][y];
                sprite.MakePixelPerfect();
                sprite.width = (int)CellWidth;
                sprite.height = (int)CellHeight;
                sprite.CalculateBounds();

                ItemScript item = newObj.GetComponent<ItemScript>();
                // Grid coordinates go to the tile so CheckPath and Note2ObjectSearched can map an
                // object back to its map cell.
                item.SetPos(new Vector2(x, y));
                // Only AutoMoveDirection passes false, since it redraws after every match.
                if (isShowEffect) item.ShowEffects();
            }
        }
    }

    /// <summary>
    /// FILL MAP WITH DATA FOR NOT FOUND DATA SAVED
    /// </summary>
    /// <param name="isDefault">Fill every cell with the empty value.</param>
    void FillMap(bool isDefault = false)
    {
        int x, y;
        int fillNum = 0;
        // Types cycle from 0 through unlockItem inclusive, so up to unlockItem + 1 distinct types
        // appear.
        int maxUnlockType = curLevel.unlockItem;

        // Rows are allocated fresh, discarding the old map; row and col already include the ring
        // added by SetCurrentLevel.
        curLevel.map = new int[curLevel.row][];

        for (x = 0; x < curLevel.row; x++)
        {
            //CREATE COLUMN
            curLevel.map[x] = new int[curLevel.col];

            for (y = 0; y < curLevel.col; y++)
            {
                // Default mode leaves every cell empty for LoadAllDataMap to fill and does not
                // advance the type counter.
                if (isDefault)
                {
                    curLevel.map[x][y] = DEFAULT_MIN;
                    continue;
                }

                // The outer ring stays empty so connection lines can run around the tiles.
                if (x == 0 || y == 0 || x == curLevel.row - 1 || y == curLevel.col - 1)
                {
                    curLevel.map[x][y] = DEFAULT_MIN;
                }
                else if (y + 1 < curLevel.col - 1)
                {
                    //PAIR ITEMS
                    curLevel.map[x][y] = fillNum;
                    // Each type is written into two horizontally adjacent cells so types occur in
                    // pairs; y then skips the partner cell.
                    curLevel.map[x][y + 1] = fillNum;
                    y += 1;
                }

                //USING ONLY ITEM UNLOCK
                if (fillNum >= maxUnlockType)
                {
                    // The counter advances after every visited cell, border included; e.g. with
                    // unlockItem 2 and col 6 a row goes 0 to 1 at the border, pairs columns 1 and
                    // 2 as type 1, pairs 3 and 4 as type 2 and wraps to 0, then the far border
                    // leaves 1 for the next row.
                    fillNum = 0;
                }
                else
                {
                    fillNum += 1;
                }
            }
        }
    }

    /// <summary>
    /// RANDOM POSITION FOR ITEM IN MAP
    /// </summary>
    void RandomMap()
    {
        for (int x = 1; x < curLevel.row - 1; x++)
        {
            for (int y = 1; y < curLevel.col - 1; y++)
            {
                int randX, randY;

                int curType = curLevel.map[x][y];
                // Each tile trades places with a random interior cell, so every type keeps its
                // count and thus its pairing. The integer Random.Range excludes its maximum, so
                // targets come from rows 1 to row - 3 and columns 1 to col - 3.
                if (curType >= 0)
                {
                    randX = UnityEngine.Random.Range(1, curLevel.row - 2);
                    randY = UnityEngine.Random.Range(1, curLevel.col - 2);
                    curLevel.map[x][y] = curLevel.map[randX][randY];
                    curLevel.map[randX][randY] = curType;
                }
            }
        }
    }

    /// <summary>
    /// SAVES THE DATA MAP.
    /// </summary>
    void SaveAllDataMap()
    {
        // Level 0 never stores its board or time.
        if (curLevel.level <= 0) return;

        int x, y, curType;
        string dataSaved = string.Empty;
        for (x = 1; x < curLevel.row - 1; x++)
        {
            for (y = 1; y < curLevel.col - 1; y++)
            {
                curType = curLevel.map[x][y];
                // Interior cells are written row by row as space-separated types, empty ones as
                // -1; e.g. a 2 by 2 interior of 0, 1 over 1, 0 becomes "0 1 1 0 ".
                dataSaved += curType + " ";
            }
        }
        dataSaved.Trim();
        PlayerPrefs.SetString("DataMap", dataSaved);
        // The remaining time is saved with the board; SetCurrentLevel restores it when it lies
        // above 0 and within the level's limit.
        PlayerPrefs.SetFloat("CurTimeLevel", curTimeLevel);
    }
    /// <summary>
    /// LOADS THE DATA MAP.
    /// </summary>
    void LoadAllDataMap()
    {
        int x, y, curType;
        string dataSaved = PlayerPrefs.GetString("DataMap");
        string[] listValues = dataSaved.Split(' ');

        for (x = 1; x < curLevel.row - 1; x++)
        {
            for (y = 1; y < curLevel.col - 1; y++)
            {
                // The entry index follows the row-by-row order of SaveAllDataMap; e.g. with col 6
                // (4 playable columns) cell (2, 3) reads entry 1 * 4 + 2 = 6. The grid must have
                // the same size as when it was saved.
                int id = (x - 1) * (curLevel.col - 2) + (y - 1);
                try
                {
                    curType = int.Parse(listValues[id]);
                    curLevel.map[x][y] = curType;
                }
                catch (Exception ex)
                {
                    // A short list or an unparsable entry is logged, and the cell keeps the -1
                    // that FillMap(true) put there.
                    print(ex);
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// USER CLICK AN ITEM IN MAP
    /// </summary>
    /// <param name="item">Item.</param>
    public void SelectOneItem(GameObject item)
    {
        // A pair is already being handled.
        if (firstItem && nextItem) return;

        if (firstItem == null)
        {
            firstItem = item;
            PlayActionSound(soundGame.clipSelection);
        }
        else
        {
            // Names hold tile types, so this compares types. Clicking the same tile twice also
            // lands here and is rejected by checkTwoPoint, which refuses identical positions.
            if (firstItem.name == item.name)
            {
                nextItem = item;

                //xác nhận đường đi
                CheckPath();
            }
            else
            {
                // nextItem is set only so ResetSelection deselects both tiles.
                nextItem = item;
                PlayActionSound(soundGame.clipWrong);
                ResetSelection();
            }
        }
    }

    /// <summary>
    /// XÁC NHẬN ĐƯỜNG ĐI CỦA 2 ĐIỂM ĐƯỢC CHỌN
    /// </summary>
    void CheckPath()
    {
        Vector2 pos1 = firstItem.GetComponent<ItemScript>().GetPos();
        Vector2 pos2 = nextItem.GetComponent<ItemScript>().GetPos();

        // checkTwoPoint stores the found corners in pathResult. ShowPath must run before
        // ActionToAddScore, which destroys both tiles and clears firstItem, whose sprite name the
        // path dots copy.
        if (checkTwoPoint(pos1, pos2))
        {
            ShowPath();
            ActionToAddScore(pos1, pos2);
            // Dropped once drawn; IsSearchAllItem also writes this field during its searches.
            pathResult = null;
            PlayActionSound(soundGame.clipCorrect);
        }
        else
        {
            PlayActionSound(soundGame.clipWrong);
            ResetSelection();
        }
    }

    /// <summary>
    /// BỎ TÔ ĐẬM 2 OBJECT ĐANG ĐƯỢC CHỌN
    /// </summary>
    void ResetSelection()
    {
        if (nextItem)
        {
            nextItem.GetComponent<ItemScript>().ToggleSelected(false);
            nextItem = null;
        }
        if (firstItem)
        {
            firstItem.GetComponent<ItemScript>().ToggleSelected(false);
            firstItem = null;
        }
    }

    /// <summary>
    /// XỬ LÝ SAU KHI ĐƯỢC CỘNG ĐIỂM
    /// </summary>
    /// <param name="pos1">Position1.</param>
    /// <param name="pos2">Position2.</param>
    void ActionToAddScore(Vector2 pos1, Vector2 pos2)
    {
        // Arms the idle timer with a small positive value; Update then checks for a stuck board
        // TIME_RESEARCH seconds after this match.
        lastTimeSwap = Time.deltaTime;

        // Speed bonus: a match within 2 s of the previous one adds (2 - elapsed) * 10, truncated;
        // e.g. 0.5 s gives 15 for a total of 25, while 2 s or more gives only the base 10.
        float distTime = Time.time - timeLastAddScore;
        if (distTime < 2)
        {
            //IF ANSWER QUICK THEN BONNUSSCORE+
            distTime = 2 - distTime;
            distTime *= 10;
        }
        else
        {
            distTime = 0;
        }
        int addScore = 10 + (int)distTime;

        hudGame.score += addScore;
        hudGame.scoreText.ShowEffect("+" + addScore, (firstItem.transform.localPosition + nextItem.transform.localPosition) / 2);
        // The tile type doubles as the index into listNames.
        if (items.listNames.Length > 0)
            hudGame.lblNameItem.ShowEffect(items.listNames[int.Parse(firstItem.name)], Vector3.zero);

        timeLastAddScore = Time.time;

        firstItem.GetComponent<ItemScript>().DestroyMe();
        nextItem.GetComponent<ItemScript>().DestroyMe();

        // The cells must be emptied before AutoMoveDirection so the slides see the gaps, and
        // before the win check and idle search count tiles.
        curLevel.map[(int)pos1.x][(int)pos1.y] = DEFAULT_MIN;
        curLevel.map[(int)pos2.x][(int)pos2.y] = DEFAULT_MIN;

        ResetSelection();

        // A quarter of the level's bonus time is added back, capped at the limit.
        curTimeLevel += curLevel.bonnusTimes / 4f;
        if (curTimeLevel > maxTimeLevel) curTimeLevel = maxTimeLevel;

        ShowHUD();

        AutoMoveDirection(pos1, pos2);

        // Remaining tiles are counted TIME_RESEARCH seconds later rather than at once.
        StartCoroutine(CheckWin());
    }

    IEnumerator CheckWin()
    {
        yield return new WaitForSeconds(TIME_RESEARCH);
        ItemScript[] list = listItems.GetComponentsInChildren<ItemScript>();
        // Only an empty board while not paused completes the level, so a window opened during the
        // wait takes precedence.
        if (list == null || (list.Length == 0 && !isPause))
        {
            ShowCompletedGame();
        }
        yield return null;
    }

    /// <summary>
    /// TĂNG CẤP ĐỘ LÊN 1 BẬC
    /// </summary>
    void UpLevel()
    {
        // Each cleared level grants one more hint and one more swap; SetCurrentLevel then saves
        // them with the new level.
        hudGame.search++;
        hudGame.swap++;
        SetCurrentLevel(curLevel.level + 1);
    }

    /// <summary>
    /// TĂNG HOẶC GIẢM CẤP ĐỘ LÊN 
    /// </summary>
    /// <param name="idx">Index.</param>
    void SetCurrentLevel(int idx)
    {
        // Mode 0, which is also what a missing key reads as, is Easy; any other value is Hard.
        hudGame.mode = PlayerPrefs.GetInt("Mode");

        // A fresh LevelDetail is filled field by field, so the Easy changes and border padding
        // below alter only curLevel, not the table entry.
        curLevel = new LevelDetail();
        curLevel.level = listLevel[idx].level;
        curLevel.row = listLevel[idx].row;
        curLevel.col = listLevel[idx].col;
        curLevel.unlockItem = listLevel[idx].unlockItem;
        curLevel.maxTime = listLevel[idx].maxTime;
        curLevel.directionType = listLevel[idx].directionType;

        // Keeps idxTestLevel in step so a replay after failure rebuilds the same level.
        idxTestLevel = curLevel.level;

        // Easy halves the type count with integer division and doubles the time; e.g. unlockItem 7
        // and maxTime 3 become 3 and 6.
        if (hudGame.mode == 0)
        {
            //Easy
            curLevel.unlockItem /= 2;
            curLevel.maxTime *= 2;
            hudGame.lblMode.text = "Easy";
        }
        else
        {
            hudGame.lblMode.text = "Hard";
        }

        // maxTime is multiplied by 60 to give the seconds Update counts down with Time.deltaTime;
        // e.g. 6 gives 360 s.
        maxTimeLevel = curLevel.maxTime * 60;
        if (PlayerPrefs.HasKey("CurTimeLevel"))
        {
            curTimeLevel = PlayerPrefs.GetFloat("CurTimeLevel");
        }
        else
        {
            curTimeLevel = maxTimeLevel;
        }
        // A stored time of zero or less, or beyond this level's limit, is replaced by the full
        // limit.
        if (curTimeLevel <= 0 || curTimeLevel > maxTimeLevel) curTimeLevel = maxTimeLevel;

        // Adds the empty ring around the playable area; every map method indexes the padded size.
        curLevel.row += 2;
        curLevel.col += 2;
        ShowHUD();

        // Progress is written for every level but index 0; saving also updates best scores.
        if (idx > 0) SaveGame();
    }

    /// <summary>
    /// SAVES THE GAME
    /// </summary>
    void SaveGame()
    {
        // PassLevel holds the level being started, which LoadGame restores as the next one to
        // build.
        PlayerPrefs.SetInt("PassLevel", curLevel.level);
        PlayerPrefs.SetInt("Score", hudGame.score);
        PlayerPrefs.SetInt("Search", hudGame.search);
        PlayerPrefs.SetInt("Swap", hudGame.swap);

        SaveBestScore();
    }

    /// <summary>
    /// LOAD GAME
    /// </summary>
    void LoadGame()
    {
        idxTestLevel = PlayerPrefs.GetInt("PassLevel");
        hudGame.score = PlayerPrefs.GetInt("Score");
        hudGame.search = PlayerPrefs.GetInt("Search");
        hudGame.swap = PlayerPrefs.GetInt("Swap");
    }

    /// <summary>
    /// Clears saved progress, board, time and mode, keeping only the best-score keys.
    /// </summary>
    void DeleteKeyLatest()
    {
        PlayerPrefs.DeleteKey("PassLevel");
        PlayerPrefs.DeleteKey("Score");
        PlayerPrefs.DeleteKey("Search");
        PlayerPrefs.DeleteKey("Swap");
        PlayerPrefs.DeleteKey("DataMap");
        PlayerPrefs.DeleteKey("CurTimeLevel");
        PlayerPrefs.DeleteKey("Mode");
    }

    /// <summary>
    /// SAVES THE BEST SCORE
    /// </summary>
    void SaveBestScore()
    {
        int bestPl = PlayerPrefs.GetInt("BestPassLevel");
        int bestSc = PlayerPrefs.GetInt("BestScore");
        // Both values are replaced together when either improves, so the stored pair is one run's
        // result rather than two separate maxima; e.g. best 5 and 300 with current 3 and 400
        // stores 3 and 400.
        if (bestPl < curLevel.level || bestSc < hudGame.score)
        {
            PlayerPrefs.SetInt("BestPassLevel", curLevel.level);
            PlayerPrefs.SetInt("BestScore", hudGame.score);
        }
    }

    void ShowHUD()
    {
        // Levels are shown 1-based.
        hudGame.txtlevel.text = "" + (curLevel.level + 1);
        hudGame.txtswap.text = "" + hudGame.swap;
        hudGame.txtsearch.text = "" + hudGame.search;
        hudGame.txtscore.text = "" + hudGame.score;
    }

    /// <summary>
    /// SHOW WINDOW COMPLETED
    /// </summary>
    void ShowCompletedGame()
    {
        // Ignored while the loading window is up.
        if (isLoading) return;

        // The saved board and time belong to the finished level, so they are dropped and the next
        // level starts with full time.
        PlayerPrefs.DeleteKey("DataMap");
        PlayerPrefs.DeleteKey("CurTimeLevel");

        bool isVictory = false;
        // Victory when no table entry follows this level.
        if (curLevel.level + 1 >= listLevel.Length)
        {
            isVictory = true;
        }

        DeleteAllItems();

        // 1-based number of the finished level, which is also the index of the next table entry
        // used below.
        int completedLevel = curLevel.level + 1;

        completedGame.completedWindow.SetActive(true);
        hudGame.hudWindow.SetActive(false);
        if (isVictory)
        {
            //VICTROY
            completedGame.txtTitle.text = "Completed Game";
            completedGame.txtScore.text = "Level: " + completedLevel + "   Score: " + hudGame.score;
            completedGame.txtDescription.text = "You are victory in this game! \n Great....";
            completedGame.btnNext.SetActive(false);

            SaveBestScore();
            // The run is over: best scores are kept and saved progress is wiped.
            DeleteKeyLatest();
        }
        else
        {
            //COMPLETED GAME
            completedGame.txtTitle.text = "Completed Level " + completedLevel;
            completedGame.txtScore.text = "Score: " + hudGame.score;
            completedGame.txtDescription.text = "Next level: " + (completedLevel + 1) + "\nRow: " + listLevel[completedLevel].row + "\nCollumn: " + listLevel[completedLevel].col + "\n";
            if (hudGame.mode == 0)
            {
                completedGame.txtDescription.text += "Unlock Items: " + listLevel[completedLevel].unlockItem / 2 + "\n";
            }
            else
            {
                completedGame.txtDescription.text += "Unlock Items: " + listLevel[completedLevel].unlockItem + "\n";
            }
            completedGame.btnNext.SetActive(true);
            // Advances curLevel and saves at once, so the next-level button only has to show the
            // loading window.
            UpLevel();
        }


        // Freezes the countdown while the window is open.
        isPause = true;

    }

    /// <summary>
    /// SHOW WINDOW FAILED GAME
    /// </summary>
    void ShowFailedGame()
    {
        if (isLoading) return;

        // With no swaps left a failure ends the game; otherwise it costs one swap.
        if (hudGame.swap == 0)
        {
            //SHOW GAME OVER
            ShowGameOver();
            return;
        }

        // Dropping the saved board and time makes the replay start from a fresh board with full
        // time.
        PlayerPrefs.DeleteKey("DataMap");
        PlayerPrefs.DeleteKey("CurTimeLevel");

        hudGame.swap--;
        DeleteAllItems();

        int failedLevel = curLevel.level + 1;

        failedGame.failedWindow.SetActive(true);
        hudGame.hudWindow.SetActive(false);
        failedGame.txtTitle.text = "Failed Level " + failedLevel;
        failedGame.txtScore.text = "Score: " + hudGame.score;
        failedGame.txtDescription.text = "Current level: " + failedLevel + "\nRow: " + listLevel[curLevel.level].row + "\nCollumn: " + listLevel[curLevel.level].col + "\nUnlock Items: " + listLevel[curLevel.level].unlockItem + "\n";

        isPause = true;

    }

    /// <summary>
    /// WHEN PUSH BUTTON "Pause"
    /// </summary>
    public void BtnClickPause()
    {
        ShowPausedGame();
    }
    /// <summary>
    /// SHOW PAUSED GAME 
    /// </summary>
    void ShowPausedGame()
    {
        if (isLoading) return;
        int pausedLevel = curLevel.level + 1;
        pausedGame.pausedWindow.SetActive(true);
        hudGame.hudWindow.SetActive(false);
        pausedGame.txtlevel.text = "Level: " + pausedLevel;
        pausedGame.txtScore.text = "Score: " + hudGame.score;
        // Saving here lets the paused board outlast a trip to the menu; ResetNewLevel reloads it
        // when progress is also saved.
        SaveAllDataMap();
        isPause = true;
    }

    /// <summary>
    /// SHOW WINDOW GAME OVER
    /// </summary>
    void ShowGameOver()
    {
        if (isLoading) return;

        DeleteAllItems();

        int overLevel = curLevel.level + 1;

        overGame.gameOverWindow.SetActive(true);
        hudGame.hudWindow.SetActive(false);
        overGame.txtlevel.text = "Level: " + overLevel;
        overGame.txtScore.text = "Score: " + hudGame.score;

        SaveBestScore();
        DeleteKeyLatest();

        isPause = true;
    }

    /// <summary>
    /// CONTINUE GAME WHEN PAUSED
    /// </summary>
    public void BtnClickContinuePause()
    {
        isPause = false;
        hudGame.hudWindow.SetActive(true);
        pausedGame.pausedWindow.SetActive(false);
    }
    /// <summary>
    /// REPLAY GAME AFTER FAILED
    /// </summary>
    public void BtnClickReplay()
    {
        isPause = false;
        hudGame.hudWindow.SetActive(true);

        failedGame.failedWindow.SetActive(false);

        // The reload rebuilds idxTestLevel, which still holds the failed level.
        ShowLoading();
    }
    /// <summary>
    /// NEXT GAME AFTER COMPLETED
    /// </summary>
    public void BtnClickNextLevel()
    {
        hudGame.hudWindow.SetActive(true);
        completedGame.completedWindow.SetActive(false);

        // UpLevel has already moved to the next level, so showing the loading window is enough.
        ShowLoading();
    }
    /// <summary>
    /// HOME GAME
    /// </summary>
    public void BtnClickHome()
    {
        // Loads the menu scene by name; nothing is saved here, so only state written earlier by a
        // pause or level change remains.
        Application.LoadLevel("1.Menu");
    }

    /// <summary>
    /// SEARCH THE SPOT CAN CONNECT THE LINE TO OTHER
    /// </summary>
    public void ButtonClickSearch()
    {
        // No hints left, so the click does nothing.
        if (hudGame.search == 0) return;

        // IsSearchAllItem blinks the first connectable pair and a hint is charged; it also returns
        // true on an empty board. With no connectable pair the board is reshuffled instead, which
        // costs a swap.
        if (IsSearchAllItem())
        {
            hudGame.search--;
            ShowHUD();
        }
        else
        {
            ButtonClickSwap();
        }
    }
    /// <summary>
    /// SWAP POSITION RANDOM ALL ITEM IN MAP
    /// </summary>
    public void ButtonClickSwap()
    {
        // Ignored while a window is open, which also keeps RecheckSwap from reshuffling behind it.
        if (isPause) return;

        if (hudGame.swap == 0)
        {
            //SHOW GAME OVER
            ShowGameOver();
            return;
        }


        // Tile objects are destroyed and rebuilt from the shuffled map.
        DeleteAllItems();

        SwapingMap();

        DrawMap();

        //UPDATE SWAP COUNT
        hudGame.swap--;
        ShowHUD();

        soundGame.levelSound.clip = soundGame.clipLevelSwap;
        soundGame.levelSound.Play();

        // After TIME_RESEARCH seconds RecheckSwap reshuffles again if still no pair connects,
        // repeating until a move exists or the swaps run out and the game ends.
        StartCoroutine(RecheckSwap());
    }

    IEnumerator RecheckSwap()
    {
        yield return new WaitForSeconds(TIME_RESEARCH);
        Debug.Log("Recheck swap again!");
        if (!IsSearchAllItem(false))
        {
            ButtonClickSwap();
        }
    }


    void DeleteAllItems()
    {
        // Removes only objects carrying ItemScript; the map itself is untouched.
        ItemScript[] list = listItems.GetComponentsInChildren<ItemScript>();
        foreach (ItemScript item in list)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// SEARCH ALL ITEM HAS PATH TO ANOTHER ONE.
    /// </summary>
    /// <returns><c>true</c>, if search all item was ised, <c>false</c> otherwise.</returns>
    /// <param name="isShowSelection">Is show selection.</param>
    bool IsSearchAllItem(bool isShowSelection = true)
    {
        int x, y;
        int curType = DEFAULT_MIN;

        int totalCount = 0;
        // Scans the whole padded grid in row order, skipping the empty border; the first tile with
        // a connectable partner ends the search.
        for (x = 0; x < curLevel.row; x++)
        {
            for (y = 0; y < curLevel.col; y++)
            {
                curType = curLevel.map[x][y];
                if (curType != DEFAULT_MIN)
                {
                    totalCount++;
                    Vector2 p1 = new Vector2(x, y);
                    // Each check overwrites pathResult with the path it found.
                    Vector2 p2 = CheckingOneItemHasPath(p1);

                    if (p2.x >= 0)
                    {
                        //FOUND PATH
                        if (isShowSelection)
                        {
                            Note2ObjectSearched(curType, p1, p2);
                        }

                        return true;
                    }
                }
            }
        }

        // No pair found: true only when the board holds no tiles.
        return totalCount == 0;
    }
    /// <summary>
    /// Returns the first cell, in row order, of the same type that connects to p1, or (-1, -1) when
    /// none does; callers test x &gt;= 0.
    /// </summary>
    Vector2 CheckingOneItemHasPath(Vector2 p1)
    {
        int x, y;
        int ix = (int)p1.x;
        int iy = (int)p1.y;
        int fType = curLevel.map[ix][iy];

        Vector2 p2 = new Vector2(-1, -1);
        for (x = 0; x < curLevel.row; x++)
        {
            for (y = 0; y < curLevel.col; y++)
            {
                if (curLevel.map[x][y] == fType)
                {
                    if (x != ix || y != iy)
                    {
                        p2 = new Vector2(x, y);
                        if (checkTwoPoint(p1, p2))
                        {
                            return p2;
                        }
                    }
                }
            }
        }
        return new Vector2(-1, -1);
    }
    /// <summary>
    /// DISPLAY THE EFFECT OF FOUND EFFECT.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    void Note2ObjectSearched(int type, Vector2 p1, Vector2 p2)
    {
        int curType;
        Vector2 curPos;
        ItemScript[] list = listItems.GetComponentsInChildren<ItemScript>();
        foreach (ItemScript item in list)
        {
            // Tile names hold their type, so type plus grid position picks out the two objects to
            // blink.
            curType = int.Parse(item.name);
            curPos = item.GetPos();

            if (curType == type)
            {
                if (p1.x == curPos.x && p1.y == curPos.y)
                {
                    item.StartBlink();
                }
                if (p2.x == curPos.x && p2.y == curPos.y)
                {
                    item.StartBlink();
                }
            }
        }
    }
    /// <summary>
    /// SWAP POSITION ALL ITEM IN MAP
    /// </summary>
    void SwapingMap()
    {
        // Walks the interior in row order taking tiles in threes: the first two are swapped and
        // the third only resets the pair, so it stays put. Types are only exchanged, so each type
        // keeps its count.
        int x, y, curType;
        Vector2 p1 = new Vector2(-1, -1);
        Vector2 p2 = new Vector2(-1, -1);
        for (x = 1; x < curLevel.row - 1; x++)
        {
            for (y = 1; y < curLevel.col - 1; y++)
            {
                curType = curLevel.map[x][y];
                if (curType >= 0)
                {
                    if (p1.x == -1)
                    {
                        p1 = new Vector2(x, y);
                        // Random.Range(0, 5) gives 0 to 4, so rand / 2 skips 0, 1 or 2 more cells
                        // before the second tile is taken; skipped tiles stay where they are.
                        int rand = UnityEngine.Random.Range(0, 5);
                        y += rand / 2;
                    }
                    else if (p2.x == -1)
                    {
                        p2 = new Vector2(x, y);
                    }
                    else
                    {
                        curType = curLevel.map[(int)p2.x][(int)p2.y];
                        curLevel.map[(int)p2.x][(int)p2.y] = curLevel.map[(int)p1.x][(int)p1.y];
                        curLevel.map[(int)p1.x][(int)p1.y] = curType;
                        p1 = new Vector2(-1, -1);
                        p2 = new Vector2(-1, -1);
                    }
                }
            }
        }
    }
    /// <summary>
    /// AUTOMATIC MOVING ITEM BY DIRECTION TYPE
    /// </summary>
    /// <param name="pos1">Position1.</param>
    /// <param name="pos2">Position2.</param>
    void AutoMoveDirection(Vector2 pos1, Vector2 pos2)
    {
        // Levels without a direction keep their layout after a match.
        if (curLevel.directionType == LevelDetail.DirectionMove.None) return;

        // The redraw after the slide uses no show effect, since it follows every match.
        DeleteAllItems();

        MoveDirection(pos1, pos2);

        //Drawing
        DrawMap(false);
    }
    void MoveDirection(Vector2 pos1, Vector2 pos2)
    {
        int x1 = (int)pos1.x;
        int x2 = (int)pos2.x;
        int y1 = (int)pos1.y;
        int y2 = (int)pos2.y;

        // Most cases slide only the columns or rows of the two removed tiles; the last two slide
        // every interior column and then every interior row.
        switch (curLevel.directionType)
        {
            // The columns of both removed tiles pack their tiles toward the highest interior row,
            // row - 2.
            case LevelDetail.DirectionMove.BotToTop:
                MoveItemBottomToTop(1, curLevel.row - 2, y1);
                MoveItemBottomToTop(1, curLevel.row - 2, y2);
                break;
            case LevelDetail.DirectionMove.TopToBot:
                MoveItemTopToBottom(1, curLevel.row - 2, y1);
                MoveItemTopToBottom(1, curLevel.row - 2, y2);
                break;
            // Both halves close toward the middle row row / 2, which lies in both ranges; e.g. row
            // 10 (rows 1 to 8 playable) packs rows 1 to 5 toward 5 and rows 5 to 8 toward 5.
            case LevelDetail.DirectionMove.BotTopToMid:
                MoveItemBottomToTop(1, curLevel.row / 2, y1);
                MoveItemTopToBottom(curLevel.row / 2, curLevel.row - 2, y1);
                MoveItemBottomToTop(1, curLevel.row / 2, y2);
                MoveItemTopToBottom(curLevel.row / 2, curLevel.row - 2, y2);
                break;
            case LevelDetail.DirectionMove.MidToBotTop:
                // Tiles move away from row / 2: the upper part toward row - 2, the lower part
                // toward row 1.
                MoveItemBottomToTop(curLevel.row / 2, curLevel.row - 2, y1);
                MoveItemTopToBottom(1, curLevel.row / 2, y1);
                MoveItemBottomToTop(curLevel.row / 2, curLevel.row - 2, y2);
                MoveItemTopToBottom(1, curLevel.row / 2, y2);
                break;

            // Columns left of col / 2 pack toward high rows, the rest toward low rows; a column
            // moves only if a removed tile was in it.
            case LevelDetail.DirectionMove.RightToBot_LeftToTop:
                for (int i = 1; i < curLevel.col / 2; i++)
                {
                    if (i == y1 || i == y2) MoveItemBottomToTop(1, curLevel.row - 2, i);
                }
                for (int j = curLevel.col / 2; j < curLevel.col - 1; j++)
                {
                    if (j == y1 || j == y2) MoveItemTopToBottom(1, curLevel.row - 2, j);
                }
                break;
            // Opposite of the previous case: left columns pack toward low rows, right columns
            // toward high rows.
            case LevelDetail.DirectionMove.RightToTop_LeftToBot:
                for (int i = 1; i < curLevel.col / 2; i++)
                {
                    if (i == y1 || i == y2) MoveItemTopToBottom(1, curLevel.row - 2, i);
                }
                for (int j = curLevel.col / 2; j < curLevel.col - 1; j++)
                {
                    if (j == y1 || j == y2) MoveItemBottomToTop(1, curLevel.row - 2, j);
                }
                break;

            // The rows of both removed tiles pack their tiles toward the highest interior column,
            // col - 2.
            case LevelDetail.DirectionMove.LeftToRight:
                MoveItemLeftToRight(1, curLevel.col - 2, x1);
                MoveItemLeftToRight(1, curLevel.col - 2, x2);
                break;
            case LevelDetail.DirectionMove.RightToLeft:
                MoveItemRightToLeft(1, curLevel.col - 2, x1);
                MoveItemRightToLeft(1, curLevel.col - 2, x2);
                break;
            case LevelDetail.DirectionMove.LeftRightToMid:
                MoveItemLeftToRight(1, curLevel.col / 2, x1);
                MoveItemRightToLeft(curLevel.col / 2, curLevel.col - 2, x1);
                MoveItemLeftToRight(1, curLevel.col / 2, x2);
                MoveItemRightToLeft(curLevel.col / 2, curLevel.col - 2, x2);
                break;


            case LevelDetail.DirectionMove.MidToLeftRight:
                MoveItemLeftToRight(curLevel.col / 2, curLevel.col - 2, x1);
                MoveItemRightToLeft(1, curLevel.col / 2, x1);
                MoveItemLeftToRight(curLevel.col / 2, curLevel.col - 2, x2);
                MoveItemRightToLeft(1, curLevel.col / 2, x2);
                break;

            // Rows below row / 2 pack toward column 1, the rest toward col - 2, again only rows
            // that lost a tile.
            case LevelDetail.DirectionMove.TopToRight_BotToLeft:
                for (int i = 1; i < curLevel.row / 2; i++)
                {
                    if (i == x1 || i == x2) MoveItemRightToLeft(1, curLevel.col - 2, i);
                }
                for (int j = curLevel.row / 2; j < curLevel.row - 1; j++)
                {
                    if (j == x1 || j == x2) MoveItemLeftToRight(1, curLevel.col - 2, j);
                }
                break;
            // Opposite of the previous case: low rows pack toward col - 2, the rest toward column
            // 1.
            case LevelDetail.DirectionMove.TopToLeft_BotToRight:
                for (int i = 1; i < curLevel.row / 2; i++)
                {
                    if (i == x1 || i == x2) MoveItemLeftToRight(1, curLevel.col - 2, i);
                }
                for (int j = curLevel.row / 2; j < curLevel.row - 1; j++)
                {
                    if (j == x1 || j == x2) MoveItemRightToLeft(1, curLevel.col - 2, j);
                }
                break;

            // Every column and then every row is packed away from the centre.
            case LevelDetail.DirectionMove.Mid_To_LeftRightBotTop:
                for (int i = 1; i < curLevel.col - 1; i++)
                {
                    MoveItemTopToBottom(1, curLevel.row / 2, i);
                    MoveItemBottomToTop(curLevel.row / 2, curLevel.row - 2, i);
                }
                for (int j = 1; j < curLevel.row - 1; j++)
                {
                    MoveItemRightToLeft(1, curLevel.col / 2, j);
                    MoveItemLeftToRight(curLevel.col / 2, curLevel.col - 2, j);
                }
                break;

            // Every column and then every row is packed toward the centre.
            case LevelDetail.DirectionMove.LeftRightBotTop_To_Mid:
                for (int i = 1; i < curLevel.col - 1; i++)
                {
                    MoveItemBottomToTop(1, curLevel.row / 2, i);
                    MoveItemTopToBottom(curLevel.row / 2, curLevel.row - 2, i);
                }
                for (int j = 1; j < curLevel.row - 1; j++)
                {
                    MoveItemLeftToRight(1, curLevel.col / 2, j);
                    MoveItemRightToLeft(curLevel.col / 2, curLevel.col - 2, j);
                }
                break;
        }
    }
    /// <summary>
    /// Packs the tiles of column y between rows fromX and toX toward toX, keeping their order: each
    /// empty cell, from toX downward, takes the nearest tile below it. E.g. rows 1 to 4 holding A,
    /// -1, B, -1 become -1, -1, A, B.
    /// </summary>
    void MoveItemBottomToTop(int fromX, int toX, int y)
    {
        // A one-cell range has nothing to move.
        if (fromX == toX) return;

        int x = 0, ix = 0, tmp = 0;
        x = toX;
        for (; x > fromX; x--)
        {
            tmp = curLevel.map[x][y];
            if (tmp == DEFAULT_MIN)
            {
                ix = x - 1;
                for (; ix >= fromX; ix--)
                {
                    tmp = curLevel.map[ix][y];
                    if (tmp != DEFAULT_MIN)
                    {
                        curLevel.map[ix][y] = curLevel.map[x][y];
                        curLevel.map[x][y] = tmp;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Mirror of MoveItemBottomToTop: packs column y toward fromX, each empty cell from fromX
    /// upward taking the nearest tile above it.
    /// </summary>
    void MoveItemTopToBottom(int fromX, int toX, int y)
    {
        if (fromX == toX) return;

        int x = 0, ix = 0, tmp = 0;
        x = fromX;
        for (; x < toX; x++)
        {
            tmp = curLevel.map[x][y];
            if (tmp == DEFAULT_MIN)
            {
                ix = x + 1;
                for (; ix <= toX; ix++)
                {
                    tmp = curLevel.map[ix][y];
                    if (tmp != DEFAULT_MIN)
                    {
                        curLevel.map[ix][y] = curLevel.map[x][y];
                        curLevel.map[x][y] = tmp;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// The same packing along row x, toward column toY.
    /// </summary>
    void MoveItemLeftToRight(int fromY, int toY, int x)
    {
        if (fromY == toY) return;

        int y = 0, iy = 0, tmp = 0;
        y = toY;
        for (; y > fromY; y--)
        {
            tmp = curLevel.map[x][y];
            if (tmp == DEFAULT_MIN)
            {
                iy = y - 1;
                for (; iy >= fromY; iy--)
                {
                    tmp = curLevel.map[x][iy];
                    if (tmp != DEFAULT_MIN)
                    {
                        curLevel.map[x][iy] = curLevel.map[x][y];
                        curLevel.map[x][y] = tmp;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// The same packing along row x, toward column fromY.
    /// </summary>
    void MoveItemRightToLeft(int fromY, int toY, int x)
    {
        if (fromY == toY) return;

        int y = 0, iy = 0, tmp = 0;
        y = fromY;
        for (; y < toY; y++)
        {
            tmp = curLevel.map[x][y];
            if (tmp == DEFAULT_MIN)
            {
                iy = y + 1;
                for (; iy <= toY; iy++)
                {
                    tmp = curLevel.map[x][iy];
                    if (tmp != DEFAULT_MIN)
                    {
                        curLevel.map[x][iy] = curLevel.map[x][y];
                        curLevel.map[x][y] = tmp;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// KIỂM TRA 2 ĐIỂM THEO CHIỀU NGANG
    /// </summary>
    /// <returns><c>true</c>, if line x was checked, <c>false</c> otherwise.</returns>
    /// <param name="y1">First point at y.</param>
    /// <param name="y2">Second point at x.</param>
    /// <param name="x">Position x.</param>
    bool checkLineX(int y1, int y2, int x, bool isExcludeEnds = false)
    {
        //Vẽ đường ngang
        //O - -
        if (y1 == y2 && !isExcludeEnds)
        {
            // Only the single cell at column y1 is tested.
            if (curLevel.map[x][y1] > DEFAULT_MIN) return false;
            return true;
        }

        // True when every cell of row x from column y1 to y2 is empty. With isExcludeEnds the
        // endpoint tiles are not tested, and for equal or adjacent columns the range is empty so
        // the line counts as clear; e.g. y1 3 and y2 4 test no cell.
        int min = Math.Min(y1, y2);
        int max = Math.Max(y1, y2);

        if (isExcludeEnds)
        {
            min += 1;
            max -= 1;
        }

        for (int y = min; y <= max; y++)
        {
            if (curLevel.map[x][y] > DEFAULT_MIN) return false;
        }
        return true;
    }
    /// <summary>
    /// Column version of checkLineX: true when every cell of column y from row x1 to x2 is empty,
    /// with the same end rules.
    /// </summary>
    bool checkLineY(int x1, int x2, int y, bool isExcludeEnds = false)
    {
        //Vẽ đường dọc
        if (x1 == x2 && !isExcludeEnds)
        {
            if (curLevel.map[x1][y] > DEFAULT_MIN) return false;
            return true;
        }

        int min = Math.Min(x1, x2);
        int max = Math.Max(x1, x2);

        if (isExcludeEnds)
        {
            min += 1;
            max -= 1;
        }

        for (int x = min; x <= max; x++)
        {
            if (curLevel.map[x][y] > DEFAULT_MIN) return false;
        }
        return true;
    }
    /// <summary>
    /// Finds paths that stay inside the rectangle spanned by the two points, ordered so tmp1 has
    /// the smaller column: first the two L shapes through a corner, then Z shapes turning at a
    /// column strictly between the points.
    /// </summary>
    bool checkRectX(Vector2 p1, Vector2 p2)
    {
        //Có thể dùng 2 đường ngang và 1 dọc -> tối đa 2 lần resulting
        Vector2 tmp1 = p1;
        Vector2 tmp2 = p2;
        if (p1.y > p2.y)
        {
            tmp1 = p2;
            tmp2 = p1;
        }
        // L shape through corner (tmp1.x, tmp2.y): the corner must be empty, then row tmp1.x
        // between the columns and column tmp2.y between the rows, ends excluded. E.g. (2, 1) and
        // (5, 4) test corner (2, 4), row 2 columns 2 to 3 and column 4 rows 3 to 4.
        if (curLevel.map[(int)tmp1.x][(int)tmp2.y] == DEFAULT_MIN)
        {
            //kiểm tra trong lòng bản đồ, ko tính viền ngoài
            if (checkLineX((int)tmp1.y, (int)tmp2.y, (int)tmp1.x, true)
                && checkLineY((int)(tmp1.x), (int)(tmp2.x), (int)(tmp2.y), true))
            {
                ResetPath(3, tmp1, new Vector2(tmp1.x, tmp2.y), tmp2, new Vector2(-1, -1));
                return true;
            }
        }
        // The other L shape, through corner (tmp2.x, tmp1.y).
        if (curLevel.map[(int)tmp2.x][(int)tmp1.y] == DEFAULT_MIN)
        {
            if (checkLineX((int)tmp1.y, (int)tmp2.y, (int)tmp2.x, true)
                && checkLineY((int)(tmp1.x), (int)(tmp2.x), (int)(tmp1.y), true))
            {
                ResetPath(3, tmp1, new Vector2(tmp2.x, tmp1.y), tmp2, new Vector2(-1, -1));
                return true;
            }
        }

        //Có thể dùng 2 đường dọc và 1 ngang -> tối đa 3 lần resulting
        for (int i = (int)tmp1.y + 1; i < (int)tmp2.y; i++)
        {
            // Z shape turning at column i: row tmp1.x from beside tmp1 to i, column i across both
            // rows including the turn cells, and row tmp2.x from beside tmp2 back to i must be
            // empty. E.g. (2, 1) and (5, 4) with i = 2 test cell (2, 2), column 2 rows 2 to 5 and
            // row 5 columns 2 to 3.
            if (checkLineX((int)tmp1.y + 1, i, (int)tmp1.x, false)
                && checkLineY((int)(tmp1.x), (int)(tmp2.x), i, false)
                && checkLineX((int)tmp2.y - 1, i, (int)tmp2.x, false))
            {
                ResetPath(4, tmp1, new Vector2(tmp1.x, i), new Vector2(tmp2.x, i), tmp2);
                return true;
            }
        }


        return false;
    }
    /// <summary>
    /// Row-ordered version of checkRectX: tmp1 has the smaller row, the L shapes are the same, and
    /// the Z shapes turn at a row strictly between the points.
    /// </summary>
    bool checkRectY(Vector2 p1, Vector2 p2)
    {
        //Có thể dùng 2 đường ngang và 1 dọc -> tối đa 2 lần resulting
        Vector2 tmp1 = p1;
        Vector2 tmp2 = p2;
        if (p1.x > p2.x)
        {
            tmp1 = p2;
            tmp2 = p1;
        }
        if (curLevel.map[(int)tmp1.x][(int)tmp2.y] == DEFAULT_MIN)
        {
            if (checkLineX((int)tmp1.y, (int)tmp2.y, (int)tmp1.x, true)
                && checkLineY((int)(tmp1.x), (int)(tmp2.x), (int)(tmp2.y), true))
            {
                ResetPath(3, tmp1, new Vector2(tmp1.x, tmp2.y), tmp2, new Vector2(-1, -1));
                return true;
            }
        }
        if (curLevel.map[(int)tmp2.x][(int)tmp1.y] == DEFAULT_MIN)
        {
            if (checkLineX((int)tmp1.y, (int)tmp2.y, (int)tmp2.x, true)
                && checkLineY((int)(tmp1.x), (int)(tmp2.x), (int)(tmp1.y), true))
            {
                ResetPath(3, tmp1, new Vector2(tmp2.x, tmp1.y), tmp2, new Vector2(-1, -1));
                return true;
            }
        }


        //Có thể dùng 2 đường dọc và 1 ngang -> tối đa 3 lần resulting
        for (int i = (int)tmp1.x + 1; i < (int)tmp2.x; i++)
        {

            // Z shape turning at row i: column tmp1.y from just past tmp1 to i, row i across both
            // columns, and column tmp2.y from just before tmp2 back to i.
            if (checkLineY((int)tmp1.x + 1, i, (int)tmp1.y, false)
                && checkLineX((int)(tmp1.y), (int)(tmp2.y), i, false)
                && checkLineY((int)tmp2.x - 1, i, (int)tmp2.y, false))
            {
                ResetPath(4, tmp1, new Vector2(i, tmp1.y), new Vector2(i, tmp2.y), tmp2);
                return true;
            }
        }


        return false;
    }
    /// <summary>
    /// CHECK TH MORE RIGHT OF 2 POINT
    /// </summary>
    /// <returns><c>true</c>, if more right was checked, <c>false</c> otherwise.</returns>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    bool checkMoreRight(Vector2 p1, Vector2 p2)
    {
        Vector2 rp1, rp2;
        int unit = 1;

        // Finds U-shaped paths that leave both points rightward, cross along a column beyond both
        // and meet. The search starts one column right of the rightmost point and walks out to the
        // empty border column, where only the two row stretches can still block.
        int py = (int)p1.y;
        if (p1.y < p2.y) py = (int)p2.y;

        for (int y = py + unit; y < curLevel.col; y++)
        {
            rp1 = new Vector2(p1.x, y);
            rp2 = new Vector2(p2.x, y);
            //DEAD POINT
            if (curLevel.map[(int)rp1.x][(int)rp1.y] != DEFAULT_MIN || curLevel.map[(int)rp2.x][(int)rp2.y] != DEFAULT_MIN)
            {
                // A tile at either turn cell blocks that row for every column further out, so the
                // search stops.
                return false;
            }

            // E.g. p1 (3, 2) and p2 (5, 4) at y = 5 need row 3 columns 3 to 5, column 5 rows 3 to
            // 5 and cell (5, 5) empty.
            bool r1 = checkLineX((int)p1.y + unit, (int)rp1.y, (int)rp1.x);
            bool r2 = checkLineY((int)rp1.x, (int)rp2.x, (int)rp2.y);
            bool r3 = checkLineX((int)p2.y + unit, (int)rp2.y, (int)rp2.x);
            if (r1 && r2 && r3)
            {
                ResetPath(4, p1, rp1, rp2, p2);
                return true;
            }
        }

        return false;
    }
    bool checkMoreLeft(Vector2 p1, Vector2 p2)
    {
        Vector2 rp1, rp2;
        int unit = -1;

        // Leftward mirror of checkMoreRight, starting left of the leftmost point and ending at
        // border column 0.
        int py = (int)p1.y;
        if (p1.y > p2.y) py = (int)p2.y;

        for (int y = py + unit; y > -1; y--)
        {
            rp1 = new Vector2(p1.x, y);
            rp2 = new Vector2(p2.x, y);
            //DEAD POINT
            if (curLevel.map[(int)rp1.x][(int)rp1.y] != DEFAULT_MIN || curLevel.map[(int)rp2.x][(int)rp2.y] != DEFAULT_MIN)
            {
                return false;
            }

            bool r1 = checkLineX((int)p1.y + unit, (int)rp1.y, (int)rp1.x);
            bool r2 = checkLineY((int)rp1.x, (int)rp2.x, (int)rp2.y);
            bool r3 = checkLineX((int)p2.y + unit, (int)rp2.y, (int)rp2.x);
            if (r1 && r2 && r3)
            {
                ResetPath(4, p1, rp1, rp2, p2);
                return true;
            }
        }

        return false;
    }
    bool checkMoreBottom(Vector2 p1, Vector2 p2)
    {
        Vector2 rp1, rp2;
        int unit = -1;

        // The same search over rows, starting below the lower point and ending at border row 0.
        int px = (int)p1.x;
        if (p1.x > p2.x) px = (int)p2.x;

        for (int x = px + unit; x > -1; x--)
        {
            rp1 = new Vector2(x, (int)p1.y);
            rp2 = new Vector2(x, (int)p2.y);
            //DEAD POINT
            if (curLevel.map[(int)rp1.x][(int)rp1.y] != DEFAULT_MIN || curLevel.map[(int)rp2.x][(int)rp2.y] != DEFAULT_MIN)
            {
                return false;
            }

            bool r1 = checkLineY((int)p1.x + unit, (int)rp1.x, (int)rp1.y);
            bool r2 = checkLineX((int)rp1.y, (int)rp2.y, (int)rp2.x);
            bool r3 = checkLineY((int)p2.x + unit, (int)rp2.x, (int)rp2.y);
            if (r1 && r2 && r3)
            {
                ResetPath(4, p1, rp1, rp2, p2);
                return true;
            }
        }

        return false;
    }
    bool checkMoreTop(Vector2 p1, Vector2 p2)
    {
        Vector2 rp1, rp2;
        int unit = 1;

        // Upward version, starting above the higher point and ending at border row row - 1.
        int px = (int)p1.x;
        if (p1.x < p2.x) px = (int)p2.x;

        for (int x = px + unit; x < curLevel.row; x++)
        {
            rp1 = new Vector2(x, (int)p1.y);
            rp2 = new Vector2(x, (int)p2.y);
            //DEAD POINT
            if (curLevel.map[(int)rp1.x][(int)rp1.y] != DEFAULT_MIN || curLevel.map[(int)rp2.x][(int)rp2.y] != DEFAULT_MIN)
            {
                return false;
            }

            bool r1 = checkLineY((int)p1.x + unit, (int)rp1.x, (int)rp1.y);
            bool r2 = checkLineX((int)rp1.y, (int)rp2.y, (int)rp2.x);
            bool r3 = checkLineY((int)p2.x + unit, (int)rp2.x, (int)rp2.y);
            if (r1 && r2 && r3)
            {
                ResetPath(4, p1, rp1, rp2, p2);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Decides whether two cells can be joined with at most three segments, trying neighbours, then
    /// a straight line, then paths inside the bounding rectangle, then U shapes to the left, right,
    /// top and bottom. The first success writes its corners to pathResult, so this order picks the
    /// path that is drawn. Tile types are not compared here; callers do that.
    /// </summary>
    bool checkTwoPoint(Vector2 p1, Vector2 p2)
    {
        // A cell never connects to itself.
        if (p1.x == p2.x && p1.y == p2.y)
        {
            return false;
        }

        Vector2 noValue = new Vector2(-1, -1);
        if (p1.x == p2.x)
        {
            if (p1.y == p2.y + 1 || p2.y == p1.y + 1)
            {
                ResetPath(2, p1, p2, noValue, noValue);
                return true;
            }
        }
        if (p1.y == p2.y)
        {
            if (p1.x == p2.x + 1 || p2.x == p1.x + 1)
            {
                ResetPath(2, p1, p2, noValue, noValue);
                return true;
            }
        }

        // Straight line along one row or column, endpoints excluded since they hold the tiles.
        if (p1.x == p2.x && checkLineX((int)p1.y, (int)p2.y, (int)p1.x, true))
        {
            ResetPath(2, p1, p2, noValue, noValue);
            return true;
        }
        if (p1.y == p2.y && checkLineY((int)p1.x, (int)p2.x, (int)p1.y, true))
        {
            ResetPath(2, p1, p2, noValue, noValue);
            return true;
        }

        if (checkRectX(p1, p2))
        {
            return true;
        }
        if (checkRectY(p1, p2))
        {
            return true;
        }
        if (checkMoreLeft(p1, p2))
        {
            return true;
        }
        if (checkMoreRight(p1, p2))
        {
            return true;
        }
        if (checkMoreTop(p1, p2))
        {
            return true;
        }
        if (checkMoreBottom(p1, p2))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Replaces pathResult with the first num corners; the (-1, -1) padding passed for shorter
    /// paths is dropped, and any count other than 2, 3 or 4 leaves it null.
    /// </summary>
    void ResetPath(int num, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        pathResult = new Vector2[num];
        switch (num)
        {
            case 2: pathResult[0] = p1; pathResult[1] = p2; break;
            case 3: pathResult[0] = p1; pathResult[1] = p2; pathResult[2] = p3; break;
            case 4: pathResult[0] = p1; pathResult[1] = p2; pathResult[2] = p3; pathResult[3] = p4; break;
            default: pathResult = null; break;
        }
    }

    void ShowPath()
    {
        if (pathResult != null)
        {
            // Same origin formula as DrawMap with the cell size it last set, so dots and lines
            // land on tile centres.
            int baseX = (int)(-(CellWidth * ((curLevel.col - 1) / 2.0f)));
            int baseY = (int)(-(CellHeight * (curLevel.row / 2.0f)));
            float width = CellWidth;
            float height = CellHeight;

            for (int i = 0; i < pathResult.Length - 1; i++)
            {
                Vector3 pos1 = new Vector3(baseX + (pathResult[i].y * CellWidth), baseY + (pathResult[i].x * CellHeight));
                Vector3 pos2 = new Vector3(baseX + (pathResult[i + 1].y * CellWidth), baseY + (pathResult[i + 1].x * CellHeight));

                // Each segment gets a dot at both ends, a third of a cell in size and showing the
                // selected tile's sprite.
                GameObject point1 = (GameObject)Instantiate(pointPrefab, transform.position, Quaternion.identity);
                point1.transform.parent = listItems.transform;
                point1.transform.localPosition = pos1;
                UISprite sp = point1.GetComponent<UISprite>();
                sp.MakePixelPerfect();
                sp.width = (int)width / 3;
                sp.height = (int)height / 3;
                sp.CalculateBounds();

                if (firstItem)
                {
                    sp.spriteName = firstItem.GetComponent<UISprite>().spriteName;
                }

                GameObject point2 = (GameObject)Instantiate(pointPrefab, transform.position, Quaternion.identity);
                point2.transform.parent = listItems.transform;
                point2.transform.localPosition = pos2;
                sp = point2.GetComponent<UISprite>();
                sp.MakePixelPerfect();
                sp.width = (int)width / 3;
                sp.height = (int)height / 3;
                sp.CalculateBounds();

                if (firstItem)
                {
                    sp.spriteName = firstItem.GetComponent<UISprite>().spriteName;
                }

                GameObject path = (GameObject)Instantiate(pathPrefab, transform.position, Quaternion.identity);
                path.transform.parent = listItems.transform;
                sp = path.GetComponent<UISprite>();
                path.transform.localPosition = (pos1 + pos2) / 2;
                sp.MakePixelPerfect();
                // Equal columns mean a vertical segment, as long as the rows spanned times the
                // cell height plus 10, e.g. rows 2 to 5 with height 100 gives 310; a horizontal
                // one uses the columns spanned and the cell width the same way.
                if (pathResult[i].y == pathResult[i + 1].y)
                {
                    //VERTICAL
                    sp.width = (int)width / 12;
                    sp.height = (int)(height * Math.Abs((int)(pathResult[i].x - pathResult[i + 1].x))) + 10;
                }
                else
                {
                    //HORIZONTAL
                    sp.width = (int)(width * Math.Abs((int)(pathResult[i].y - pathResult[i + 1].y))) + 10;
                    sp.height = (int)height / 10;
                }
                sp.CalculateBounds();
                // Path pieces vanish after 0.3 s; the matched tiles are removed separately by
                // ActionToAddScore.
                Destroy(path, 0.3f);
                Destroy(point1, 0.3f);
                Destroy(point2, 0.3f);
            }
        }
        else
        {
            Debug.Log("Path Null");
        }
    }

    /// <summary>
    /// Clicks and results share one source and level events another, so a new sound cuts off any
    /// still playing on the same source.
    /// </summary>
    void PlayActionSound(AudioClip clip)
    {
        soundGame.actionSound.clip = clip;
        soundGame.actionSound.Play();
    }
    void PlayLevelSound(AudioClip clip)
    {
        soundGame.levelSound.clip = clip;
        soundGame.levelSound.Play();
    }
}
