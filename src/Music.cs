/*
 * Plays a chosen clip on the AudioSource attached to the same object, replacing whatever clip was
 * playing.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	public AudioClip startMusic;

	public AudioClip levelMusic;

	public AudioClip[] musicList;

	public static Music Instance;

	private int i;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void PlayStartMusic()
	{
		GetComponent<AudioSource>().clip = startMusic;
		GetComponent<AudioSource>().Play();
	}

	public void PlayLevelMusic()
	{
		GetComponent<AudioSource>().clip = levelMusic;
		GetComponent<AudioSource>().Play();
	}

	public void PlayRandomMusic()
	{
		// The int overload excludes the upper bound, so i is a valid index; an empty musicList
		// throws on the next line.
		i = Random.Range(0, musicList.Length);
		GetComponent<AudioSource>().clip = musicList[i];
		GetComponent<AudioSource>().Play();
	}
}
