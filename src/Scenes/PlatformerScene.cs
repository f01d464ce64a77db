// Stand-in for the Unity project's Platformer scene and its level prefabs: the objects and references
// their scripts use, built in code. Units: a tile is 4 wide, platform rows 3 apart, the player 1x1.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class PlatformerScene
{
    public static void Platformer()
    {
        Obj("TheoryManager").AddComponent<TheoryManager>();
        Obj("LevelManager").AddComponent<LevelManager>();

        Transform canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
        PlayerStats stats = Obj("PlayerStats").AddComponent<PlayerStats>();
        stats.healthBar = Obj("Health", canvas, typeof(RectTransform)).AddComponent<Image>();
        stats.disksText = Label(canvas, "Disks");
        stats.energyText = Label(canvas, "Coins", "0");
        FadeInOut flash = Obj("ScreenFlash", canvas, typeof(Image)).AddComponent<FadeInOut>();
        MobileInput controls = Obj("Controls", canvas, typeof(RectTransform)).AddComponent<MobileInput>();
        Set(controls, "joystickTransform", Obj("Joystick", controls.transform, typeof(RectTransform)).transform);
        Set(controls, "inputGravity", 2f);
        Set(controls, "snapBackSpeed", 10f);

        // The player: a 2D body for the level, and a 3D trigger-side box for the disks' OnTriggerEnter.
        GameObject player = Obj("Player");
        player.tag = "Player";
        player.transform.position = new Vector3(2, 1.5f);
        // Freezing rotation keeps the box body upright when it lands on an edge.
        player.AddComponent<Rigidbody2D>().freezeRotation = true;
        player.AddComponent<BoxCollider2D>();
        // The child carries the tag as well, because the disk's 3D trigger meets this child's
        // collider, not the player's 2D one.
        Obj("Pickup", player.transform, typeof(BoxCollider)).tag = "Player";
        PlayerPlatformer platformer = player.AddComponent<PlayerPlatformer>();
        Set(platformer, "verticalSpeed", 9f);
        Set(platformer, "movementSpeed", 5f);
        Set(platformer, "screenFlash", flash);

        GameObject cam = Obj("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(2, 3.5f, -10);
        FollowPlayer follow = cam.AddComponent<FollowPlayer>();
        Set(follow, "transformPlayer", player.transform);
        Set(follow, "offset", new Bounds(Vector3.zero, new Vector3(4, 4)));

        // Floor below the chasms, so a fall ends on ground the player can jump out of.
        Box("PitFloor", null, new Vector3(400, -2), new Vector2(1000, 1));
        // The wall spans x -3 to -2. The tutorial ground (centre 37, width 78) starts at x -2, so
        // the ground's left end meets the wall.
        Box("Wall", null, new Vector3(-2.5f, 5), new Vector2(1, 20));

        // The tutorial section, left of the generated map, shown while the tutorial is unseen.
        GameObject tutorialLevel = Obj("Tutorial");
        // The section is built inactive, so the scripts added to it below don't run Awake until it
        // is switched on.
        tutorialLevel.SetActive(false);
        Transform tut = tutorialLevel.transform;
        Box("Ground", tut, new Vector3(37, 0), new Vector2(78, 1));
        // The trigger is 6 tall and centred at y 3, so it spans y 0 to 6. The player crosses it at
        // any height up to a jump, four units before the crate.
        BoxCollider2D jumpTrigger = Tutorial<InvokeOnTriggerEnter>(tut, "JumpTrigger", new Vector3(12, 3), "JumpingTutorial").AddComponent<BoxCollider2D>();
        jumpTrigger.isTrigger = true;
        jumpTrigger.size = new Vector2(1, 6);
        // The 1x1 crate at y 1 spans y 0.5 to 1.5, resting on the ground's top at 0.5.
        Box("Crate", tut, new Vector3(16, 1), new Vector2(1, 1));
        Floppy(Tutorial<InvokeOnBecomeVisible>(tut, "Floppy", new Vector3(30, 0.25f), "FloppyTutorial"));
        GameObject bear = HorizontalBear();
        // Passing false keeps the bear's own transform values. The next line then sets its world
        // position.
        bear.transform.SetParent(tut, false);
        // With the bear's collider offset 0.75 and height 1, its box spans y 0.5 to 1.5 above this
        // pivot. That puts it on the tutorial ground's top.
        bear.transform.position = new Vector3(50, 0.25f);
        Set(bear.AddComponent<InvokeOnBecomeVisible>(), "methodName", "HorBearTutorial");

        // The tutorial component gets its controls, bear, message box and highlights by name
        // through Set. Each highlight name is "highlight" plus the suffix.
        PlatformerTutorial tutorial = tutorialLevel.AddComponent<PlatformerTutorial>();
        Set(tutorial, "controls", controls);
        Set(tutorial, "horBear", bear.GetComponent<HorizontalBearEnemy>());
        GameObject box = Obj("MessageBox", canvas, typeof(RectTransform), typeof(Image));
        box.SetActive(false);
        Set(tutorial, "messageBox", box);
        Set(tutorial, "messageBoxText", Label(box.transform, "Message"));
        Btn(box.transform, "Next", tutorial.DismissMessageBox);
        foreach (string name in new[] { "Joystick", "Jump", "Floppy", "HorBear", "ShootBear" })
        {
            GameObject highlight = Obj("Highlight" + name, canvas, typeof(Image));
            highlight.SetActive(false);
            Set(tutorial, "highlight" + name, highlight);
        }

        LevelGenerator generator = Obj("LevelGenerator").AddComponent<LevelGenerator>();
        Set(generator, "groundPrefab", Resources.Load<GameObject>("PlatformerGround"));
        Set(generator, "platformPrefab", Resources.Load<GameObject>("PlatformerPlatform"));
        Set(generator, "bearPrefab", Resources.Load<GameObject>("PlatformerBear"));
        Set(generator, "horizontalBearPrefab", Resources.Load<GameObject>("PlatformerHorizontalBear"));
        Set(generator, "floppyPrefab", Resources.Load<GameObject>("PlatformerFloppy"));
        Set(generator, "verticalPlatformOffset", 3f);
        Set(generator, "minGapWidth", 1f);
        Set(generator, "maxGapWidth", 2.5f);
        Set(generator, "tileHeight", 3);
        Set(generator, "gapFrequency", 20);
        Set(generator, "platformFrequency", 50);
        Set(generator, "minPlatformCount", 4);
        // The generator receives the tutorial section built above.
        Set(generator, "tutorialLevel", tutorialLevel);
    }

    // Ground tile: its sprite, 4 units wide, sets the tile width; pivot and collider at its left edge.
    public static GameObject Ground()
    {
        GameObject ground = Obj("Ground");
        // A 400x100 texture at Sprite.Create's default 100 pixels per unit is 4x1 units. The pivot
        // (0, 0.5) is the left edge's middle.
        ground.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(400, 100), new Rect(0, 0, 400, 100), new Vector2(0, 0.5f));
        BoxCollider2D collider = ground.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(4, 1);
        // Offsetting the 4-wide box by 2 makes it span x 0 to 4 from the pivot, matching the
        // sprite.
        collider.offset = new Vector2(2, 0);
        return ground;
    }

    /// <summary>
    /// Unlike Ground, the platform's 4x0.5 collider is centred on its position.
    /// </summary>
    public static GameObject Platform() => Box("Platform", null, Vector3.zero, new Vector2(4, 0.5f));

    // The shooting bear's script is not among the game's files: the prefab is its body only.
    public static GameObject Bear() => Obj("Bear", null, typeof(SpriteRenderer));

    // Bears and disks stand on the platform they are placed at the centre of.
    public static GameObject HorizontalBear()
    {
        GameObject bear = Obj("HorizontalBear", null, typeof(SpriteRenderer));
        // With no gravity, the bear keeps the height it is placed at.
        bear.AddComponent<Rigidbody2D>().gravityScale = 0;
        BoxCollider2D collider = bear.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(1, 1);
        collider.offset = new Vector2(0, 0.75f);
        HorizontalBearEnemy enemy = bear.AddComponent<HorizontalBearEnemy>();
        Set(enemy, "touchDamage", 20f);
        Set(enemy, "Velocity", 1.5f);
        return bear;
    }

    public static GameObject FloppyPrefab() => Floppy(Obj("Floppy"));

    /// <summary>
    /// The disk is given only a sprite, a trigger and the Disk script. Both the prefab and the
    /// tutorial floppy are built this way.
    /// </summary>
    static GameObject Floppy(GameObject disk)
    {
        // The 100x100 texture is one unit square. Its pivot (0.5, 0) is the bottom centre, so the
        // position marks where the disk stands.
        disk.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0));
        // Unity sends trigger messages only when a Rigidbody takes part. The player's Pickup box
        // has none, so the disk carries a kinematic one that physics doesn't move.
        disk.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider trigger = disk.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1);
        // The centre of 1 with height 1.5 spans y 0.25 to 1.75 above the pivot. At the tutorial
        // floppy's y of 0.25, that is 0.5 to 2.0, starting at the ground's top.
        trigger.size = new Vector3(1, 1.5f, 1);
        disk.AddComponent<Disk>();
        return disk;
    }

    /// <summary>
    /// Box makes only a collider with no renderer, centred on the given world position.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector2 size)
    {
        GameObject box = Obj(name, parent);
        box.transform.position = position;
        box.AddComponent<BoxCollider2D>().size = size;
        return box;
    }

    // An object in the tutorial section whose trigger or sighting calls a tutorial step.
    static GameObject Tutorial<T>(Transform parent, string name, Vector3 position, string method) where T : MonoBehaviour
    {
        GameObject go = Obj(name, parent);
        // This is set after parenting, so the position is in world space.
        go.transform.position = position;
        Set(go.AddComponent<T>(), "methodName", method);
        return go;
    }
}
