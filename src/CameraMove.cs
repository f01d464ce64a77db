/*
 * Keeps a top-down camera over the player on the x/z plane, easing toward the player each frame
 * but clamped so the view stays inside the map's width and height. The clamp bounds depend on both
 * the player and the map, so they are computed once, on the first LateUpdate that finds a player,
 * and reused after that.
 */
using UnityEngine; 

public class CameraMove : MonoBehaviour
{
    private float minX, maxX;
    private float minZ, maxZ;
    private float halfCameraWidth, halfCameraHeight;

    private Vector3 offset;
    private bool offsetSet;

    /// <summary>
    /// Snaps the camera above the player, measures half the visible width and height from the
    /// viewport edges, and shrinks the map's half-extents by them; e.g. map width 20 with
    /// half-width 3 gives an x range of -7 to 7.
    /// </summary>
    void StartAction()
    {
        transform.position = new Vector3(Player.Instance.transform.position.x, 0f, Player.Instance.transform.position.z);

        offset = transform.position - Player.Instance.transform.position;
        halfCameraWidth = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f)).x - Player.Instance.transform.position.x;
        halfCameraHeight = (Camera.main.ViewportToWorldPoint(new Vector3(0f, 1f)).y - Player.Instance.transform.position.y) * 2.55f; //had to be similar in aspect ratio of 9:16

        minX = -MapGeneration.Instance.width / 2f + halfCameraWidth;
        maxX = MapGeneration.Instance.width / 2f - halfCameraWidth;
        minZ = -MapGeneration.Instance.height / 2f + halfCameraHeight;
        maxZ = MapGeneration.Instance.height / 2f - halfCameraHeight;

        // The flag makes StartAction run only once; without it the bounds would be measured again
        // every frame.
        offsetSet = true;
        transform.position = new Vector3(Mathf.Clamp(Player.Instance.transform.position.x, minX, maxX), transform.position.y, Mathf.Clamp(Player.Instance.transform.position.z, minZ, maxZ));
    }

    void LateUpdate()
    {
        // With no player the camera stays where it is.
        if (Player.Instance != null)
        {
            if (!offsetSet)
            {
                StartAction();
            }
            // Each frame covers 10% of the remaining distance, so a camera 5 units short ends 4.5
            // units short; y is left unchanged.
            transform.position = Vector3.Lerp(transform.position, new Vector3(Mathf.Clamp(Player.Instance.transform.position.x, minX, maxX), transform.position.y, Mathf.Clamp(Player.Instance.transform.position.z, minZ, maxZ)), 0.1f);
        }
    }
}
