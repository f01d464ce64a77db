using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CameraSize : MonoBehaviour
{
    public static bool isTablet;

    /// <summary>
    /// An aspect at or below 1.35 counts as a tablet and gets a larger orthographic size.
    /// </summary>
    void Awake()
    {
        isTablet = false;
        //if this aspect ratio then change camera size for ipads to 3.84
        if (Camera.main.aspect <= 1.35f)
        {
            Camera.main.orthographicSize = 3.84f;
            isTablet = true;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Reset so the static flag does not outlive this camera.
    /// </summary>
    private void OnDisable()
    {
        isTablet = false;
    }
}
