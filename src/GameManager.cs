/*
 * Keeps score for a round in which teams paint a 384 by 216 grid of colours, where each cell
 * stands for a 5 by 5 block of screen pixels; whenever needChange is set, the grid is redrawn as
 * merged rectangles from a pool of sprite objects. Start sets up the joined characters from
 * ControllerManager, the panel buttons, the first item timer and the grid-cell bounds. Update then
 * drives the countdown, pause key, HUD icons, item drops, boss check and music fades each frame.
 * Items spawn in batches each time the ItemTimer coroutine raises canGenerateItem, and each batch
 * starts the next timer. Once enough of the counted region is painted, a single boss zone appears
 * and is checked until it is fully painted. When time runs out, CheckWin tallies team colours,
 * shows results and sets timeScale to 0, while isEnded stops all further Update work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Shared access point for other scripts; holds the first GameManager whose Start ran.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// When true, Update skips the countdown, so the timer never leads to CheckWin.
    /// </summary>
    public bool isTraining;

    public GameObject bossAreaPrefab;
    public GameObject bossEraserPrefab;

    /// <summary>
    /// Counts down in seconds in Update; Start copies the starting value into maxTime so the slider
    /// can show the remaining fraction.
    /// </summary>
    public float limitTime;
    public float winRatio = 0.97f;
    public Slider limitTimeSlider;

    /// <summary>
    /// The painted fraction of the start/end region must exceed this, not just reach it, before the
    /// boss zone is created; with 0.5 on a 54000-cell region, 27001 painted cells are needed.
    /// </summary>
    public float bossAppearRatio = 0.5f;
    public List<Transform> bossEraserSpawnPoints = new List<Transform>();

    public AudioSource regularBGM;
    public AudioSource bossBGM;

    public GameObject pixelPrefab;
    public Transform pixelsParent;

    public float iconOffset = 60f;
    public GameObject[] playerIcons = new GameObject[4];
    public Slider[] playerHealthSliders = new Slider[4];
    public Slider[] playerSkillSliders = new Slider[4];
    public Image[] playerItemImages = new Image[4];
    /// <summary>
    /// Indexed by a Player's ownedItem in IconFollow, so it needs an entry for every non-negative
    /// item value a Player can hold.
    /// </summary>
    public Sprite[] itemSprites;

    public GameObject[] characters = new GameObject[4];

    /// <summary>
    /// Index order is the team order used by the result text in CheckWin: 0 Blue, 1 Green, 2 Red, 3
    /// Yellow. Grid cells are matched against these with exact equality, so paint must use these
    /// same values to be counted.
    /// </summary>
    public Color[] teamColors = new Color[4];

    /// <summary>
    /// The four sprite arrays match character types 0 to 3 in order; within each array, the entry
    /// is chosen by team index.
    /// </summary>
    public Sprite[] characters1Sprites = new Sprite[4];
    public Sprite[] characters2Sprites = new Sprite[4];
    public Sprite[] characters3Sprites = new Sprite[4];
    public Sprite[] characters4Sprites = new Sprite[4];

    /// <summary>
    /// Same layout as the sprite arrays: the array is picked by character type, the entry by team
    /// index.
    /// </summary>
    public RuntimeAnimatorController[] characters1AnimatorControllers = new RuntimeAnimatorController[4];
    public RuntimeAnimatorController[] characters2AnimatorControllers = new RuntimeAnimatorController[4];
    public RuntimeAnimatorController[] characters3AnimatorControllers = new RuntimeAnimatorController[4];
    public RuntimeAnimatorController[] characters4AnimatorControllers = new RuntimeAnimatorController[4];

    [HideInInspector]
    public Color[,] colorList = new Color[384, 216];
    /// <summary>
    /// Scratch marks for GeneratePixels2 recording which cells already belong to an emitted
    /// rectangle; cleared at the start of each rebuild.
    /// </summary>
    bool[,] isColored = new bool[384, 216];
    /// <summary>
    /// Pool of block objects; rebuilds reuse them in order, instantiate only when more blocks are
    /// needed than exist, and leave the surplus inactive.
    /// </summary>
    List<GameObject> unitList = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> itemList = new List<GameObject>();
    Color[] playerColors = new Color[4];

    /// <summary>
    /// Erasers spawned with the boss zone, all told to die once the zone is filled.
    /// </summary>
    List<GameObject> bossErasers = new List<GameObject>();

    public GameObject itemPrefab;
    /// <summary>
    /// Batch size is drawn from minSpawnCount to maxSpawnCount inclusive.
    /// </summary>
    public int minSpawnCount;
    public int maxSpawnCount;
    /// <summary>
    /// x and y are the lower and upper bounds, in seconds, of the random wait between item batches.
    /// </summary>
    public Vector2 spawnInterval;
    /// <summary>
    /// Corners of the world-space rectangle from which item positions are drawn.
    /// </summary>
    public Vector2 spawnStartPoint;
    public Vector2 spawnEndPoint;



    /// <summary>
    /// Entered in screen pixels and divided by 5 in Start, so from then on these hold grid cells;
    /// the start/end pair bounds the region counted for the boss trigger and the win, with the end
    /// excluded.
    /// </summary>
    public Vector2 startPoint;
    public Vector2 endPoint;
    /// <summary>
    /// Also converted to cells in Start; GenerateBossArea places the zone left of detectStartPoint
    /// or right of detectEndPoint on x, never between them.
    /// </summary>
    public Vector2 detectStartPoint;
    public Vector2 detectEndPoint;

    public float bumperForce;

    public GameObject pausePanel;
    public Button pauseResumeButton;
    public Button pauseRestartButton;
    public Button pauseMenuButton;

    public GameObject losePanel;
    public Text loseText;
    public Button loseRestartButton;
    public Button loseMenuButton;

    public GameObject winPanel;
    public Text winText;
    public Button winRestartButton;
    public Button winMenuButton;

    [HideInInspector]
    public bool isPaused;
    [HideInInspector]
    public bool isEnded;

    [HideInInspector]
    public bool needChange;

    /// <summary>
    /// Number of pooled blocks used in the current rebuild; reset to 0 at the start of each
    /// rebuild.
    /// </summary>
    int pixelIndex;
    bool canGenerateItem;
    /// <summary>
    /// Starting limitTime, used as the denominator of the time slider.
    /// </summary>
    float maxTime;

    /// <summary>
    /// Boss zone bounds in grid cells, inclusive: [0] min x, [1] max x, [2] min y, [3] max y.
    /// </summary>
    int[] bossAreaPoints = new int[4];
    GameObject bossArea;
    /// <summary>
    /// Set after the first zone is created and never cleared, so at most one boss zone appears per
    /// round.
    /// </summary>
    bool isBossAppeared;

    /// <summary>
    /// Targets for the volume fades in Update: true fades the track toward 1, false toward 0.
    /// </summary>
    bool isPlayRegular;
    bool isPlayBoss;

    public AudioClip bossEmergeSoundClip;
    public AudioClip bossDeathSoundClip;
    public AudioClip buttonClickSoundClip;
    public AudioClip endGameMusicClip;
    /// <summary>
    /// Shared by the boss sounds and button clicks, so each new sound replaces whichever clip was
    /// playing on it.
    /// </summary>
    AudioSource audioSource;

    void Start()
    {
        // The first manager becomes the shared instance; a later duplicate destroys its own
        // object.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Sets every cell to transparent black, the unpainted state that all counting code checks
        // for.
        for (int i = 0; i < 384; i++)
        {
            for (int j = 0; j < 216; j++)
            {
                colorList[i, j] = new Color(0f, 0f, 0f, 0f);
                isColored[i, j] = false;
            }
        }

        // Moves the block container 1 unit further along z.
        pixelsParent.position += new Vector3(0, 0, 1f);

        // All four slots are hidden first, then the first joinedPlayer slots are turned on, so
        // slot order follows join order.
        for (int i = 0; i < 4; i++)
        {
            characters[i].SetActive(false);
        }
        for (int i = 0; i < ControllerManager.instance.joinedPlayer; i++)
        {
            characters[i].SetActive(true);
            // Controller, player slot, character type and team all come from ControllerManager's
            // per-player arrays at the same index i.
            characters[i].GetComponent<PlayerController>().controllerIndex = ControllerManager.instance.playerControllerIndex[i];
            characters[i].GetComponent<PlayerController>().playerIndex = i;
            characters[i].GetComponent<Player>().characterType = ControllerManager.instance.playerCharacterIndex[i];
            // playerColor and playerColorIndex both come from the team index, so players on one
            // team paint with the same teamColors entry.
            characters[i].GetComponent<Player>().playerColor = teamColors[ControllerManager.instance.playerTeamIndex[i]];
            characters[i].GetComponent<Player>().playerColorIndex = ControllerManager.instance.playerTeamIndex[i];

            // Character type picks the sprite and animator arrays and team index picks the entry
            // within them; a type outside 0 to 3 keeps the prefab's own look.
            if (ControllerManager.instance.playerCharacterIndex[i] == 0)
            {
                characters[i].GetComponent<Player>().playerSprite.GetComponent<SpriteRenderer>().sprite
                    = characters1Sprites[ControllerManager.instance.playerTeamIndex[i]];
                characters[i].GetComponent<Player>().playerSprite.GetComponent<Animator>().runtimeAnimatorController
                    = characters1AnimatorControllers[ControllerManager.instance.playerTeamIndex[i]];
            }
            else if (ControllerManager.instance.playerCharacterIndex[i] == 1)
            {
                characters[i].GetComponent<Player>().playerSprite.GetComponent<SpriteRenderer>().sprite
                    = characters2Sprites[ControllerManager.instance.playerTeamIndex[i]];
                characters[i].GetComponent<Player>().playerSprite.GetComponent<Animator>().runtimeAnimatorController
                    = characters2AnimatorControllers[ControllerManager.instance.playerTeamIndex[i]];
            }
            else if (ControllerManager.instance.playerCharacterIndex[i] == 2)
            {
                characters[i].GetComponent<Player>().playerSprite.GetComponent<SpriteRenderer>().sprite
                    = characters3Sprites[ControllerManager.instance.playerTeamIndex[i]];
                characters[i].GetComponent<Player>().playerSprite.GetComponent<Animator>().runtimeAnimatorController
                    = characters3AnimatorControllers[ControllerManager.instance.playerTeamIndex[i]];
            }
            else if (ControllerManager.instance.playerCharacterIndex[i] == 3)
            {
                characters[i].GetComponent<Player>().playerSprite.GetComponent<SpriteRenderer>().sprite
                    = characters4Sprites[ControllerManager.instance.playerTeamIndex[i]];
                characters[i].GetComponent<Player>().playerSprite.GetComponent<Animator>().runtimeAnimatorController
                    = characters4AnimatorControllers[ControllerManager.instance.playerTeamIndex[i]];
            }
        }

        // The Resume button and the Escape key both call PauseGame, which toggles, so Resume
        // unpauses when pressed while paused.
        pauseResumeButton.onClick.AddListener(PauseGame);
        pauseRestartButton.onClick.AddListener(Restart);
        pauseMenuButton.onClick.AddListener(BackToMenu);
        loseRestartButton.onClick.AddListener(Restart);
        loseMenuButton.onClick.AddListener(BackToMenu);
        winRestartButton.onClick.AddListener(Restart);
        winMenuButton.onClick.AddListener(BackToMenu);

        pausePanel.SetActive(false);
        losePanel.SetActive(false);
        winPanel.SetActive(false);

        isPaused = false;
        isEnded = false;

        // No items appear until the first random delay has elapsed.
        canGenerateItem = false;
        StartCoroutine(ItemTimer(UnityEngine.Random.Range(spawnInterval.x, spawnInterval.y)));

        maxTime = limitTime;
        pixelIndex = 0;
        needChange = false;

        // Converts the four bounds from screen pixels to grid cells; for example, a startPoint of
        // (100, 50) becomes cell (20, 10).
        startPoint = new Vector2(startPoint.x / 5f, startPoint.y / 5f);
        endPoint = new Vector2(endPoint.x / 5f, endPoint.y / 5f);
        detectStartPoint = new Vector2(detectStartPoint.x / 5f, detectStartPoint.y / 5f);
        detectEndPoint = new Vector2(detectEndPoint.x / 5f, detectEndPoint.y / 5f);

        isBossAppeared = false;

        audioSource = GetComponent<AudioSource>();
        // Starts the regular track at volume 0; the fade in Update raises it.
        PlayRegularBGM();
    }

    void Update()
    {
        // After a win or loss nothing below runs, including the Escape pause toggle and the music
        // fades.
        if(isEnded)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PauseGame();
        }

        if (!isTraining)
        {
            // Time.deltaTime is 0 while timeScale is 0, so the countdown halts during pause.
            limitTime -= Time.deltaTime;
            limitTimeSlider.value = limitTime / maxTime;
            // Clamped to 0 before CheckWin; CheckWin sets isEnded, so this branch fires once.
            if (limitTime < 0)
            {
                limitTime = 0;
                CheckWin();
            }
        }

        // Runs even while paused, since Update keeps running when timeScale is 0.
        IconFollow();

        if(needChange)
        {
            GeneratePixels2();
        }


        GenerateItem();
        // Scans the whole start/end region every frame, even after the boss has appeared, but only
        // acts the first time.
        CheckTriggerBossBattle();
        // isBossAppeared is tested first because bossArea is null until the zone is created.
        if (isBossAppeared && bossArea.activeSelf)
        {
            CheckBossArea();
        }

        // Lerp with t of 0.01 moves the volume 1% of the remaining gap per frame. From 0, it
        // reaches 0.01 after one frame and about 0.5 after 69 frames, so fade speed depends on
        // frame rate.
        if (isPlayRegular)
        {
            regularBGM.volume = Mathf.Lerp(regularBGM.volume, 1f, 0.01f);
        }
        else
        {
            regularBGM.volume = Mathf.Lerp(regularBGM.volume, 0f, 0.01f);
        }

        if (isPlayBoss)
        {
            bossBGM.volume = Mathf.Lerp(bossBGM.volume, 1f, 0.01f);
        }
        else
        {
            bossBGM.volume = Mathf.Lerp(bossBGM.volume, 0f, 0.01f);
        }
    }

    /// <summary>
    /// Rebuilds the blocks one row at a time, merging each horizontal run of identically coloured
    /// painted cells into one block one cell high. For a run at x 10 to 13, width is 4 and midpoint
    /// is 11.5, so the block centre lands at screen x 11.5*5+2.5 = 60, the middle of pixels 50 to
    /// 70.
    /// </summary>
    void GeneratePixels()
    {
        for (int i = 0; i < unitList.Count; i++)
        {
            unitList[i].SetActive(false);
        }

        pixelIndex = 0;

        for (int i = 0; i < 216; i++)
        {
            for (int j = 0; j < 384; j++)
            {
                if (colorList[j, i].a > 0)
                {
                    int end = j;
                    // Scans right until the colour changes; a run that reaches the last column
                    // ends at 383.
                    for (int k = j + 1; k < 384; k++)
                    {
                        if (!colorList[k, i].Equals(colorList[j, i]))
                        {
                            end = k - 1;
                            break;
                        }
                        else
                        {
                            end = k;
                        }
                    }
                    float midPoint = (end + j) / 2f;

                    int width = end - j + 1;
                    Vector3 blockScale = new Vector3(width, 1, 1);
                    // The z of 1 is the distance in front of the camera that ScreenToWorldPoint
                    // uses.
                    Vector3 blockPos = new Vector3(midPoint * 5f + 2.5f, i * 5 + 2.5f, 1f);

                    // Grows the pool only when every existing block is already in use in this
                    // rebuild.
                    if (pixelIndex >= unitList.Count)
                    {
                        unitList.Add(
                            Instantiate(pixelPrefab, transform.position, transform.rotation, pixelsParent));
                    }

                    unitList[pixelIndex].SetActive(true);
                    unitList[pixelIndex].transform.localScale = blockScale;
                    unitList[pixelIndex].transform.position = Camera.main.ScreenToWorldPoint(blockPos);
                    unitList[pixelIndex].GetComponent<SpriteRenderer>().color = colorList[j, i];
                    pixelIndex++;

                    // Jumps past the merged run; the loop's increment then moves to the first cell
                    // after it.
                    j = end;
                }
            }
        }
    }

    /// <summary>
    /// Greedy rectangle cover. Scanning y ascending and x left to right, each painted, uncovered
    /// cell starts a rectangle that grows right along its row, then grows row by row while the
    /// whole span matches and is uncovered. For example, red cells at x 4 to 6 on rows 0 and 1 give
    /// rowEnd 6 and columnEnd 1: one block of scale (3, 2) centred at screen (27.5, 5).
    /// </summary>
    void GeneratePixels2()
    {
        // Coverage must be reset here, or cells covered in the previous rebuild would never start
        // or join a rectangle.
        for (int i = 0; i < 384; i++)
        {
            for (int j = 0; j < 216; j++)
            {
                isColored[i, j] = false;
            }
        }

        for (int i = 0; i < unitList.Count; i++)
        {
            unitList[i].SetActive(false);
        }

        pixelIndex = 0;

        for (int i = 0; i < 216; i++)
        {
            for (int j = 0; j < 384; j++)
            {
                if (colorList[j, i].a > 0 && !isColored[j, i])
                {
                    int rowEnd = j;
                    for (int k = j + 1; k < 384; k++)
                    {
                        // Stops at a different colour or at a cell already inside an earlier
                        // rectangle, so rectangles never overlap.
                        if (!colorList[k, i].Equals(colorList[j, i]) || isColored[k, i])
                        {
                            rowEnd = k - 1;
                            break;
                        }
                        else
                        {
                            rowEnd = k;
                        }
                    }

                    int columnEnd = i;
                    // A row joins only if every cell from j to rowEnd matches; the first mismatch
                    // ends growth and leaves columnEnd at the previous row.
                    for (int k = i + 1; k < 216; k++)
                    {
                        bool hasNot = false;
                        for (int l = j; l <= rowEnd; l++)
                        {
                            if (!colorList[l, k].Equals(colorList[j, i]) || isColored[l, k])
                            {
                                columnEnd = k - 1;
                                hasNot = true;
                                break;
                            }
                            else
                            {
                                columnEnd = k;
                            }
                        }
                        if (hasNot) break;
                    }

                    // Marks the whole rectangle, so the outer scan skips the cells inside it
                    // later.
                    for (int l = j; l <= rowEnd; l++)
                    {
                        for (int k = i; k <= columnEnd; k++)
                        {
                            isColored[l, k] = true;
                        }
                    }

                    float midX = (rowEnd + j) / 2f;
                    float midY = (columnEnd + i) / 2f;

                    int width = rowEnd - j + 1;
                    int height = columnEnd - i + 1;
                    Vector3 blockScale = new Vector3(width, height, 1);
                    Vector3 blockPos = new Vector3(midX * 5f + 2.5f, midY * 5f + 2.5f, 1f);

                    if (pixelIndex >= unitList.Count)
                    {
                        unitList.Add(
                            Instantiate(pixelPrefab, transform.position, transform.rotation, pixelsParent));
                    }

                    unitList[pixelIndex].SetActive(true);
                    unitList[pixelIndex].transform.localScale = blockScale;
                    unitList[pixelIndex].transform.position = Camera.main.ScreenToWorldPoint(blockPos);
                    unitList[pixelIndex].GetComponent<SpriteRenderer>().color = colorList[j, i];
                    pixelIndex++;

                    // Skips the rest of this span; the rows above it were marked in isColored and
                    // are skipped when reached.
                    j = rowEnd;
                }
            }
        }
    }

    /// <summary>
    /// Hides all icons each frame. Then, for each active character, it shows or hides the icon and
    /// bars by death state, places the icon iconOffset pixels above the character on screen, and
    /// updates bar values and the held-item image. Inactive slots keep their icons hidden; their
    /// bars and item images are not touched here.
    /// </summary>
    void IconFollow()
    {
        for (int i = 0; i < 4; i++)
        {
            playerIcons[i].SetActive(false);
        }
        for (int i = 0; i < 4; i++)
        {
            if (characters[i].activeSelf)
            {
                if (characters[i].GetComponent<Player>().isDead)
                {
                    // HUD arrays are indexed by the character's playerIndex, which Start sets
                    // equal to its slot.
                    playerIcons[characters[i].GetComponent<PlayerController>().playerIndex].SetActive(false);
                    playerHealthSliders[characters[i].GetComponent<PlayerController>().playerIndex].gameObject.SetActive(false);
                    playerSkillSliders[characters[i].GetComponent<PlayerController>().playerIndex].gameObject.SetActive(false);
                }
                else
                {
                    playerIcons[characters[i].GetComponent<PlayerController>().playerIndex].SetActive(true);
                    playerHealthSliders[characters[i].GetComponent<PlayerController>().playerIndex].gameObject.SetActive(true);
                    playerSkillSliders[characters[i].GetComponent<PlayerController>().playerIndex].gameObject.SetActive(true);
                }
                playerIcons[characters[i].GetComponent<PlayerController>().playerIndex].transform.position =
                        Camera.main.WorldToScreenPoint(characters[i].transform.position) + new Vector3(0, iconOffset);
                // The float cast keeps the ratio fractional; for example, 30 of a maximum of 40
                // gives 0.75. The maximum is looked up by character type.
                playerHealthSliders[characters[i].GetComponent<PlayerController>().playerIndex].value = 
                    (float)characters[i].GetComponent<Player>().currentHealth / characters[i].GetComponent<Player>().health[characters[i].GetComponent<Player>().characterType];

                playerSkillSliders[characters[i].GetComponent<PlayerController>().playerIndex].value =
                    characters[i].GetComponent<Player>().currentCoolDown / characters[i].GetComponent<Player>().skillCoolDown[characters[i].GetComponent<Player>().characterType];

                // A negative ownedItem means no item and hides the image.
                if(characters[i].GetComponent<Player>().ownedItem >= 0)
                {
                    playerItemImages[characters[i].GetComponent<PlayerController>().playerIndex].gameObject.SetActive(true);
                    playerItemImages[characters[i].GetComponent<PlayerController>().playerIndex].sprite = itemSprites[characters[i].GetComponent<Player>().ownedItem];
                }
                else
                {
                    playerItemImages[characters[i].GetComponent<PlayerController>().playerIndex].gameObject.SetActive(false);
                }
            }
        }
    }

    void GenerateItem()
    {
        if(!canGenerateItem)
        {
            return;
        }

        // The integer Range excludes its upper bound, hence the +1: a min of 2 and a max of 4 give
        // 2, 3 or 4 items.
        int spawnCount = UnityEngine.Random.Range(minSpawnCount, maxSpawnCount + 1);
        for (int i = 0; i < spawnCount; i++)
        {
            Vector3 pos = new Vector3(UnityEngine.Random.Range(spawnStartPoint.x, spawnEndPoint.x),
                UnityEngine.Random.Range(spawnStartPoint.y, spawnEndPoint.y), 0);
            // Redraws the position until it is at least 0.7 world units from every live item.
            while(CheckOverlap(pos))
            {
                pos = new Vector3(UnityEngine.Random.Range(spawnStartPoint.x, spawnEndPoint.x),
                UnityEngine.Random.Range(spawnStartPoint.y, spawnEndPoint.y), 0);
            }

            // Gives 0 to 4 inclusive, one value for each item type in the switch.
            int type = UnityEngine.Random.Range(0, 5);
            GameObject item = Instantiate(itemPrefab, pos, transform.rotation);
            switch(type)
            {
                case 0:
                    item.GetComponent<Item>().itemType = ItemType.Bumper;
                    break;
                case 1:
                    item.GetComponent<Item>().itemType = ItemType.SpeedUp;
                    break;
                case 2:
                    item.GetComponent<Item>().itemType = ItemType.RangeUp;
                    break;
                case 3:
                    item.GetComponent<Item>().itemType = ItemType.IceWall;
                    break;
                case 4:
                    item.GetComponent<Item>().itemType = ItemType.MagneticBomb;
                    break;
            }

            itemList.Add(item);
        }

        // Clearing the flag and starting a fresh random timer makes batches arrive once per
        // interval instead of every frame.
        canGenerateItem = false;
        StartCoroutine(ItemTimer(UnityEngine.Random.Range(spawnInterval.x, spawnInterval.y)));
    }

    /// <summary>
    /// Picks the lower left corner, in screen pixels, of a 200-pixel square on the left or right
    /// side of the detect band. It places the zone object there, clears the zone's cells, spawns
    /// erasers and switches the music. The caller sets isBossAppeared afterwards.
    /// </summary>
    void GenerateBossArea()
    {
        audioSource.clip = bossEmergeSoundClip;
        audioSource.Play();

        Vector3 pos;
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            // The cell bounds are turned back into pixels with *5. The left choice keeps x between
            // 200 pixels past the region start and 500 before detectStartPoint; both choices keep
            // y from 200 pixels above the bottom to 500 below the top.
            pos = new Vector3(UnityEngine.Random.Range((startPoint.x * 5f) + 200, (detectStartPoint.x * 5) - 500),
                UnityEngine.Random.Range((startPoint.y * 5f) + 200, (endPoint.y * 5) - 500), 0);
        }
        else
        {
            pos = new Vector3(UnityEngine.Random.Range((detectEndPoint.x * 5f) + 300, (endPoint.x * 5) - 500),
                UnityEngine.Random.Range((startPoint.y * 5f) + 200, (endPoint.y * 5) - 500), 0);
        }

        // Adding 100 pixels right and up puts the object at the middle of the 200 by 200 square
        // whose corner is pos; it is then moved 20 units along z.
        Vector3 boxPos = Camera.main.ScreenToWorldPoint(pos + new Vector3(100f, 100f, 0f));
        boxPos = boxPos + new Vector3(0, 0, 20f);
        bossArea = Instantiate(bossAreaPrefab, boxPos, transform.rotation);
        // (int)pos.x truncates before dividing by 5. For example, pos.x 603.7 gives 603/5 = 120,
        // so the zone spans cells 121 to 159 (39 cells), covering pixels 605 to 800.
        bossAreaPoints[0] = (int)pos.x / 5 + 1;
        bossAreaPoints[1] = (int)pos.x / 5 + 39;
        bossAreaPoints[2] = (int)pos.y / 5 + 1;
        bossAreaPoints[3] = (int)pos.y / 5 + 39;

        // Wipes the paint inside the zone, so it starts empty and must be fully repainted.
        for(int i = bossAreaPoints[0]; i <= bossAreaPoints[1]; i++)
        {
            for(int j = bossAreaPoints[2]; j <= bossAreaPoints[3]; j++)
            {
                colorList[i,j] = new Color(0f, 0f, 0f, 0f);
                isColored[i,j] = false;
            }
        }

        // One eraser per spawn point, kept in bossErasers so they can be killed when the zone is
        // filled.
        foreach(Transform point in bossEraserSpawnPoints)
        {
            GameObject eraser = Instantiate(bossEraserPrefab, point.transform.position, transform.rotation);
            bossErasers.Add(eraser);
        }

        // Both flags flip, so Update fades the regular track out while the boss track fades in
        // from 0.
        EndRegularBGM();
        PlayBossBGM();
    }

    /// <summary>
    /// The zone stays alive while any of its cells is unpainted. Once all 39 by 39 = 1521 cells are
    /// painted, the team colour with the most cells earns the reward. Cells whose colour matches no
    /// teamColors entry count for no team.
    /// </summary>
    void CheckBossArea()
    {
        bool keepAlive = true;
        int[] colorCount = new int[4];
        for (int i = bossAreaPoints[0]; i <= bossAreaPoints[1]; i++)
        {
            for (int j = bossAreaPoints[2]; j <= bossAreaPoints[3]; j++)
            {
                if(colorList[i,j].a == 0)
                {
                    keepAlive = false;
                }
                else
                {
                    for(int k = 0; k < 4; k++)
                    {
                        if(colorList[i, j].Equals(teamColors[k]))
                        {
                            colorCount[k]++;
                        }
                    }
                }
            }
        }

        if(keepAlive)
        {
            audioSource.clip = bossDeathSoundClip;
            audioSource.Play();

            int maxColorIndex = 0;
            // The strict > sends ties to the lowest team index; if no cell matches any team, team
            // 0 wins.
            for(int i = 1; i < 4; i++)
            {
                if(colorCount[i] > colorCount[maxColorIndex])
                {
                    maxColorIndex = i;
                }
            }

            // Every active character on the winning team gets speed, range and a bumper.
            for(int i = 0; i < 4; i++)
            {
                if(characters[i].GetComponent<Player>().playerColorIndex == maxColorIndex &&
                    characters[i].activeSelf)
                {
                    characters[i].GetComponent<Player>().SpeedUp(5f, 2.5f, 20f);
                    characters[i].GetComponent<Player>().RangeUp(5f, 5f);
                    characters[i].GetComponent<Player>().GetBumper();
                }
            }

            bossArea.SetActive(false);

            // After the boss dies its zone is cleared again. isBossAppeared stays true, so no new
            // boss spawns, and the hidden zone is no longer checked.
            for (int i = bossAreaPoints[0]; i <= bossAreaPoints[1]; i++)
            {
                for (int j = bossAreaPoints[2]; j <= bossAreaPoints[3]; j++)
                {
                    colorList[i, j] = new Color(0f, 0f, 0f, 0f);
                }
            }

            foreach(GameObject eraser in bossErasers)
            {
                eraser.GetComponent<AIEraser>().Die();
            }

            // Fades the boss track out and restarts the regular track from volume 0.
            EndBossBGM();
            PlayRegularBGM();
        }
    }

    /// <summary>
    /// Tests a screen-pixel position against the zone plus a 2-cell margin.
    /// </summary>
    bool IsInBossArea(Vector3 pos)
    {
        // The x and y of each Vector3 hold the low and high pixel bounds; with zone cells 121 to
        // 159, the x range is 595 to 805.
        Vector3 xBounds = new Vector3((bossAreaPoints[0] - 2) * 5, (bossAreaPoints[1] + 2) * 5);
        Vector3 yBounds = new Vector3((bossAreaPoints[2] - 2) * 5, (bossAreaPoints[3] + 2) * 5);
        if (pos.x <= xBounds.y && pos.x >= xBounds.x &&
            pos.y >= yBounds.x && pos.y <= yBounds.y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the delay halts while paused.
    /// </summary>
    IEnumerator ItemTimer(float time)
    {
        yield return new WaitForSeconds(time);
        canGenerateItem = true;
    }

    /// <summary>
    /// Null entries are skipped.
    /// </summary>
    bool CheckOverlap(Vector3 pos)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i] == null)
            {
                continue;
            }
            if (Vector3.Distance(itemList[i].transform.position, pos) < 0.7f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The click sound plays before the isEnded check, so it is heard even when the toggle is
    /// ignored. Pausing works by setting the global timeScale to 0.
    /// </summary>
    public void PauseGame()
    {
        PlayButtonClickSound();

        if(isEnded)
        {
            return;
        }

        if(isPaused)
        {
            Time.timeScale = 1f;
            isPaused = false;
            pausePanel.SetActive(false);
        }
        else
        {
            Time.timeScale = 0f;
            isPaused = true;
            pausePanel.SetActive(true);
        }
    }

    /// <summary>
    /// timeScale is global and survives scene loads, so it is reset to 1 first; otherwise a restart
    /// from the pause or win screen would start frozen.
    /// </summary>
    void Restart()
    {
        PlayButtonClickSound();
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Resets timeScale as Restart does, then destroys the ControllerManager object and loads build
    /// index 0.
    /// </summary>
    void BackToMenu()
    {
        PlayButtonClickSound();
        Time.timeScale = 1f;
        Destroy(ControllerManager.instance.gameObject);
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Counts painted cells in the half-open region from startPoint to endPoint and creates the
    /// zone the first time the painted fraction exceeds bossAppearRatio. If the region is empty,
    /// 0/0 is NaN, the comparison is false, and no boss appears.
    /// </summary>
    void CheckTriggerBossBattle()
    {
        int total = 0;
        int paintedCount = 0;
        for (int i = (int)startPoint.x; i < (int)endPoint.x; i++)
        {
            for (int j = (int)startPoint.y; j < (int)endPoint.y; j++)
            {
                if(colorList[i,j].a != 0)
                {
                    paintedCount++;
                }
                total++;
            }
        }

        if((float)paintedCount / total > bossAppearRatio && !isBossAppeared)
        {
            GenerateBossArea();
            isBossAppeared = true;
        }
    }

    /// <summary>
    /// Tallies each team's cells in the start/end region, picks the largest (ties go to the lower
    /// index), and lists a percentage for each team with at least one active character. Percentages
    /// are of painted cells, not of the whole region.
    /// </summary>
    void CheckWin()
    {
        int[] colorCount = new int[4];
        bool[] participants = new bool[4];
        int total = 0;
        int paintedCount = 0;
        for (int i = (int)startPoint.x; i < (int)endPoint.x; i++)
        {
            for (int j = (int)startPoint.y; j < (int)endPoint.y; j++)
            {
                if (colorList[i, j].a != 0)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        if (colorList[i, j].Equals(teamColors[k]))
                        {
                            colorCount[k]++;
                        }
                    }
                    paintedCount++;
                }
                total++;
            }
        }

        int maxCount = colorCount[0];
        int maxIndex = 0;
        for(int i = 1; i < 4; i++)
        {
            if(colorCount[i] > maxCount)
            {
                maxCount = colorCount[i];
                maxIndex = i;
            }
        }

        // A team counts as taking part if any active character's playerColor equals its teamColors
        // entry; only those teams get a result line.
        for(int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (characters[j].GetComponent<Player>().playerColor == teamColors[i] &&
                    characters[j].activeSelf)
                {
                    participants[i] = true;
                    break;
                }
            }
        }

        winPanel.SetActive(true);
        if(maxIndex == 0)
        {
            winText.text = "Team Blue Win!\n\n";
        }
        else if(maxIndex == 1)
        {
            winText.text = "Team Green Win!\n\n";
        }
        else if(maxIndex == 2)
        {
            winText.text = "Team Red Win!\n\n";
        }
        else if(maxIndex == 3)
        {
            winText.text = "Team Yellow Win!\n\n";
        }
        for (int i = 0; i < 4; i++)
        {
            if (participants[i])
            {
                // Rounds to two decimals: 0.123456 becomes 1234.56, rounds to 1235, and becomes
                // 12.35. If nothing is painted, paintedCount is 0 and this gives NaN.
                float percent = (float)colorCount[i] / paintedCount;
                percent = Mathf.Round(percent * 10000f);
                percent /= 100f;


                if (i == 0)
                {
                    winText.text += "Team Blue: " + percent.ToString() + "%\n";
                }
                else if (i == 1)
                {
                    winText.text += "Team Green: " + percent.ToString() + "%\n";
                }
                else if (i == 2)
                {
                    winText.text += "Team Red: " + percent.ToString() + "%\n";
                }
                else if (i == 3)
                {
                    winText.text += "Team Yellow: " + percent.ToString() + "%\n";
                }
            }
        }

        isEnded = true;

        // Update returns early once isEnded is set, so the fades stop. If the boss track was up,
        // volumes are set directly so the end music on regularBGM can be heard.
        if(isPlayBoss)
        {
            isPlayBoss = false;
            isPlayRegular = true;
            regularBGM.volume = 1f;
            bossBGM.volume = 0f;
        }

        // Stops every active AudioSource in the scene, this object's included, before regularBGM
        // is reused for the end music.
        AudioSource[] audios = FindObjectsOfType<AudioSource>();
        foreach(AudioSource audio in audios)
        {
            audio.Stop();
        }
        regularBGM.clip = endGameMusicClip;
        regularBGM.Play();

        // Freezes the round; the win panel buttons reset timeScale before loading.
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Sets isEnded so Update stops, and shows the lose panel; unlike CheckWin, it leaves timeScale
    /// and audio as they are.
    /// </summary>
    public void Lose()
    {
        isEnded = true;

        losePanel.SetActive(true);
        loseText.text = "All Player Lose!";
    }

    /// <summary>
    /// Restarts the track from its beginning at volume 0; the fade in Update brings it up.
    /// </summary>
    void PlayRegularBGM()
    {
        regularBGM.Stop();
        regularBGM.Play();

        isPlayRegular = true;
        regularBGM.volume = 0f;
    }

    /// <summary>
    /// Only clears the flag; the track keeps playing while Update fades it toward 0.
    /// </summary>
    void EndRegularBGM()
    {
        isPlayRegular = false;
    }

    void PlayBossBGM()
    {
        bossBGM.Stop();
        bossBGM.Play();

        isPlayBoss = true;
        bossBGM.volume = 0f;
    }

    void EndBossBGM()
    {
        isPlayBoss = false;
    }

    void PlayButtonClickSound()
    {
        audioSource.clip = buttonClickSoundClip;
        audioSource.Play();
    }
}
