using System;
using UnityEngine;

// Gameplay time: stops while the game is paused without touching Time.timeScale, so UI animations keep running.
// In the global namespace because most of its callers don't import Framework.
public static class GameTime
{
	static bool _paused;

	public static float DeltaTime
	{
		get { return _paused ? 0f : Time.deltaTime; }
	}

	public static void Pause()
	{
		_paused = true;
	}

	public static void Resume()
	{
		_paused = false;
	}
}
