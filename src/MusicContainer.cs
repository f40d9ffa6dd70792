/*
 * Static calls forward to the AutoLoadManager singleton to start or stop the game music.
 */
using UnityEngine;
using Framework;

public class MusicContainer : AutoLoadManager<MusicContainer> 
{
	[SerializeField]
	private AudioClipInfo _music;

	public static void PlayMusic() 
	{
		MusicContainer.Instance.PlayGameMusic();
	}

	public static void StopMusic() 
	{
		MusicContainer.Instance.StopGameMusic();
	}

	private void PlayGameMusic()
	{
		// Plays only when stopped, so repeated calls do not restart the track, and resets the
		// listener volume to full.
		if(Music.Stopped) {
			AudioListener.volume = 1f;
			Music.Play(_music);
		}
	}

	private void StopGameMusic()
	{
		Music.Stop();
	}
}
