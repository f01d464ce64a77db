/*
 * Singleton that moves one reusable particle effect to a clicked point and plays it with a sound.
 * There is one effect and sound for ground clicks and one for enemy clicks.
 */
using UnityEngine;

public class ClickEffects : MonoBehaviour
{
    public GameObject groundEffect;
    public GameObject enemyEffect;

    public static ClickEffects Instance;

    public void Awake()
    {
        // Callers reach the component through Instance; the last one to wake replaces any earlier
        // one.
        Instance = this;
    }

    void Start()
    {
    }

    public void EnemyClick(Vector3 pos)
    {
        // Takes x and z from the click but uses a fixed height.
        enemyEffect.transform.position = new Vector3(pos.x, 0.5f, pos.z);
        enemyEffect.GetComponent<ParticleSystem>().Play();
        SoundEffects.Instance.ShootSound();
    }

    public void GroundClick(Vector3 pos)
    {
        groundEffect.transform.position = new Vector3(pos.x, 1.5f, pos.z);
        groundEffect.GetComponent<ParticleSystem>().Play();
        SoundEffects.Instance.PlayClick();
    }
}
