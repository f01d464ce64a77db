/*
 * While the static shakeTime is positive, jitters the main camera within shakeAmount of oldPos,
 * counting down by frame time times decreaseFactor. Otherwise it holds the camera at oldPos every
 * frame, so takeCameraPosition must be called after the camera moves.
 */
using UnityEngine;

public class ShakeScreen : MonoBehaviour
{
    public static float shakeTime = 0f;
    public static float shakeAmount = 0.3f;
    public static float decreaseFactor = 1.0f;
    public static Vector3 oldPos;    

    void Start()
    {
        takeCameraPosition();
    }

    void Update()
    {
        if (shakeTime > 0) {
            Vector3 randomPos = oldPos + Random.insideUnitSphere * shakeAmount;
            Camera.main.transform.localPosition = randomPos;
            shakeTime -= Time.deltaTime * decreaseFactor;
        } else {
            shakeTime = 0f;
            Camera.main.transform.localPosition = oldPos;            
        }
    }

    public static void takeCameraPosition() {
        oldPos = Camera.main.transform.localPosition;
    }        
}
