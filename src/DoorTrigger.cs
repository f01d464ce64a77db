using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;

//The doorTrigger is a simple object that indicates which door should open.
//It has a concrete Door Object that it opens.

// In order to better explain the game to the players, we drew a colored line from the trigger to the door.
// Every door and trigger got a random color at start.

public class DoorTrigger : ActivatableTrigger
{
    public Door door;
    /// <summary>
    /// Cubes forming the colored line from this trigger to its door.
    /// </summary>
    private List<GameObject> pathObjects = new List<GameObject>();
    private Color color;
    private bool pathDrawn = false;

    void Start()
    {
        // Random hue and saturation with value kept between 0.4 and 0.5, so lines are mid-dark and
        // never white or black.
        color = Random.ColorHSV(0f, 1f, 0f, 1f, 0.4f, 0.500f);
        GetComponent<Renderer>().material.SetColor("_Color", color);
    }

    void Update()
    {
        // pathDrawn is set at the start of DrawPath, so the coroutine is started only once per
        // assigned door.
        if (this.door != null && pathDrawn == false)
        {
            StartCoroutine(this.DrawPath());
        }
        // If the door is removed, the line is taken down and pathDrawn is reset so a new door gets
        // a fresh line.
        if(this.door == null && pathDrawn == true)
        {
            this.RemovePath();
        }
    }

    async void RemovePath()
    {
        StopAllCoroutines(); // a line still being drawn stops growing
        // The list is copied and cleared at once so pieces added later are not destroyed with the
        // old line.
        List<GameObject> pathToRemove = new List<GameObject>(this.pathObjects);
        this.pathObjects.Clear();
        for (int j = 0; j < pathToRemove.Count; j++)
        {
            // Pieces vanish one every 200 ms, the reverse of the drawing pace.
            await Task.Delay(200);
            Destroy(pathToRemove[j]);
        }
        // Unless a new door was assigned meanwhile, whose line is already being drawn.
        if (this.door == null)
            this.pathDrawn = false;
    }

    /// <summary>
    /// Draws an L-shaped line: first along x to the door's x, then along z to the door's z, keeping
    /// the trigger's height.
    /// </summary>
    IEnumerator DrawPath()
    {
        pathDrawn = true;
        Vector3 triggerPosition = gameObject.transform.position;
        Vector3 doorPosition = this.door.transform.position;
        // Not read in the shown code.
        Vector3 pathBuilder = triggerPosition - doorPosition;
        Vector3 currentPosition = triggerPosition;
        float buildingBlockLength = 0.05f;

        Vector3 moveX = new Vector3(doorPosition.x, triggerPosition.y, triggerPosition.z);
        Vector3 moveZ = new Vector3(doorPosition.x, triggerPosition.y, doorPosition.z);

        // Exact float comparison works because MoveTowards lands exactly on the target once within
        // a step.
        while (currentPosition.x != doorPosition.x)
        {
            GameObject pathObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pathObject.transform.position = currentPosition;
            pathObject.transform.localScale = new Vector3(buildingBlockLength, 0.02f, 0.02f);
            pathObject.GetComponent<Renderer>().material.SetColor("_Color", color);
            pathObject.SetActive(true);

            pathObjects.Add(pathObject);
            // Each step covers up to 1.5 units but each cube is only 0.05 long, so the line is
            // dotted; a 6-unit run gives 4 cubes plus the last one.
            currentPosition = Vector3.MoveTowards(currentPosition, moveX, 1.5f);
            yield return new WaitForSeconds(0.2f);
        }

        while (currentPosition.z != doorPosition.z)
        {
            GameObject pathObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pathObject.transform.position = currentPosition;
            pathObject.transform.localScale = new Vector3(0.02f, 0.02f, buildingBlockLength);
            pathObject.GetComponent<Renderer>().material.SetColor("_Color", color);
            pathObject.SetActive(true);

            pathObjects.Add(pathObject);
            currentPosition = Vector3.MoveTowards(currentPosition, moveZ, 1.5f);
            yield return new WaitForSeconds(0.2f);
        }
        // The door may have been cleared while drawing, hence the null check.
        this.door?.SetColor(color);
    }

    public override void Activate()
    {
        activated = true;
        this.door?.Open();
    }

    public override void Deactivate()
    {
        activated = false;
        this.door?.Close();
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.name == "Robot" || collision.gameObject.GetComponent<MultiplayerRobot>() != null)
        {
            // Only activates; leaving the trigger does not close the door.
            Activate();
        }
    }
}
