// Stand-in for the Unity project's theory scenes (TheoryMap, TestTheoryMap, Levels, Level0..2), the
// prefabs their map places, and the theory and result pop-ups, built in code.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Builds the theory scenes, the map objects they place and their pop-ups. Map is the shared
/// builder: it adds the managers, and a MapGeneration set up by seed, size and obstacle frequency
/// with prefabs loaded by name through Resources. It also adds a player constrained to the ground
/// plane, a HUD canvas, a top-down camera, effects and weather, and returns the canvas so callers
/// can add buttons. TheoryMap and TestTheoryMap use the defaults, while Level(i) returns an action
/// that builds a seeded map growing with i. The prefab builders create objects named like the ones
/// Prefab loads, and every pop-up root comes from PopUp.
/// </summary>
public static class TheoryScenes
{
    /// <summary>
    /// Levels creates this many level buttons.
    /// </summary>
    public const int LevelCount = 3;

    /// <summary>
    /// The asset is loaded from Resources by name and cast to GameObject.
    /// </summary>
    static GameObject Prefab(string name) => (GameObject)Resources.Load(name);

    static GameObject Body(string name, Vector3 position, Vector3 scale, bool trigger = false, string tag = null)
    {
        // Unlike the UI helpers, this sets the world position and scale directly, because the
        // object has no parent.
        GameObject go = Obj(name, null, typeof(MeshRenderer));
        go.transform.position = position;
        go.transform.localScale = scale;
        // Bodies are solid unless trigger is true, as it is for the disk and energy pickups.
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        if (tag != null)
            go.tag = tag;
        return go;
    }

    static Rigidbody Rb(GameObject go, bool gravity)
    {
        Rigidbody rb = go.AddComponent<Rigidbody>();
        // Only the cannon ball passes true. The player and the projectile are built without
        // gravity.
        rb.useGravity = gravity;
        return rb;
    }

