/*
 * Plays a looping random melody. RunScripts shuffles the note clips, then fills a width-by-height
 * grid of on/off cells from a seed. It then starts a coroutine that walks the grid one column
 * every half second. Each column's index selects a note clip, and every filled cell in that column
 * plays it, so musicNotes needs at least width clips. After the last column the grid is
 * regenerated and the walk starts over without end, while OnDrawGizmos draws the same grid in the
 * editor.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class ProceduralSound : MonoBehaviour
{
    [HideInInspector]
    public enum Colors { red, green, blue, black, magenta, white };
    public string seed;
    public bool randomSeed;

    // Dimensions of rooms - 2D array.
    public int width;
    public int height;

    /// <summary>
    /// Chance in percent that a cell is filled; 30 fills about 30% of cells, as Next(0, 100)
    /// returns 0 to 99.
    /// </summary>
    public int randomFillPercent;
    public List<AudioClip> musicNotes;

    int[,] map;
    public Colors color;
    static System.Random musicNotesRng = new System.Random();

    /// <summary>
    /// Order matters: the coroutine reads map, so GenerateSoundMap must run before it.
    /// </summary>
    public void RunScripts()
    {
        ShuffleList();
        GenerateSoundMap();
        StartCoroutine(DeterminePitch());
    }

    public void ShuffleList()
    {
        for(int i = 0; i < musicNotes.Count; i++)
        {
            AudioClip temp = musicNotes[i];
            // Picks from the not yet shuffled tail i..Count-1 (the integer Range excludes its
            // maximum), a Fisher-Yates shuffle that makes each order equally likely.
            int randomIndex = UnityEngine.Random.Range(i, musicNotes.Count);
            musicNotes[i] = musicNotes[randomIndex];
            musicNotes[randomIndex] = temp;
        }
    }

    void GenerateSoundMap()
    {
        if (randomSeed)
        {
            // The current millisecond, 0 to 999, so this mode has only 1000 distinct seeds.
            seed = System.DateTime.UtcNow.Millisecond.ToString();
        }
            
        map = new int[width, height];
        // The same seed string gives the same map, so with randomSeed off every pass of the loop
        // replays one pattern.
        System.Random prng = new System.Random(seed.GetHashCode());

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                map[x, y] = (prng.Next(0, 100) < randomFillPercent) ? 1 : 0;
            }
        }
    }

    IEnumerator DeterminePitch() 
    {
        int middleOffsetCalc = 0;
        System.Random prng = new System.Random(System.DateTime.UtcNow.Millisecond.ToString().GetHashCode());

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                middleOffsetCalc = (int)Mathf.Floor(height / 2f);
                // Each row above the middle adds 2% and each row below takes 2%: with height 10
                // the middle is 5, so y = 0 gives 0.9 and y = 9 gives 1.08.
                float pitch = 1 + ((y - middleOffsetCalc) * 0.02f);

                if (map[x, y] == 1)
                { 
                    PlaySound(x, pitch);
                }
                  
            }
            // One column per half second sets the tempo.
            yield return new WaitForSeconds(0.5f);
        }

        GenerateSoundMap();

        // A new coroutine is started rather than looping in place, so each pass ends and the next
        // begins with a fresh map.
        StartCoroutine(DeterminePitch());
    }

    void PlaySound(int noteIndex, float pitch)
    {
        SoundEffects.Instance.audioSource.PlayOneShot(musicNotes[noteIndex]);
    }

    void OnDrawGizmos()
    {
        if (map != null)
        {
            for (int x = 0; x < width; x ++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (x == 0 || x == width - 1 || y == 0 || y == height - 1)
                    {
                        Gizmos.color = Color.yellow; //Outline of the rooms
                        // Integer division centres the grid on the origin: width 10 puts x = 0 at
                        // -4.5 and x = 9 at 4.5.
                        Gizmos.DrawCube(new Vector3(-width / 2 + x + .5f, 0, -height / 2 + y + .5f), Vector3.one);
                    }


                    if (map[x,y] == 1) // Drawing region size of color I've selected.
                    {
                        if (color == Colors.red)
                        {
                            Gizmos.color = Color.red;
                        }
                        else if(color == Colors.green)
                        {
                            Gizmos.color = Color.green;
                        }
                        else if (color == Colors.blue)
                        {
                            Gizmos.color = Color.blue;
                        }
                        else if (color == Colors.black)
                        {
                            Gizmos.color = Color.black;
                        }
                        else if (color == Colors.magenta)
                        {
                            Gizmos.color = Color.magenta;
                        }
                        else
                        {
                            Gizmos.color = Color.white;
                        }
                        // Filled border cells are drawn again in the chosen colour, over the
                        // yellow outline.
                        Gizmos.DrawCube(new Vector3(-width / 2 + x + .5f, 0, -height / 2 + y + .5f), Vector3.one);
                    }
                }
            }        
        }   
    }
}
