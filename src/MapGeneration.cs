using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the TheoryMap's top-down map from a seed: a ground, walls round it, obstacles, the
/// player's start, and the disks, enemies and energy on free cells the player can reach.
/// </summary>
public class MapGeneration : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last generator to wake is the one other scripts reach.
    /// </summary>
    public static MapGeneration Instance;

    /// <summary>
    /// The same seed gives the same map; empty means a new random seed on the next NewMap.
    /// </summary>
    public string seed;

    /// <summary>
    /// Size of the map in world units, centred on the origin.
    /// </summary>
    public int width = 40;
    public int height = 40;

    //0 - no obstacles; 100 - every cell an obstacle
    [Range(0, 100)]
    public int obstacleFrequency = 10;

    public GameObject groundPrefab, wallPrefab, obstaclePrefab, playerPrefab, diskPrefab, enemyPrefab, energyPrefab;

    /// <summary>
    /// Side of one map cell in world units.
    /// </summary>
    private const float cellSize = 2f;

    private GameObject currentMap;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Generates the map; disk and enemy counts grow with the current task's difficulty as in
    /// LevelGenerator, one energy per enemy.
    /// </summary>
    public void NewMap()
    {
        if (string.IsNullOrEmpty(seed))
        {
            seed = Environment.TickCount.ToString();
        }
        Debug.Log("MapGeneration::NewMap - Seed: " + seed);
        System.Random random = new System.Random(StableHash(seed));
        // Throws if the task difficulty is not an integer string.
        int difficulty = int.Parse(TheoryQuestion.theoryTask.Difficulty);

        if (currentMap != null)
        {
            Destroy(currentMap);
        }
        currentMap = new GameObject("GeneratedMap");
        currentMap.transform.parent = transform;

        // Ground and walls keep their prefab's height and thickness.
        GameObject ground = Place(groundPrefab, 0, 0);
        ground.transform.localScale = new Vector3(width, groundPrefab.transform.localScale.y, height);
        ground.tag = "Ground";
        float wallHeight = wallPrefab.transform.localScale.y;
        Place(wallPrefab, 0, height / 2f + 0.5f).transform.localScale = new Vector3(width + 2, wallHeight, 1);
        Place(wallPrefab, 0, -height / 2f - 0.5f).transform.localScale = new Vector3(width + 2, wallHeight, 1);
        Place(wallPrefab, width / 2f + 0.5f, 0).transform.localScale = new Vector3(1, wallHeight, height);
        Place(wallPrefab, -width / 2f - 0.5f, 0).transform.localScale = new Vector3(1, wallHeight, height);

        int columns = Math.Max(1, (int)(width / cellSize));
        int rows = Math.Max(1, (int)(height / cellSize));
        bool[,] blocked = new bool[columns, rows];
        List<(int x, int y)> free = new List<(int x, int y)>();
        for (int x = 0; x < columns; x++)
        {
            for (int y = 0; y < rows; y++)
            {
                free.Add((x, y));
            }
        }
        Shuffle(free, random);

        int obstacleCount = columns * rows * obstacleFrequency / 100;
        for (int i = 0; i < obstacleCount && free.Count > 1; i++)
        {
            (int x, int y) cell = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            blocked[cell.x, cell.y] = true;
            PlaceCell(obstaclePrefab, cell, columns, rows);
        }

        (int x, int y) start = free[free.Count - 1];
        free.RemoveAt(free.Count - 1);
        if (playerPrefab != null)
        {
            PlaceCell(playerPrefab, start, columns, rows);
        }
        else if (Player.Instance != null)
        {
            Vector3 position = CellPosition(start, columns, rows);
            position.y = Player.Instance.transform.position.y;
            Player.Instance.transform.position = position;
        }

        // Items go only where the player can walk to, in the shuffled order.
        bool[,] reachable = Reachable(blocked, start);
        free.RemoveAll(cell => !reachable[cell.x, cell.y]);

        int diskCount = 1 + difficulty / 10;
        int enemyCount = 1 + difficulty / 8;
        int energyCount = enemyCount;
        Debug.Log("Disk count: " + diskCount + ", enemy count: " + enemyCount + ", energy count: " + energyCount);
        PlaceItems(diskPrefab, diskCount, free, columns, rows, start, 0);
        // Enemies keep off the cells around the start where possible, so they do not fire at once.
        PlaceItems(enemyPrefab, enemyCount, free, columns, rows, start, 3);
        PlaceItems(energyPrefab, energyCount, free, columns, rows, start, 0);
    }

    private void PlaceItems(GameObject prefab, int count, List<(int x, int y)> free, int columns, int rows, (int x, int y) start, int minDistance)
    {
        for (int i = 0; i < count && free.Count > 0; i++)
        {
            int index = free.FindLastIndex(cell => Math.Max(Math.Abs(cell.x - start.x), Math.Abs(cell.y - start.y)) >= minDistance);
            if (index < 0)
            {
                index = free.Count - 1;
            }
            PlaceCell(prefab, free[index], columns, rows);
            free.RemoveAt(index);
        }
    }

    private GameObject PlaceCell(GameObject prefab, (int x, int y) cell, int columns, int rows)
    {
        Vector3 position = CellPosition(cell, columns, rows);
        return Place(prefab, position.x, position.z);
    }

    /// <summary>
    /// Places a copy of the prefab at x, z under the map, at the prefab's own height.
    /// </summary>
    private GameObject Place(GameObject prefab, float x, float z)
    {
        GameObject obj = Instantiate(prefab, new Vector3(x, prefab.transform.position.y, z), Quaternion.identity, currentMap.transform);
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Centre of a cell; the grid of cells is centred on the origin.
    /// </summary>
    private Vector3 CellPosition((int x, int y) cell, int columns, int rows)
    {
        return new Vector3((cell.x - (columns - 1) / 2f) * cellSize, 0, (cell.y - (rows - 1) / 2f) * cellSize);
    }

    /// <summary>
    /// Cells reachable from start through 4-neighbour steps over unblocked cells.
    /// </summary>
    private static bool[,] Reachable(bool[,] blocked, (int x, int y) start)
    {
        int columns = blocked.GetLength(0);
        int rows = blocked.GetLength(1);
        bool[,] seen = new bool[columns, rows];
        Queue<(int x, int y)> queue = new Queue<(int x, int y)>();
        seen[start.x, start.y] = true;
        queue.Enqueue(start);
        (int x, int y)[] steps = { (1, 0), (-1, 0), (0, 1), (0, -1) };
        while (queue.Count > 0)
        {
            (int x, int y) cell = queue.Dequeue();
            foreach (var step in steps)
            {
                (int x, int y) next = (cell.x + step.x, cell.y + step.y);
                if (next.x < 0 || next.y < 0 || next.x >= columns || next.y >= rows || blocked[next.x, next.y] || seen[next.x, next.y])
                {
                    continue;
                }
                seen[next.x, next.y] = true;
                queue.Enqueue(next);
            }
        }
        return seen;
    }

    private static void Shuffle(List<(int x, int y)> cells, System.Random random)
    {
        for (int i = cells.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (int x, int y) temp = cells[i];
            cells[i] = cells[j];
            cells[j] = temp;
        }
    }

    /// <summary>
    /// FNV-1a hash of the seed text; string.GetHashCode differs between runs.
    /// </summary>
    private static int StableHash(string text)
    {
        unchecked
        {
            int hash = (int)2166136261;
            foreach (char c in text)
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash;
        }
    }
}
