/*
 * Plays one-shot sound effects through a single AudioSource, reached through the static Instance.
 * Every clip goes through MakeSound, which plays nothing while GameController.soundsEnabled is
 * false.
 */
using UnityEngine;

public class SoundEffects : MonoBehaviour
{
    public static SoundEffects Instance;

    public AudioSource audioSource;
    public AudioClip clickSound;
    public AudioClip pickUpSound;
    public AudioClip popUpSound;
    public AudioClip shootSound;
    public AudioClip bombSound;
    public AudioClip resultSound;
    public AudioClip resultFailedSound;
    public AudioClip collisionSound;
    public AudioClip obstacleSound;
    float clipEnd;

    private void Awake()
    {
        Instance = this;
        // The AudioSource on this object replaces any source set in the Inspector.
        audioSource = GetComponent<AudioSource>();        
    }

    void Start()
    {

    }

    /// <summary>
    /// A new collision sound starts only after the previous one ends, so collisions arriving during
    /// a 0.5 s clip play it only once.
    /// </summary>
    public void PlayCollision()
    {
        if (Time.time > clipEnd)
        {
            MakeSound(collisionSound);
            clipEnd = Time.time + collisionSound.length;
        }            
    }

    public void PlayClick()
    {        
      MakeSound(clickSound);      
    }

    public void PopUpSound() {
        MakeSound(popUpSound);
    }

    public void ResultSound() {
        MakeSound(resultSound);
    }

    public void ResultFailedSound() {
        MakeSound(resultFailedSound);
    }
    
    public void ObstacleSound() {
        MakeSound(obstacleSound);
    }

    public void ShootSound() {
        MakeSound(shootSound);
    }

    public void PickUpSound() {
        MakeSound(pickUpSound);
    }

    public void BombSound() {
        MakeSound(bombSound);
    }

    void MakeSound(AudioClip originalClip) {
       if (GameController.soundsEnabled)
            {
                // PlayOneShot lets clips overlap instead of cutting each other off.
                audioSource.PlayOneShot(originalClip);
            }
    }

        
}
