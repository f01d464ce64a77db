/*
 * Each frame moves this object only as far as needed on x and y to keep the player inside a box of
 * half-size offset.extents around it, then holds its height at least 3.5 units above the
 * LevelGenerator instance's position.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    [SerializeField]
    private Transform transformPlayer;
    [SerializeField]
    private Bounds offset;

    private void Start()
    {
        offset.center = transform.position - Vector3.back;
    }
    private void Update()
    {
        offset.center = transform.position - Vector3.back;
        Vector3 position = transform.position;

        // Example: at x = 10 with extents.x = 2, a player at 13 is past 12, so x becomes 11 and
        // the player sits on the box's right edge.
        if (transformPlayer.position.x < position.x - offset.extents.x)
        {
            position.x = transformPlayer.position.x + offset.extents.x;
        }
        else if (transformPlayer.position.x > position.x + offset.extents.x)
        {
            position.x = transformPlayer.position.x - offset.extents.x;
        }

        if (transformPlayer.position.y < position.y - offset.extents.y)
        {
            position.y = transformPlayer.position.y + offset.extents.y;
        }
        else if (transformPlayer.position.y > position.y + offset.extents.y)
        {
            position.y = transformPlayer.position.y - offset.extents.y;
        }

        //clamp above ground level
        position.y = Mathf.Max(position.y, LevelGenerator.Instance.transform.position.y + 3.5f);
        transform.position = position;
    }

}
