/*
 * Moves the tutorial robot along a queued list of grid steps and answers grid queries. Left,
 * Right, Up and Down append steps to path. Run snaps the robot back to its start, and Update
 * slides it 2 units per second toward endPos, calling NextDirection on arrival to shift endPos by
 * one 2-unit block. When the path runs out, Stop hands control to
 * TutPlaygroundManager.CheckStatus. FieldType maps world coordinates back to grid indices through
 * a fixed table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Assets.WebServices.Models;
using System;


public class TutRobot : MonoBehaviour {
    public enum Direction { Left, Right, Up, Down }

    [HideInInspector]
    public List<Direction> path;
    /// <summary>
    /// startPos is captured once in Start; endPos is the current step's target and accumulates
    /// block offsets from startPos.
    /// </summary>
    Vector3 startPos, endPos;
    float blockStep;
    bool isMoving;
    int directionIndex;
    public object storage;
    public static TutRobot Instance;

    public int[] CorrespondingCoords { get; set; }
    /// <summary>
    /// Index i holds world coordinate 2*i - 14, so grid indices 0 to 14 span -14 to 14 in steps of
    /// one block.
    /// </summary>
    int[] correspondingCoords = new int[] { -14, -12, -10, -8, -6, -4, -2, 0, 2, 4, 6, 8, 10, 12, 14 };

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        path = new List<Direction>();
        isMoving = false;
        startPos = endPos = transform.localPosition;
        blockStep = 2;
    }

    void Update()
    {
        if (isMoving == true)
        {
            // MoveTowards never overshoots, so the robot lands on endPos and the equality check,
            // which tolerates tiny float error, fires.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, 2 * Time.deltaTime);
            if (transform.localPosition == endPos)
            {
                NextDirection();
            }
        }
    }

    /// <summary>
    /// Every run restarts from startPos and replays the whole path; an empty path stops at once and
    /// still triggers CheckStatus.
    /// </summary>
    public void Run()
    {
        TutTutorialManager.instance.tutorialArrow.SetActive(false);
        GetComponent<Collider>().enabled = true;
        endPos = startPos;
        directionIndex = 0;
        isMoving = true;
        transform.localPosition = startPos;
        NextDirection();
    }

    object InitializeStorage(string value)
    {
        List<object> objects = new List<object> { };
        return objects;
    }

    /// <summary>
    /// Example: from a start at z -12, Up then Right target z -10 and then x +2.
    /// </summary>
    void NextDirection()
    {
        if (directionIndex >= path.Count)
        {
            Stop();
            return;
        }
        if (path[directionIndex] == Direction.Left)
        {
            endPos.x -= blockStep;
        }
        else if (path[directionIndex] == Direction.Right)
        {
            endPos.x += blockStep;
        }
        else if (path[directionIndex] == Direction.Up)
        {
            endPos.z += blockStep;
        }
        else if (path[directionIndex] == Direction.Down)
        {
            endPos.z -= blockStep;
        }
        directionIndex++;
    }

    public void Stop()
    {
        isMoving = false;
        TutPlaygroundManager.Instance.CheckStatus();
    }

    public void ResetPath()
    {
        path.Clear();
    }

    /// <summary>
    /// Zero or negative steps add nothing to the path.
    /// </summary>
    public void Left(int steps = 1)
    {
        for (int i = 0; i < steps; i++)
        {
            path.Add(Direction.Left);
        }
    }

    public void Right(int steps = 1)
    {
        for (int i = 0; i < steps; i++)
        {
            path.Add(Direction.Right);
        }
    }

    public void Up(int steps = 1)
    {
        for (int i = 0; i < steps; i++)
        {
            path.Add(Direction.Up);
        }
    }

    public void Down(int steps = 1)
    {
        for (int i = 0; i < steps; i++)
        {
            path.Add(Direction.Down);
        }
    }

    /// <summary>
    /// x is the column and y the row; indices outside 0 to 14 throw.
    /// </summary>
    public string FieldType(int x, int y)
    {
        return TutPlaygroundManager.Instance.fieldType[x, y].ToString();
    }

    /// <summary>
    /// Reads the cell under the current target, negating z because rows grow toward negative z.
    /// Example: endPos x 0, z -6 gives indices 7 and 10, the box cell; a coordinate missing from
    /// the table gives -1 and throws.
    /// </summary>
    public string FieldType()
    {
        return FieldType(Array.IndexOf(correspondingCoords, (int)endPos.x), Array.IndexOf(correspondingCoords, (int)endPos.z * -1));
    }

    /// <summary>
    /// The maximum is exclusive, so the defaults give 0 to 9.
    /// </summary>
    public int RandNumber(int min = 0, int max = 10)
    {
        return UnityEngine.Random.Range(min, max);
    }

}
