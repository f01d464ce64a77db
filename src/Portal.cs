using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class Portal : MonoBehaviour
{
    [SerializeField]
    private bool isActivated = true;

    //The portal linked to with this portal when a robot collides
    public Portal otherPortal;

    public static Portal Instance;

    void Awake()
    {
        // Only the first Portal to wake becomes Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //trigger for robot to get destinantion Portal and trigger teleport
    void OnTriggerEnter(Collider collidingObject)
    {
        if (!isActivated || otherPortal == null)
            return;

        //If obj has a Robot script, or a MultiplayerRobot script
        if (collidingObject.GetComponent<MultiplayerRobot>() || collidingObject.GetComponent<Robot>())
        {
            Vector3 pos = otherPortal.transform.position;
            Vector3 currentPos = transform.position;
            currentPos.y = pos.y = 0f;

            Robot robot = collidingObject.GetComponent<MultiplayerRobot>() ? collidingObject.GetComponent<MultiplayerRobot>() : collidingObject.GetComponent<Robot>();

            otherPortal?.SetActivated(false);

            // Shift the planned destination by the same offset as the robot, so it keeps its place
            // relative to the portals. With portals at x=0 and x=10, an endPos x of 3 becomes 13.
            robot.endPos += pos - currentPos;
            pos.y = robot.transform.position.y;
            robot.transform.position = pos;

            // The receiving portal is switched off first so the arriving robot is not sent
            // straight back.
            StartCoroutine(otherPortal.SetActivatedAfter(true, 1));
        }
    }

    public void SetActivated(bool status)
    {
        Collider collider = GetComponent<Collider>();
        if (collider != null)
        {
            collider.isTrigger = status;
        }

        isActivated = status;
    }

    public IEnumerator SetActivatedAfter(bool status, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        SetActivated(status);
    }
}
