using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Responsible for generating the platformer levels on start
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last generator to wake is the one other scripts reach.
    /// </summary>
    public static LevelGenerator Instance;

    [HideInInspector]
    public float tileWidth;

    [SerializeField]
    private GameObject groundPrefab, platformPrefab, bearPrefab, horizontalBearPrefab, floppyPrefab;

    //height of a single platform above the ground
    [SerializeField]
    private float verticalPlatformOffset;

    //min and max range of chasm widths
    [SerializeField]
    private float minGapWidth, maxGapWidth;

    [SerializeField, Range(1, 10)]
    private int tileHeight;

    //0 - no gaps; 100 - lots of gaps
    [SerializeField, Range(0, 100)]
    private int gapFrequency;

    //0 - no platforms; 100 - tons of platforms
    [SerializeField, Range(0, 100)]
    private int platformFrequency;

    [SerializeField, Range(0, 30)]
    private int minPlatformCount;

    /// <summary>
    /// if the tutorial was played the first time, display it at the start of the level 
    /// </summary>
    [SerializeField]
    private GameObject tutorialLevel;

    [SerializeField]
    private List<Tile> tiles;

    private GameObject currentLevel;
    private BoxCollider2D[] currentCollider;
    private int currentTile;
    private Vector3 currentPosition;
    private int difficulty;
    private int platformCount;
    private float platformDisplacement;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Generates the level from the current task's difficulty
    /// </summary>
    public void NewMap()
    {
        // Seeded from the tick count so every new map differs; the logged state lets a layout be
        // reproduced.
        UnityEngine.Random.InitState(Environment.TickCount);
        Debug.Log("LevelGenerator::NewMap - Seed: " + UnityEngine.Random.state);
        // Throws if the task difficulty is not an integer string.
        difficulty = int.Parse(TheoryQuestion.theoryTask.Difficulty);
        Debug.Log("Difficulty: " + difficulty);
        // Every horizontal step and collider extension is based on this ground sprite width.
        tileWidth = groundPrefab.GetComponent<SpriteRenderer>().bounds.size.x;
        Debug.Log("Tile width: " + tileWidth);
        Debug.Log("Vertical platform offset: " + verticalPlatformOffset);
        Debug.Log("Tile height: " + tileHeight);
        tiles = new List<Tile>();
        currentCollider = new BoxCollider2D[tileHeight];

        platformDisplacement = tileWidth / 2f;

        // The tutorial is shown until the floppy tutorial sets this key to 0; the map is shifted
        // right so it starts after the tutorial section.
        if (PlayerPrefs.GetInt("showPlatformerTutorial", 1) != 0)
        {
            //if the player hasn't seen the tutorial, display it at the start of the map
            tutorialLevel.SetActive(true);
            transform.position += new Vector3(76, 0);
        }

        // Difficulty 9 gives 8 tiles; every 3 difficulty points add one tile.
        int tileCount = 5 + difficulty / 3;

        int iterations = 0;
        // Regenerates until there are more than tileCount - 5 raised platforms, giving up after
        // 100 tries and keeping the last attempt.
        while ((platformCount <= tileCount - 5) && (iterations < 100))
        {
            if (currentLevel != null)
            {
                Debug.Log("Too little platforms generated - trying again...");
                Destroy(currentLevel);
                tiles = new List<Tile>();
            }
            Debug.Log("Generating Platforms... Try " + iterations);
            platformCount = 0;
            GeneratePlatforms(tileCount);
            iterations++;
        }

        //platformer level is created in segments, called "Tiles"
        for (int i = 0; i < tileCount; i++)
        {
            Tile tile = tiles[i];

            for (int j = 0; j < tileHeight; j++)
            {
                if (tile.platforms[j] == null)
                {
                    currentCollider[j] = null;
                    continue;
                }
                // A gap or an empty cell to the left starts a new run with this tile's collider.
                if (tiles[i].gap || currentCollider[j] == null)
                {
                    currentCollider[j] = tiles[i].platforms[j].GetComponent<BoxCollider2D>();
                }
                else
                {
                    //instead of creating multiple platforms of the same type, just extend the collider
                    currentCollider[j].size += new Vector2(tileWidth, 0f);
                    // Growing by one tile moves the centre half a tile right, keeping the left
                    // edge fixed.
                    currentCollider[j].offset += new Vector2(tileWidth / 2f, 0f);

                    tiles[i].platforms[j].GetComponent<BoxCollider2D>().enabled = false;
                }
            }
        }

        //generate floppies
        int floppyCount = 1 + difficulty / 10;
        Debug.Log("Floppy count: " + floppyCount);
        GenerateFloppies(floppyCount);

        //generate enemies
        int enemyCount = 1 + difficulty / 8;
        Debug.Log("Enemy count: " + enemyCount);
        GenerateEnemies(enemyCount);
    }

    /// <summary>
    /// Creates the platforms for the generated level; is being called once or twice
    /// </summary>
    /// <param name="tileCount">The amount of tiles this level will have</param>
    private void GeneratePlatforms(int tileCount)
    {
        currentLevel = new GameObject("GeneratedLevel");
        currentLevel.transform.parent = transform;
        Vector3 position = transform.position;

        for (int y = 0; y < tileHeight; y++)
        {
            for (int x = 0; x < tileCount; x++)
            {
                if (y == 0)
                {
                    //go through all horizontal tiles and generate the first height layer
                    bool isGap = false;
                    //ignore first tile
                    //if gap
                    if (x != 0 && UnityEngine.Random.Range(0, 100) < gapFrequency)
                    {
                        isGap = true;
                        // A gap only pushes this tile further right; the tile still gets ground
                        // and is marked as a gap.
                        position.x += UnityEngine.Random.Range(minGapWidth, maxGapWidth);
                    }

                    GameObject tile = new GameObject("Tile " + x);
                    tile.transform.parent = currentLevel.transform;
                    Tile newTile = new Tile(tileHeight, position, tile, isGap);
                    newTile.platforms[0] = Instantiate(groundPrefab, position, Quaternion.identity, tile.transform);
                    tiles.Add(newTile);
                    position.x += tileWidth;
                }
                else if (x != 0 && x != tileCount - 1)
                {
                    //check the three platforms beneath the current platform, and spawn if possible
                    bool belowLeft = tiles[x - 1].platforms[y - 1] != null;
                    bool below = tiles[x].platforms[y - 1] != null;
                    bool belowRight = tiles[x + 1].platforms[y - 1] != null;

                    // A raised platform needs a platform diagonally or directly below it, so
                    // platforms stack up from the ground.
                    if ((belowLeft || below || belowRight) && (UnityEngine.Random.Range(0, 100) < platformFrequency))
                    {
                        Vector3 platformPosition = tiles[x].groundPosition + new Vector3(platformDisplacement, verticalPlatformOffset * y);
                        tiles[x].platforms[y] = Instantiate(platformPrefab, platformPosition, Quaternion.identity, tiles[x].parent.transform);
                        platformCount++;
                    }
                }
            }
        }
    }

    private void GenerateEnemies(int count)
    {
        int created = 0;
        int tries = 0;
        while (created < count)
        {
            // Stops after about 100 attempts, so a sparse level can end up with fewer enemies than
            // asked for.
            if (tries++ > 100)
            {
                Debug.Log("Failed to create all enemies! (" + created + "|" + count + ")");
                return;
            }

            // Excludes the first and last tiles; spawning is on rows 1 to tileHeight - 2 only,
            // never on the ground or the top row.
            int x = UnityEngine.Random.Range(1, tiles.Count - 1);
            int y = UnityEngine.Random.Range(1, tileHeight - 1);

            //if the same tile already has an enemy or the tile is empty, start again
            if (tiles[x].platforms[y] == null || tiles[x].enemies[y] != null)
                continue;

            // The integer overload is used, so the offset is a whole number from 1 up to just
            // below half a tile minus 2.
            float randomOffset = UnityEngine.Random.Range(1, (tileWidth / 2f) - 2);

            GameObject enemy = null;

            Vector3 platformPosition =
                tiles[x].groundPosition
                + Vector3.up * verticalPlatformOffset * y
                + Vector3.right * platformDisplacement;

            //randomize which enemy the game spawns
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                enemy = Instantiate(bearPrefab,
                platformPosition + Vector3.right * randomOffset,
                Quaternion.identity,
                tiles[x].parent.transform);
            }
            else
            {
                enemy = Instantiate(horizontalBearPrefab,
                platformPosition,
                Quaternion.identity,
                tiles[x].parent.transform);
                HorizontalBearEnemy horizontalBear = enemy.GetComponentInChildren<HorizontalBearEnemy>();

                // determines how many tiles this bear can traverse
                int countLeft = 0;
                int countRight = 0;

                //Counting the amount of tiles this platform consists of

                //counting tiles
                //starting with the tiles LEFT of the current spawning point
                //and ending with the last available platform before a chasm
                int iterTile = x - 1;
                // The gap test is on the tile to the right of the one being checked, since a gap
                // tile breaks the floor on its left side.
                while (tiles[iterTile].platforms[y] != null && tiles[iterTile + 1].gap == false)
                {
                    countLeft++;
                    iterTile--;
                }

                //counting tiles
                //starting with the tiles RIGHT of the current spawning point
                //and ending with the last available platform before a chasm
                iterTile = x + 1;
                while (tiles[iterTile].platforms[y] != null && tiles[iterTile].gap == false)
                {
                    countRight++;
                    iterTile++;
                }

                horizontalBear.Init(countLeft, countRight);
            }

            tiles[x].enemies[y] = enemy;
            created++;
        }
    }

    private void GenerateFloppies(int count)
    {
        int created = 0;
        int tries = 0;
        while (created < count)
        {
            if (tries++ > 100)
            {
                Debug.Log("Failed to create all floppies! (" + created + "|" + count + ")");
                return;
            }

            int x = UnityEngine.Random.Range(1, tiles.Count - 1);
            int y = UnityEngine.Random.Range(1, tileHeight - 1);

            //if the same tile already has an floppy or the tile is empty, start again
            if (tiles[x].platforms[y] == null || tiles[x].floppies[y] != null)
                continue;

            Vector3 platformPosition =
                tiles[x].groundPosition
                + Vector3.up * verticalPlatformOffset * y
                + Vector3.right * platformDisplacement;

            tiles[x].floppies[y] = Instantiate(floppyPrefab,
            platformPosition,
            Quaternion.identity,
            tiles[x].parent.transform);
            created++;
        }
    }

    /// <summary>
    /// Debug function to generate a level file from the generation step
    /// </summary>
    public void WriteTilesToFile()
    {
        StringBuilder sb = new StringBuilder();
        // Writes the top row first, so the text file reads the same way up as the level.
        for (int y = tileHeight - 1; y >= 0; y--)
        {
            for (int x = 0; x < tiles.Count; x++)
            {
                // A gap adds an extra space before the tile, so chasms appear as wider blank
                // areas.
                if (tiles[x].gap)
                {
                    sb.Append(' ');
                }

                if (tiles[x].platforms[y] == null)
                {
                    sb.Append(' ');
                }
                else
                {
                    sb.Append('#');
                }
            }
            sb.Append('\n');
        }
        File.WriteAllText(Application.dataPath + "/level.txt", sb.ToString());
    }
}

/// <summary>
/// Data class, contains the textures and position of all platforms on a "tile" (platform segment)
/// </summary>
[System.Serializable]
public struct Tile
{
    public GameObject parent;
    //spawned platforms
    public GameObject[] platforms;

    //spawned enemies
    public GameObject[] enemies;

    //spawned floppies
    public GameObject[] floppies;

    //is this tile a chasm?
    public bool gap;

    //position of the ground piece in the level
    public Vector3 groundPosition;

    /// <summary>
    /// All three arrays have one slot per row, indexed by height level.
    /// </summary>
    public Tile(int height, Vector3 groundPos, GameObject parent, bool gap)
    {
        this.groundPosition = groundPos;
        this.parent = parent;
        platforms = new GameObject[height];
        enemies = new GameObject[height];
        floppies = new GameObject[height];
        this.gap = gap;
    }
}
