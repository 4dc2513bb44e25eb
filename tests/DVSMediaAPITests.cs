/*
 * Each xUnit test runs on a fresh instance. The constructor writes a 20-frame y4m into a new temp
 * directory and opens it on a new player, and Dispose closes that player and deletes the
 * directory. Ok and Fails assert a zero or non-zero status. Get reads one property and asserts
 * that the read succeeded. Frame turns the current time into a frame index, so assertions can be
 * written in frames. The tests cover state changes, stepping and seek bounds, delete with undo and
 * redo, scene search at the luma steps, and saving a span.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;
using static CDVSMediaPlayer.DVSMediaAPI;

namespace CDVSMediaPlayer.Tests
{
	/// <summary>
	/// Each test opens a .y4m, 8x8 at 25 fps: 5 frames of luma 16, 5 of 56, 10 of 200.
	/// </summary>
	public class DVSMediaAPITests : IDisposable
	{
		#region Fixture
		private delegate UInt32 Getter<T>(IntPtr Player, ref T Value);

		private readonly String dir = Directory.CreateTempSubdirectory().FullName;
		private readonly IntPtr player = DVSMediaPlayerCreate(IntPtr.Zero);

		public DVSMediaAPITests()
		{
			using (FileStream s = File.Create(dir + "/in.y4m"))
			{
				// F50:2 gives 25 fps. The whole header is 27 bytes, a figure SaveSpan relies on.
				s.Write("YUV4MPEG2 W8 H8 F50:2 C420\n"u8);
				for (int i = 0; i < 20; i++)
				{
					// 102 bytes holds the 6-byte "FRAME\n" marker, 64 luma bytes for 8x8, and two
					// 4x4 chroma planes of 16 bytes each. The chroma bytes stay zero.
					byte[] frame = new byte[102];
					"FRAME\n"u8.CopyTo(frame);
					// Only the 64 luma bytes after the marker are filled. Frames 0-4 get 16,
					// frames 5-9 get 56 and frames 10-19 get 200, so luma steps at frames 5 and
					// 10.
					Array.Fill(frame, (byte)(i < 5 ? 16 : i < 10 ? 56 : 200), 6, 64);
					s.Write(frame);
				}
			}
			Ok(DVSMediaPlayerOpenMedia(player, dir + "/in.y4m"));
		}

		public void Dispose()
		{
			DVSMediaPlayerClose(player);
			Directory.Delete(dir, true);
		}

		private static void Ok(UInt32 result)
		{
			Assert.Equal(0u, result);
		}

		private static void Fails(UInt32 result)
		{
			Assert.NotEqual(0u, result);
		}

		private T Get<T>(Getter<T> getter)
		{
			T value = default;
			Ok(getter(player, ref value));
			return value;
		}

		private Double Frame()
		{
			// Rounding absorbs floating error. For example, 0.4 s times 25 gives frame 10.
			return Math.Round(Get<Double>(DVSMediaPlayerGetCurrentTime) * 25);
		}

		private EPlayerState State()
		{
			return Get<EPlayerState>(DVSMediaPlayerGetState);
		}

		private String Counts()
		{
			// Formats the counts as "undo/redo", e.g. "1/0".
			return Get<Int16>(DVSMediaPlayerGetUndoCount) + "/" + Get<Int16>(DVSMediaPlayerGetRedoCount);
		}
		#endregion


		#region Jobs
		[Fact]
		public void CreateAndClose()
		{
			IntPtr other = DVSMediaPlayerCreate(IntPtr.Zero);
			Assert.NotEqual(IntPtr.Zero, other);
			Ok(DVSMediaPlayerClose(other));
		}

		[Fact]
		public void OpenAndCloseMedia()
		{
			Assert.Equal(EPlayerState.PAUSED, State());
			Ok(DVSMediaPlayerCloseMedia(player));
			Fails(DVSMediaPlayerOpenMedia(player, dir + "/none.y4m"));
			Assert.Equal(EPlayerState.CLOSED, State());
		}

		[Fact]
		public void PlayAndStop()
		{
			Ok(DVSMediaPlayerStartPlayback(player));
			Thread.Sleep(200);
			Assert.Equal(EPlayerState.PLAYBACK, State());
			Ok(DVSMediaPlayerStopPlayback(player));
			Double reached = Frame();
			// 200 ms at 25 fps is about 5 frames. The wide range allows for timing jitter.
			Assert.InRange(reached, 3, 19);
			Thread.Sleep(100);
			Assert.Equal(EPlayerState.PAUSED, State());
			// The position must not move once playback has stopped.
			Assert.Equal(reached, Frame());
		}

		[Fact]
		public void ModesReadBack()
		{
			DVSMediaPlayerSetScreenMode(player, EScreenMode.PROCESSOR);
			DVSMediaPlayerSetProcessingMode(player, EProcessingMode.FLIPVERTICAL);
			DVSMediaPlayerSetMute(player, true);
			Assert.Equal(EScreenMode.PROCESSOR, Get<EScreenMode>(DVSMediaPlayerGetScreenMode));
			Assert.Equal(EProcessingMode.FLIPVERTICAL, Get<EProcessingMode>(DVSMediaPlayerGetProcessingMode));
			Assert.True(Get<Boolean>(DVSMediaPlayerGetMute));
		}

		[Fact]
		public void SeekAndStep()
		{
			// Stepping back from frame 0 is expected to fail.
			Fails(DVSMediaPlayerPrevFrame(player));
			Ok(DVSMediaPlayerNextFrame(player));
			Assert.Equal(1, Frame());
			Ok(DVSMediaPlayerLastFrame(player));
			Fails(DVSMediaPlayerNextFrame(player));
			Ok(DVSMediaPlayerPrevFrame(player));
			// LastFrame lands on frame 19, so one step back gives 18.
			Assert.Equal(18, Frame());
			Ok(DVSMediaPlayeFirstFrame(player));
			Assert.Equal(0, Frame());
			Ok(DVSMediaPlayerSeek(player, 0.41));
			// 0.81 s is past the 0.8 s duration. The failed seek must leave the player at frame
			// 10, set by 0.41 s (10.25 rounds to 10).
			Fails(DVSMediaPlayerSeek(player, 0.81));
			Assert.Equal(10, Frame());
		}

		[Fact]
		public void DurationTimeAndFPS()
		{
			Assert.Equal(25, Get<Double>(DVSMediaPlayerGetFPS));
			Assert.Equal(0.8, Get<Double>(DVSMediaPlayerGetDuration), 6);
			Assert.Equal(0, Frame());
		}

		[Fact]
		public void DeleteUndoRedo()
		{
			Ok(DVSMediaPlayerLastFrame(player));
			// A zero-length span is expected to be rejected.
			Fails(DVSMediaPlayerDelete(player, 0.4, 0.4));
			Ok(DVSMediaPlayerDelete(player, 0, 0.4));
			Assert.Equal("1/0", Counts());
			Ok(DVSMediaPlayerUndoDelete(player));
			Assert.Equal("0/1", Counts());
			Fails(DVSMediaPlayerUndoDelete(player));
			Ok(DVSMediaPlayerRedoDelete(player));
			Assert.Equal("1/0", Counts());
			Assert.Equal(0.4, Get<Double>(DVSMediaPlayerGetDuration), 6);
			// Ten frames remain after deleting 0 to 0.4 s, so the player, which was at the last
			// frame, ends on frame 9.
			Assert.Equal(9, Frame());
			// Every remaining frame has luma 200, so there is no earlier scene to find.
			Fails(DVSMediaPlayerSearchPrevScene(player, ESensitive.SHIGHT));
		}

		[Fact]
		public void SearchScenes()
		{
			Ok(DVSMediaPlayerSearchNextScene(player, ESensitive.SLOW));
			// With SLOW sensitivity, the test expects the search from frame 0 to pass the 16-to-56
			// step at frame 5 and stop at the 200 step at frame 10.
			Assert.Equal(10, Frame());
			Ok(DVSMediaPlayerSearchPrevScene(player, ESensitive.SNORMAL));
			// Frame 5 is the first scene change, so searching back again fails and the position
			// stays at 5.
			Fails(DVSMediaPlayerSearchPrevScene(player, ESensitive.SHIGHT));
			Assert.Equal(5, Frame());
		}

		[Fact]
		public void SaveSpan()
		{
			// Stopping fails while no save is running.
			Fails(DVSMediaPlayerStopSaveMedia(player));
			Ok(DVSMediaPlayerSaveMedia(player, 0.2, 0.4, dir + "/out.y4m"));
			Assert.True(SpinWait.SpinUntil(() => State() == EPlayerState.PAUSED, 5000));
			Assert.Equal(100, Get<Double>(DVSMediaPlayerGetSaveMediaProgress));
			// The expected size is the 27-byte header plus ten 102-byte frames.
			Assert.Equal(27 + 10 * 102, new FileInfo(dir + "/out.y4m").Length);
		}

		[Fact]
		public void UpdateScreen()
		{
			Ok(DVSMediaPlayerUpdateScreen(player));
			Ok(DVSMediaPlayerCloseMedia(player));
			// Once the media is closed, a screen update is expected to fail.
			Fails(DVSMediaPlayerUpdateScreen(player));
		}
		#endregion
	}
}
