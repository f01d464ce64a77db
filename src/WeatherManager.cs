/*
 * On start, turns off every child weather object, then turns one random child back on.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    void Start()
    {
        foreach (Transform weather in transform)
            weather.gameObject.SetActive(false);
        
        transform.GetChild(Random.Range(0, transform.childCount)).gameObject.SetActive(true);
    }
}