    // The top-down map: managers, generator, player, HUD, camera, effects and weather.
    static Transform Map(string seed = "", int size = 40, int obstacles = 10)
    {
        Obj("TheoryManager").AddComponent<TheoryManager>();
        Obj("LevelManager").AddComponent<LevelManager>();
        MapGeneration gen = Obj("MapGeneration").AddComponent<MapGeneration>();
        // The map is square, since width and height both take size. The defaults are an empty
        // seed, a 40 by 40 map and an obstacle frequency of 10.
        gen.seed = seed;
        gen.width = gen.height = size;
        gen.obstacleFrequency = obstacles;
        gen.groundPrefab = Prefab("Ground");
        gen.wallPrefab = Prefab("Wall");
        gen.obstaclePrefab = Prefab("Tree");
        gen.diskPrefab = Prefab("Disk");
        gen.enemyPrefab = Prefab("Enemy");
        gen.energyPrefab = Prefab("Energy");

        // The player is a one-unit cube whose centre is 0.5 up, so it rests on y = 0, and it
        // carries the "Player" tag.
        GameObject playerObject = Body("Player", new Vector3(0, 0.5f, 0), Vector3.one, tag: "Player");
        // Freezing Y position and all rotation, combined with bitwise OR, keeps the body moving
        // only across the X-Z plane.
        Rb(playerObject, false).constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        Player player = playerObject.AddComponent<Player>();
        player.playerModel = Obj("Model", playerObject.transform, typeof(Animator));
        player.projectileSpawn = Obj("ProjectileSpawn", playerObject.transform);
        // Shots spawn one unit ahead of the player along its local Z axis.
        player.projectileSpawn.transform.localPosition = new Vector3(0, 0, 1);
        player.projectile = Prefab("Projectile");

        Transform canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
        PlayerStats stats = Obj("PlayerStats", canvas).AddComponent<PlayerStats>();
        stats.healthBar = Obj("HealthBar", stats.transform).AddComponent<Image>();
        // The HUD starts at "0/0" disks and "0" energy.
        stats.disksText = Label(stats.transform, "Disks", "0/0");
        stats.energyText = Label(stats.transform, "Energy", "0");
        // The BackButton component lives on its own BackButton object, and the Back button, a
        // separate object, calls its GoBack.
        Btn(canvas, "Back", Obj("BackButton", canvas).AddComponent<BackButton>().GoBack);
        Btn(canvas, "Shoot", player.Shoot);

        GameObject cam = Obj("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        // The camera sits 20 units up, rotated 90 degrees about X, so it looks straight down on
        // the map.
        cam.transform.position = new Vector3(0, 20, 0);
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        cam.AddComponent<CameraMove>();
        Obj("ShakeScreen").AddComponent<ShakeScreen>();
        Obj("SpecialEffects").AddComponent<SpecialEffects>().explosionEffect = Prefab("Explosion").GetComponent<ParticleSystem>();
        Transform weather = Obj("WeatherManager").transform;
        // The Sunny, Rain and Snow particle children are created before WeatherManager is added,
        // so they already exist when it is attached.
        foreach (string kind in new[] { "Sunny", "Rain", "Snow" })
            Obj(kind, weather, typeof(ParticleSystem));
        weather.gameObject.AddComponent<WeatherManager>();
        return canvas;
    }

    /// <summary>
    /// TheoryMap and TestTheoryMap build the same default map.
    /// </summary>
    public static void TheoryMap() => Map();

    public static void TestTheoryMap() => Map();

    public static void Levels()
    {
        Transform list = Obj("Levels", Obj("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform).transform;
        // Each button is an Image named "Level" with a Button whose click calls that button's own
        // Level.Click, plus an empty Text child.
        for (int i = 0; i < LevelCount; i++)
        {
            Level level = Obj("Level", list, typeof(Image)).AddComponent<Level>();
            level.gameObject.AddComponent<Button>().onClick.AddListener(level.Click);
            Label(level.transform, "Text");
        }
    }

    // Level i: a fixed map, larger and with more trees each level, and a pause button.
    public static System.Action Level(int i) => () =>
    {
        // Worked values: i = 0 gives seed "Level0", size 20 and 5 obstacles, while i = 2 gives
        // "Level2", size 40 and 15, the default size.
        Transform canvas = Map("Level" + i, 20 + 10 * i, 5 + 5 * i);
        // LevelControls sits on its own object under the canvas, and the Pause button calls it.
        Btn(canvas, "Pause", Obj("LevelControls", canvas).AddComponent<LevelControls>().Pause);
    };

    // ---- map prefabs ----
    public static GameObject GroundPrefab() => Body("Ground", new Vector3(0, -0.5f, 0), Vector3.one);

    /// <summary>
    /// A height of 2 centred at y = 1 puts the wall's base on the ground at y = 0.
    /// </summary>
    public static GameObject WallPrefab() => Body("Wall", new Vector3(0, 1, 0), new Vector3(1, 2, 1));

    public static GameObject TreePrefab()
    {
        // The tree has the same shape as a wall. Its branch and top objects are created at the
        // scene root, not under the tree.
        GameObject tree = Body("Tree", new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        LSystem lSystem = tree.AddComponent<LSystem>();
        lSystem.treeBranch = Obj("Branch");
        lSystem.treeTop = Obj("TreeTop");
        return tree;
    }

    public static GameObject DiskPrefab()
    {
        // The disk is a trigger, so the player passes through it instead of colliding.
        GameObject disk = Body("Disk", new Vector3(0, 0.5f, 0), Vector3.one, true);
        disk.AddComponent<Disk>();
        return disk;
    }

    public static GameObject EnergyPrefab()
    {
        GameObject energy = Body("Energy", new Vector3(0, 0.5f, 0), Vector3.one, true);
        // The pickup's energy value is 30.
        energy.AddComponent<Energy>().energy = 30;
        return energy;
    }

    public static GameObject EnemyPrefab()
    {
        // The enemy is a solid body tagged "Enemy" with a health-bar Image child.
        GameObject enemyObject = Body("Enemy", new Vector3(0, 0.5f, 0), Vector3.one, tag: "Enemy");
        Enemy enemy = enemyObject.AddComponent<Enemy>();
        enemy.healthBar = Obj("HealthBar", enemyObject.transform).AddComponent<Image>();
        // The cannon ball is loaded from Resources, as the map prefabs are.
        enemy.CannonBall = Prefab("CannonBall");
        return enemyObject;
    }

    public static GameObject CannonBallPrefab()
    {
        GameObject ball = Obj("CannonBall", null, typeof(MeshRenderer));
        ball.AddComponent<SphereCollider>().isTrigger = true;
        // The sphere trigger has a radius of 0.25, and gravity is on below, so the ball falls.
        ball.GetComponent<SphereCollider>().radius = 0.25f;
        Rb(ball, true);
        ball.AddComponent<CannonBall>().CannonBallExplosion = Prefab("Explosion");
        return ball;
    }

    public static GameObject ProjectilePrefab()
    {
        GameObject shot = Obj("Projectile", null, typeof(MeshRenderer));
        shot.AddComponent<SphereCollider>().isTrigger = true;
        shot.GetComponent<SphereCollider>().radius = 0.2f;
        // The projectile has no gravity, so it travels straight, and its Speed is set to 1000.
        Rb(shot, false);
        shot.AddComponent<Projectile>().Speed = 1000;
        return shot;
    }

    public static GameObject ExplosionPrefab() => Obj("Explosion", null, typeof(ParticleSystem));

    // ---- pop-ups ----
    static Transform PopUp(string name, out GameObject root)
    {
        // The root comes back through the out parameter, so callers can add components to it and
        // build children under the returned transform.
        root = Obj(name, null, typeof(RectTransform), typeof(Canvas));
        return root.transform;
    }

    public static GameObject TheoryQuestionPopUp()
    {
        Transform t = PopUp("TheoryQuestion", out GameObject root);
        TheoryQuestion question = root.AddComponent<TheoryQuestion>();
        question.title = Label(t, "Title");
        question.description = Label(t, "Description");
        question.hint = Label(t, "Hint");
        // The buttons get "" as their label, so each answer text starts empty.
        // GetComponentInChildren finds that label, and indices 0 to 2 match ChooseFirst to
        // ChooseThird.
        question.answerTexts = new[]
        {
            Btn(t, "Answer1", question.ChooseFirst, "").GetComponentInChildren<Text>(),
            Btn(t, "Answer2", question.ChooseSecond, "").GetComponentInChildren<Text>(),
            Btn(t, "Answer3", question.ChooseThird, "").GetComponentInChildren<Text>(),
        };
        return root;
    }

    // "Passed" and "Failed": Close and NextLevel wait for Result's questionnaire check; Retry reloads.
    public static GameObject ResultPopUp(bool failed)
    {
        // The same builder makes both pop-ups. failed selects the root name, the message and the
        // Result flag.
        Transform t = PopUp(failed ? "Failed" : "Passed", out GameObject root);
        root.AddComponent<Result>().failed = failed;
        Label(t, "Message", failed ? "Level failed" : "Level passed");
        Btn(t, "Retry", root.AddComponent<RetryButton>().Retry);
        // Close can only be clicked at once on the Failed pop-up. On Passed it starts disabled.
        Btn(t, "Close", root.AddComponent<BackButton>().GoBack).interactable = failed;
        if (!failed)
        {
            // NextLevel exists only on Passed. It starts disabled, and its NextLevelButton
            // component sits on the button itself.
            Button next = Btn(t, "NextLevel", null);
            next.interactable = false;
            next.onClick.AddListener(next.gameObject.AddComponent<NextLevelButton>().LoadNextLevel);
        }
        return root;
    }

    /// <summary>
    /// PassedPopUp and FailedPopUp differ only in the flag.
    /// </summary>
    public static GameObject PassedPopUp() => ResultPopUp(false);

    public static GameObject FailedPopUp() => ResultPopUp(true);

    public static GameObject TheoreticalTutorialPopUp() => Info("TheoreticalTutorial",
        "Move with the joystick and shoot the enemies with the button. Collect every disk to open the task's question; energy restores health.");

    public static GameObject LearningPopUp() => Info("Learning", "A disk holds a lesson: read it, then go back.");

    // A pop-up with a text and a button that goes back.
    static GameObject Info(string name, string text)
    {
        // The BackButton is added to the pop-up root, and the Ok button calls its GoBack.
        Transform t = PopUp(name, out GameObject root);
        Label(t, "Message", text);
        Btn(t, "Ok", root.AddComponent<BackButton>().GoBack);
        return root;
    }

    public static GameObject DiskCategoriesPopUp()
    {
        Transform t = PopUp("DiskCategories", out GameObject root);
        // DiskCategories and BackButton both sit on the pop-up root.
        Btn(t, "BasicConcepts", root.AddComponent<DiskCategories>().BasicConcepts);
        Btn(t, "Back", root.AddComponent<BackButton>().GoBack);
        return root;
    }

    public static GameObject DisksPopUp()
    {
        Transform t = PopUp("Disks", out GameObject root);
        DiskLesson lesson = root.AddComponent<DiskLesson>();
        // All three disk buttons call the same lesson.Disk and differ only by name and label.
        foreach (string disk in new[] { "Variables", "Conditions", "Loops" })
            Btn(t, disk, lesson.Disk);
        Btn(t, "Back", root.AddComponent<BackButton>().GoBack);
        return root;
    }
}
