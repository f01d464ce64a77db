using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The practice board's robot. Learner code run through Python fills its path; Run walks the path
/// from the start cell one 2-unit block at a time, and the board judges the result when it stops.
/// Wait steps hold the robot until any robot has passed a Signal step of the same name.
/// </summary>
public class Robot : MonoBehaviour
{
    public enum Direction { Left, Right, Up, Down, Wait, Signal }

    /// <summary>
    /// One path step; Wait and Signal steps carry the signal's name.
    /// </summary>
    [Serializable]
    public class Step
    {
        public Direction direction;
        public string name;

        public Step(Direction direction, string name = null)
        {
            this.direction = direction;
            this.name = name;
        }

        public override string ToString()
        {
            return name == null ? direction.ToString() : direction + "(" + name + ")";
        }
    }

    public static Robot Instance;

    [HideInInspector]
    public List<Step> path = new List<Step>();
    /// <summary>
    /// World position the robot walks to; a portal shifts it along with the robot.
    /// </summary>
    [HideInInspector]
    public Vector3 endPos;
    public float speed = 2;

    /// <summary>
    /// Signal names passed since the robots now walking started; shared by all robots.
    /// </summary>
    private static readonly HashSet<string> signals = new HashSet<string>();
    private static readonly List<Robot> walking = new List<Robot>();

    private const float blockStep = 2;
    private Vector3 startPos;
    private bool startSet;
    private bool isMoving;
    private bool pathDone;
    private string waitingFor;
    private int directionIndex;
    // Grid cell where the path built so far ends, read by FieldType().
    private int planX, planY;

    protected void Awake()
    {
        Instance = this;
    }

    protected void Start()
    {
        if (!startSet)
        {
            startPos = endPos = transform.position;
            planX = PlaygroundManager.CellX(startPos);
            planY = PlaygroundManager.CellY(startPos);
        }
    }

    protected void Update()
    {
        if (!isMoving)
        {
            return;
        }
        // Stopping one frame after the last step lets the physics see where the robot ended.
        if (pathDone)
        {
            Stop();
            return;
        }
        if (waitingFor != null)
        {
            if (signals.Contains(waitingFor))
            {
                waitingFor = null;
                NextDirection();
            }
            else if (!walking.Exists(robot => robot.waitingFor == null))
            {
                // Every walking robot waits, so no signal can come any more.
                Stop();
            }
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, endPos, speed * Time.deltaTime);
        if (transform.position == endPos)
        {
            NextDirection();
        }
    }

    protected void OnDisable()
    {
        walking.Remove(this);
    }

    /// <summary>
    /// Puts the robot on a board cell as its start for every run.
    /// </summary>
    public void SetStartCell(int x, int y)
    {
        startPos = endPos = PlaygroundManager.CellPosition(x, y, transform.position.y);
        transform.position = startPos;
        planX = x;
        planY = y;
        startSet = true;
    }

    /// <summary>
    /// Whether any robot is still walking (or waiting for a signal).
    /// </summary>
    public static bool AnyWalking => walking.Count > 0;

    /// <summary>
    /// Counts an attempt and walks the path from the start cell.
    /// </summary>
    public void Run()
    {
        PlaygroundManager.Instance.Attempt();
        Walk();
    }

    /// <summary>
    /// Walks the path from the start cell; robots started in the same frame share the signals.
    /// </summary>
    public void Walk()
    {
        Collider collider = GetComponent<Collider>();
        if (collider != null)
        {
            collider.enabled = true;
        }
        walking.Remove(this);
        if (walking.Count == 0)
        {
            signals.Clear();
        }
        walking.Add(this);
        transform.position = endPos = startPos;
        directionIndex = 0;
        waitingFor = null;
        pathDone = false;
        isMoving = true;
        NextDirection();
    }

    /// <summary>
    /// Sets the next target from the path; Signal steps are passed at once and Wait steps hold the
    /// robot until their signal has been passed.
    /// </summary>
    private void NextDirection()
    {
        while (directionIndex < path.Count)
        {
            Step step = path[directionIndex++];
            switch (step.direction)
            {
                case Direction.Left:
                    endPos.x -= blockStep;
                    return;
                case Direction.Right:
                    endPos.x += blockStep;
                    return;
                case Direction.Up:
                    endPos.z += blockStep;
                    return;
                case Direction.Down:
                    endPos.z -= blockStep;
                    return;
                case Direction.Signal:
                    signals.Add(step.name);
                    break;
                case Direction.Wait:
                    if (!signals.Contains(step.name))
                    {
                        waitingFor = step.name;
                        return;
                    }
                    break;
            }
        }
        pathDone = true;
    }

    /// <summary>
    /// Ends the walk and has the board judge it; a robot that is not walking ignores it.
    /// </summary>
    public void Stop()
    {
        if (!isMoving)
        {
            return;
        }
        isMoving = false;
        waitingFor = null;
        walking.Remove(this);
        PlaygroundManager.Instance.CheckStatus();
    }

    public void ResetPath()
    {
        path.Clear();
        planX = PlaygroundManager.CellX(startPos);
        planY = PlaygroundManager.CellY(startPos);
    }

    /// <summary>
    /// Each call appends moves; a step count of zero or less adds nothing. Rows grow downward, so
    /// Up lowers the row index.
    /// </summary>
    public void Left(int steps = 1)
    {
        AddMoves(Direction.Left, steps, -1, 0);
    }

    public void Right(int steps = 1)
    {
        AddMoves(Direction.Right, steps, 1, 0);
    }

    public void Up(int steps = 1)
    {
        AddMoves(Direction.Up, steps, 0, -1);
    }

    public void Down(int steps = 1)
    {
        AddMoves(Direction.Down, steps, 0, 1);
    }

    private void AddMoves(Direction direction, int steps, int dx, int dy)
    {
        for (int i = 0; i < steps; i++)
        {
            path.Add(new Step(direction));
            planX += dx;
            planY += dy;
        }
    }

    public void Wait(string name)
    {
        path.Add(new Step(Direction.Wait, name));
    }

    public void Signal(string name)
    {
        path.Add(new Step(Direction.Signal, name));
    }

    public string FieldType(int x, int y)
    {
        return PlaygroundManager.Instance.fieldType[x, y].ToString();
    }

    /// <summary>
    /// The cell where the moves added so far end; off the board it throws.
    /// </summary>
    public string FieldType()
    {
        return FieldType(planX, planY);
    }

    public int RandNumber(int min = 0, int max = 10)
    {
        return UnityEngine.Random.Range(min, max);
    }
}
