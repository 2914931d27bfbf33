/*
 * Builds the match scene in code once scene 1 has loaded, filling the game's components with fixed
 * inspector values. Play stores the menu's choices in a new ControllerManager, runs one engine
 * frame so that manager wakes, and then loads the scene. Build reacts to that load. It makes the
 * camera, an inactive holder for templates, the GameManager and its boss, art and sound fields,
 * one set of skill and item templates shared by all four characters, the characters themselves,
 * the HUD and the end panels. Small helpers create named, tagged objects, placeholder sprites and
 * silent clips of a set length.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: the menu's choices and the match scene (build index 1), built from the game's
/// classes with plain inspector values, as the editor's scene and prefabs would hold them. Sprites
/// and animator controllers are blank placeholders and clips are silent.
/// </summary>
public static class MatchScene
{
    /// <summary>
    /// What the menu does: a fresh ControllerManager holds the choices and wakes, then the match
    /// loads. The match starts on the next frame.
    /// </summary>
    public static void Play(int joinedPlayer, int[] controllers, int[] characters, int[] teams)
    {
        // Unsubscribing first means that calling Play more than once still leaves a single
        // subscription, so Build runs only once for each load.
        SceneManager.sceneLoaded -= Build;
        SceneManager.sceneLoaded += Build;
        ControllerManager choices = new GameObject("ControllerManager").AddComponent<ControllerManager>();
        choices.joinedPlayer = joinedPlayer;
        // CopyTo writes into the manager's four-slot arrays starting at slot 0. A source array
        // longer than four throws. A shorter one leaves the remaining slots at their defaults,
        // which are zero on this fresh component.
        controllers.CopyTo(choices.playerControllerIndex, 0);
        characters.CopyTo(choices.playerCharacterIndex, 0);
        teams.CopyTo(choices.playerTeamIndex, 0);
        // This frame runs the new manager's Awake. That sets it as the instance and marks it to
        // survive the load, so it exists before scene 1 replaces the scene.
        Engine.Frame();
        SceneManager.LoadScene(1);
    }

    static void Build(Scene scene, LoadSceneMode mode)
    {
        // sceneLoaded fires for every scene that loads, and only build index 1 is the match.
        if (scene.buildIndex != 1)
        {
            return;
        }

        // A 1920x1080 view of 19.2x10.8 world units centred on the origin: 100 pixels a unit.
        GameObject view = Make("Main Camera", null, "MainCamera");
        // With half a height of 5.4, WorldToScreenPoint maps world (0,0) to pixel (960,540) and
        // world (-9.2,-5) to pixel (40,40).
        view.AddComponent<Camera>().orthographicSize = 5.4f;
        view.transform.position = new Vector3(0f, 0f, -10f);

        // Prefabs are templates under an inactive holder: never started, updated or found.
        Transform prefabs = Make("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);

        GameManager game = Make("GameManager", null).AddComponent<GameManager>();
        game.gameObject.AddComponent<AudioSource>();
        game.limitTime = 60f;
        // Each BGM gets its own child source. A 60-second clip has 60 × 44100 = 2,646,000 samples,
        // so its length reads back as 60, the same as limitTime.
        game.regularBGM = Sound("Regular BGM", game.transform, Clip("regular", 60f));
        game.bossBGM = Sound("Boss BGM", game.transform, Clip("boss", 60f));
        game.bossEmergeSoundClip = Clip("boss emerge");
        game.bossDeathSoundClip = Clip("boss death");
        game.buttonClickSoundClip = Clip("click");
        game.endGameMusicClip = Clip("end game", 10f);
        game.pixelsParent = Make("Pixels", null).transform;
        game.pixelPrefab = Make("Pixel", prefabs);
        game.pixelPrefab.AddComponent<SpriteRenderer>().sprite = Art("pixel");

        // The arena, its detection band and the spawn area: the first three in screen pixels inside
        // the 1920x1080 grid, the spawn area in world units.
        game.startPoint = new Vector2(40f, 40f);
        // Through the camera's 100 pixels per unit, the arena corners (40,40) and (1880,1040) are
        // world (-9.2,-5) and (9.2,5). The detection band from 860 to 1060 covers world x from -1
        // to 1.
        game.endPoint = new Vector2(1880f, 1040f);
        game.detectStartPoint = new Vector2(860f, 40f);
        game.detectEndPoint = new Vector2(1060f, 1040f);
        // This lies inside the arena's world bounds of ±9.2 by ±5.
        game.spawnStartPoint = new Vector2(-8f, -4f);
        game.spawnEndPoint = new Vector2(8f, 4f);
        game.spawnInterval = new Vector2(5f, 10f);
        game.minSpawnCount = 1;
        game.maxSpawnCount = 3;
        game.bumperForce = 5f;
        // These are indexed 0 to 3. The teleport ball templates below take their colours from the
        // same indices.
        game.teamColors = new[] { new Color(0f, 0f, 1f, 1f), new Color(0f, 1f, 0f, 1f), new Color(1f, 0f, 0f, 1f), new Color(1f, 1f, 0f, 1f) };
        game.itemPrefab = ItemPrefab(prefabs);

        game.bossAreaPrefab = Make("Boss Area", prefabs);
        game.bossAreaPrefab.AddComponent<SpriteRenderer>().sprite = Art("boss area");
        game.bossEraserPrefab = EraserPrefab(prefabs);
        game.bossEraserSpawnPoints.Add(Make("Eraser Spawn 1", null).transform);
        game.bossEraserSpawnPoints.Add(Make("Eraser Spawn 2", null).transform);
        game.bossEraserSpawnPoints[0].position = new Vector3(-3f, 0f, 0f);
        // The two eraser spawns are root objects placed symmetrically at x = ±3.
        game.bossEraserSpawnPoints[1].position = new Vector3(3f, 0f, 0f);

        // The thorns are an active root object with a solid, non-trigger collider. Contact with
        // them is reported only when the host calls Engine.Touch.
        GameObject thorns = Make("Thorns", null, "Wall");
        thorns.transform.position = new Vector3(0f, -4.5f, 0f);
        thorns.AddComponent<Collider2D>();
        thorns.AddComponent<DamageObstacle>().damage = 10;

        // Characters 1 to 4 each get one placeholder sprite and one controller for each team index
        // 0 to 3, which makes sixteen of each.
        for (int i = 0; i < 4; i++)
        {
            game.characters1Sprites[i] = Art("character 1 team " + i);
            game.characters2Sprites[i] = Art("character 2 team " + i);
            game.characters3Sprites[i] = Art("character 3 team " + i);
            game.characters4Sprites[i] = Art("character 4 team " + i);
            game.characters1AnimatorControllers[i] = new RuntimeAnimatorController { name = "character 1 team " + i };
            game.characters2AnimatorControllers[i] = new RuntimeAnimatorController { name = "character 2 team " + i };
            game.characters3AnimatorControllers[i] = new RuntimeAnimatorController { name = "character 3 team " + i };
            game.characters4AnimatorControllers[i] = new RuntimeAnimatorController { name = "character 4 team " + i };
        }
        // These templates are built once and passed to all four characters, so every character
        // refers to the same objects.
        GameObject laser = LaserPrefab(prefabs);
        GameObject[] teleBalls = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            teleBalls[i] = Make("Teleport Ball " + i, prefabs);
            teleBalls[i].AddComponent<Rigidbody2D>();
            teleBalls[i].AddComponent<Collider2D>();
            // These renderers get only a colour and no sprite.
            teleBalls[i].AddComponent<SpriteRenderer>().color = game.teamColors[i];
        }
        GameObject stunEffect = Make("Stun Effect", prefabs);
        stunEffect.AddComponent<SpriteRenderer>().sprite = Art("stun effect");
        stunEffect.AddComponent<AutoDestroy>();
        GameObject iceWall = Make("Ice Wall", prefabs);
        // The ice wall is a solid collider that has a lifeTime.
        iceWall.AddComponent<IceWall>().lifeTime = 5f;
        iceWall.AddComponent<Collider2D>();
        iceWall.AddComponent<SpriteRenderer>().sprite = Art("ice wall");
        GameObject bomb = BombPrefab(prefabs);

        // The characters start at the corners (±6,±3). Player 1 is at (-6,-3) and player 2 is
        // diagonally opposite at (6,3).
        Vector3[] starts = { new Vector3(-6f, -3f, 0f), new Vector3(6f, 3f, 0f), new Vector3(-6f, 3f, 0f), new Vector3(6f, -3f, 0f) };
        for (int i = 0; i < 4; i++)
        {
            game.characters[i] = Character(i, starts[i], laser, teleBalls, stunEffect, iceWall, bomb);
        }

        Hud(game);
        Panels(game);
    }

    /// <summary>
    /// Creates one active root player tagged "Player" with its movement, skill and item scripts, a
    /// body, a collider and a source. The sprite and the bumper are child objects.
    /// </summary>
    static GameObject Character(int index, Vector3 start, GameObject laser, GameObject[] teleBalls, GameObject stunEffect, GameObject iceWall, GameObject bomb)
    {
        GameObject character = Make("Player " + (index + 1), null, "Player");
        character.transform.position = start;
        Player player = character.AddComponent<Player>();
        character.AddComponent<PlayerController>();
        PlayerSkills skills = character.AddComponent<PlayerSkills>();
        PlayerItems items = character.AddComponent<PlayerItems>();
        character.AddComponent<Rigidbody2D>();
        character.AddComponent<Collider2D>();
        character.AddComponent<AudioSource>();

        player.playerSprite = Make("Sprite", character.transform);
        // This renderer is left without a sprite.
        player.playerSprite.AddComponent<SpriteRenderer>();
        player.animator = player.playerSprite.AddComponent<Animator>();
        player.bumperObject = Make("Bumper", character.transform, "Bumper");
        // The bumper's collider is a trigger on a child object. Engine.Send hands its trigger
        // messages both to the bumper and to this character, through the Rigidbody2D found in its
        // parents.
        player.bumperObject.AddComponent<Collider2D>().isTrigger = true;

        // Each fills four entries with the same value. Health is written out directly as four
        // ints.
        player.basicHitForce = Each(3f);
        player.protectTime = 1f;
        player.health = new[] { 100, 100, 100, 100 };
        player.skillCoolDown = Each(3f);
        player.spawnTime = Each(3f);
        player.runSpeed = Each(5f);
        player.drawSpeed = Each(3f);
        player.runAcceleration = Each(20f);
        player.drawAcceleration = Each(15f);
        player.frictionLerpValue = 0.2f;
        player.paintRange = Each(6f);
        player.speedUpSoundClip = Clip("speed up");
        player.bumperSoundClip = Clip("bumper");
        player.rangeUpSoundClip = Clip("range up");
        player.hurtSoundClip = Clip("hurt");
        player.deathSoundClip = Clip("death");
        player.colldingSoundClip = Clip("colliding");
        player.skillNotReadySoundClip = Clip("skill not ready");
        player.playerStunnedSoundClip = Clip("stunned");
        player.respawnSoundClip = Clip("respawn");

        skills.dashForce = 10f;
        skills.dashForceToTarget = 5f;
        skills.laserPerfab = laser;
        skills.teleBallPerfab = teleBalls;
        skills.teleForce = 100f;
        skills.laserDelay = 0.5f;
        skills.laserExistTime = 0.5f;
        // The laser's shoot position is 0.2 units above the reference point.
        skills.lasetShootPosOffset = new Vector3(0f, 0.2f, 0f);
        skills.stunRange = 2f;
        skills.stunTime = 1.5f;
        skills.stunDelay = 0.8f;
        skills.stunDamage = 20;
        skills.stunRangeEffect = stunEffect;
        skills.dashSoundClip = Clip("dash");
        skills.stunStrikeSoundClip = Clip("stun strike");
        skills.teleportBallShootSoundClip = Clip("teleport ball shoot");
        skills.teleportBallActivateSoundClip = Clip("teleport ball activate");
        skills.laserChargingSoundClip = Clip("laser charging");
        skills.laserShootSoundClip = Clip("laser shoot");

        items.iceWall = iceWall;
        items.magneticBomb = bomb;
        items.throwBombForce = 5f;
        items.iceWallDistance = 1f;
        items.throwClip = Clip("throw");
        items.iceWallClip = Clip("ice wall");
        return character;
    }

    /// <summary>
    /// Creates the pickup template with a trigger collider. Its five icons are child objects whose
    /// sprites are named after them, and its collect sound is another template under the same
    /// holder.
    /// </summary>
    static GameObject ItemPrefab(Transform prefabs)
    {
        GameObject item = Make("Item", prefabs);
        item.AddComponent<Collider2D>().isTrigger = true;
        Item pickup = item.AddComponent<Item>();
        pickup.bumperIcon = Icon("Bumper Icon", item.transform);
        pickup.speedUpIcon = Icon("Speed Up Icon", item.transform);
        pickup.rangeUpIcon = Icon("Range Up Icon", item.transform);
        pickup.iceWallIcon = Icon("Ice Wall Icon", item.transform);
        pickup.magneticBombIcon = Icon("Magnetic Bomb Icon", item.transform);
        pickup.speedUpTime = 5f;
        pickup.speedUpAcceleration = 10f;
        pickup.speedUpDelta = 2f;
        pickup.rangeUpTime = 5f;
        pickup.rangeUpDelta = 3f;
        // The x and y of this pair are 8 and 12 seconds.
        pickup.autoDestroyInterval = new Vector2(8f, 12f);
        pickup.collectSound = SoundPrefab("Collect Sound", prefabs);
        return item;
    }

    static GameObject BombPrefab(Transform prefabs)
    {
        GameObject bomb = Make("Magnetic Bomb", prefabs);
        bomb.AddComponent<Rigidbody2D>();
        bomb.AddComponent<Collider2D>();
        // The magnetic field: a trigger child whose messages reach the bomb through its rigidbody.
        Make("Field", bomb.transform).AddComponent<Collider2D>().isTrigger = true;
        // The hum lasts 5 × 44100 = 220,500 samples, which is 5 seconds, the same as bombLife.
        bomb.AddComponent<AudioSource>().clip = Clip("magnet hum", 5f);
        MagneticBomb magnet = bomb.AddComponent<MagneticBomb>();
        magnet.bombLife = 5f;
        magnet.attractForce = 3f;
        magnet.activatedTime = 1f;
        magnet.friction = 0.05f;
        magnet.deathClip = Clip("bomb death");
        magnet.explosionSound = SoundPrefab("Explosion Sound", prefabs);
        // The bomb's hud is a sprite child of the bomb itself.
        magnet.hud = Icon("Bomb Hud", bomb.transform);
        return bomb;
    }

    static GameObject LaserPrefab(Transform prefabs)
    {
        // Both the parent and the beam are tagged "Laser". Only the beam has a collider, a
        // trigger, and a sprite.
        GameObject laser = Make("Laser", prefabs, "Laser");
        GameObject beam = Make("Beam", laser.transform, "Laser");
        beam.AddComponent<Collider2D>().isTrigger = true;
        beam.AddComponent<SpriteRenderer>().sprite = Art("laser");
        return laser;
    }

    static GameObject EraserPrefab(Transform prefabs)
    {
        GameObject eraser = Make("Boss Eraser", prefabs, "Erasers");
        eraser.AddComponent<Rigidbody2D>();
        eraser.AddComponent<Collider2D>();
        AIEraser ai = eraser.AddComponent<AIEraser>();
        // These bounds, -9 to 9 and -5 to 5, are in world units and sit just inside the arena's
        // ±9.2 by ±5.
        ai.startPoint = new Vector2(-9f, -5f);
        ai.endPoint = new Vector2(9f, 5f);
        // The eraser's animator sits on a child object and has no controller assigned.
        Make("Eraser Sprite", eraser.transform).AddComponent<Animator>();
        return eraser;
    }

    /// <summary>
    /// Each player slot gets an icon on the root canvas. Its health slider, skill slider and item
    /// image are children of that icon.
    /// </summary>
    static void Hud(GameManager game)
    {
        Transform canvas = Make("Canvas", null).transform;
        game.limitTimeSlider = Make("Time Slider", canvas).AddComponent<Slider>();
        // The order here is the ice wall sprite, then the magnetic bomb sprite.
        game.itemSprites = new[] { Art("ice wall item"), Art("magnetic bomb item") };
        for (int i = 0; i < 4; i++)
        {
            game.playerIcons[i] = Make("Player Icon " + (i + 1), canvas);
            game.playerIcons[i].AddComponent<Image>().sprite = Art("player icon " + i);
            game.playerHealthSliders[i] = Make("Health", game.playerIcons[i].transform).AddComponent<Slider>();
            game.playerSkillSliders[i] = Make("Skill", game.playerIcons[i].transform).AddComponent<Slider>();
            game.playerItemImages[i] = Make("Item", game.playerIcons[i].transform).AddComponent<Image>();
        }
    }

    /// <summary>
    /// Creates the pause, lose and win panels as root objects. Each button is a child of its panel,
    /// and the lose and win panels each also hold a text child.
    /// </summary>
    static void Panels(GameManager game)
    {
        game.pausePanel = Make("Pause Panel", null);
        game.pauseResumeButton = Button("Resume", game.pausePanel);
        game.pauseRestartButton = Button("Restart", game.pausePanel);
        game.pauseMenuButton = Button("Menu", game.pausePanel);
        game.losePanel = Make("Lose Panel", null);
        game.loseText = Make("Text", game.losePanel.transform).AddComponent<Text>();
        game.loseRestartButton = Button("Restart", game.losePanel);
        game.loseMenuButton = Button("Menu", game.losePanel);
        game.winPanel = Make("Win Panel", null);
        game.winText = Make("Text", game.winPanel.transform).AddComponent<Text>();
        game.winRestartButton = Button("Restart", game.winPanel);
        game.winMenuButton = Button("Menu", game.winPanel);
    }

    static GameObject Make(string name, Transform parent, string tag = "Untagged")
    {
        // The tag defaults to "Untagged". The object is created first, and with a null parent it
        // stays at the root.
        var made = new GameObject(name) { tag = tag };
        made.transform.parent = parent;
        return made;
    }

    static GameObject Icon(string name, Transform parent)
    {
        GameObject icon = Make(name, parent);
        icon.AddComponent<SpriteRenderer>().sprite = Art(name);
        return icon;
    }

    /// <summary>
    /// Creates a child of the panel named after the button and gives it a Button component.
    /// </summary>
    static Button Button(string name, GameObject panel) => Make(name, panel.transform).AddComponent<Button>();

    static AudioSource Sound(string name, Transform parent, AudioClip clip)
    {
        AudioSource source = Make(name, parent).AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    /// <summary>
    /// The clip is named after the object and lasts one second. The object sits under the inactive
    /// holder with a SingleAutoDestroySound time of 1, the same as the clip's length.
    /// </summary>
    static GameObject SoundPrefab(string name, Transform prefabs)
    {
        AudioSource source = Sound(name, prefabs, Clip(name));
        source.gameObject.AddComponent<SingleAutoDestroySound>().time = 1f;
        return source.gameObject;
    }

    /// <summary>
    /// The sample count is truncated to an int, and the clip is mono at 44100 Hz. The stub computes
    /// length as samples divided by frequency, so a 1-second clip gives 44100 samples and a length
    /// of 1.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// The sprite carries nothing but its name.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Returns four copies of the value.
    /// </summary>
    static float[] Each(float value) => new[] { value, value, value, value };
}
