/*
 * Drives one native player handle through a fixed run: it opens the file named by the first
 * argument, prints duration, frame rate and state, plays briefly, stops, looks for the next scene,
 * then saves up to one second into the second argument. Every API call returns a status code, and
 * Check turns any non-zero status into a DVSMediaException carrying the given custom error. Main
 * catches that exception, prints it and returns 1. The static handle is shared with Get, so Create
 * must run before any Get.
 */
using System;
using System.Threading;
using CDVSMediaPlayer;
using static CDVSMediaPlayer.DVSMediaAPI;
using static CDVSMediaPlayer.DVSMediaException;

/// <summary>
/// Plays IN.y4m a moment, finds the next scene and saves the first second to OUT.y4m.
/// </summary>
class Program
{
	/// <summary>
	/// Matches the API's property getters: a handle and a ref slot for the value, returning a
	/// status code.
	/// </summary>
	delegate UInt32 Getter<T>(IntPtr Player, ref T Value);

	static IntPtr player;

	static void Check(UInt32 result, UInt64 customError, String operation)
	{
		if (result != 0)
			throw new DVSMediaException(result, customError, operation + " failed");
	}

	static T Get<T>(Getter<T> getter)
	{
		T value = default;
		// The delegate's method name becomes the operation text, so a failing getter reports which
		// API function failed.
		Check(getter(player, ref value), PlayerGetPropError, getter.Method.Name);
		return value;
	}

	static int Main(String[] args)
	{
		player = DVSMediaPlayerCreate(IntPtr.Zero);
		try
		{
			Check(DVSMediaPlayerOpenMedia(player, args[0]), PlayerOpenMediaError, "OpenMedia");
			Double duration = Get<Double>(DVSMediaPlayerGetDuration);
			Console.WriteLine($"{duration} s, {Get<Double>(DVSMediaPlayerGetFPS)} fps, {Get<EPlayerState>(DVSMediaPlayerGetState)}");
			Check(DVSMediaPlayerStartPlayback(player), PlayerStartStopError, "StartPlayback");
			Thread.Sleep(300);
			Check(DVSMediaPlayerStopPlayback(player), PlayerStartStopError, "StopPlayback");
			Console.WriteLine($"Stopped at {Get<Double>(DVSMediaPlayerGetCurrentTime)} s");
			// This status is not passed to Check. A non-zero result only prints the notice, and
			// the position is printed either way.
			if (DVSMediaPlayerSearchNextScene(player, ESensitive.SNORMAL) != 0)
				Console.Write("No scene change; ");
			Console.WriteLine($"at {Get<Double>(DVSMediaPlayerGetCurrentTime)} s");
			// Math.Min caps the span, so shorter media is saved whole. For example, a 0.8 s input
			// is saved from 0 to 0.8.
			Check(DVSMediaPlayerSaveMedia(player, 0, Math.Min(1, duration), args[1]), PlayerSaveError, "SaveMedia");
			EPlayerState state;
			// The loop polls every 50 ms and prints progress at least once. It ends as soon as the
			// state is no longer SAVE.
			do
			{
				Thread.Sleep(50);
				state = Get<EPlayerState>(DVSMediaPlayerGetState);
				Console.WriteLine($"Saved {Get<Double>(DVSMediaPlayerGetSaveMediaProgress)} %");
			}
			while (state == EPlayerState.SAVE);
			Check(DVSMediaPlayerCloseMedia(player), PlayerCloseMediaError, "CloseMedia");
			Check(DVSMediaPlayerClose(player), PlayerClosingError, "Close");
			return 0;
		}
		catch (DVSMediaException e)
		{
			Console.WriteLine($"{e.Message}: system error {e.SystemError}, custom error {e.CustomError}");
			return 1;
		}
	}
}
