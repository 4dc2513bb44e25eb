/*
 * Declares the entry points of the native DVSMediaPlayer.dll through platform invoke, together
 * with the enums those entry points read and write. DVSMediaPlayerCreate turns a window handle
 * into an opaque player handle, and every other import takes that handle as its first argument.
 * Each import returns a UInt32 status. Queries return their values through ref parameters, so the
 * caller must pass an initialised variable and read it after the call.
 */
using System;
using System.Runtime.InteropServices;

namespace CDVSMediaPlayer
{
	/// <summary>
	/// DVSMediaPlayer API class.
	/// </summary>
	public class DVSMediaAPI
	{																	   
		
		#region Dll Fanction imports... 

		/// <summary>
		/// The IntPtr returned here is the Player value that every import below expects.
		/// </summary>
		[DllImport("DVSMediaPlayer.dll")]   
		public static extern IntPtr DVSMediaPlayerCreate(IntPtr hWnd);		
		
		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerClose(IntPtr Player);

		/// <summary>
		/// FileName is marshalled as a pointer to a null-terminated UTF-16 string, so non-ASCII
		/// paths reach the native side unchanged.
		/// </summary>
		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerOpenMedia(IntPtr Player, 
				 [MarshalAs(UnmanagedType.LPWStr)] String FileName);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerCloseMedia(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerStartPlayback(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerStopPlayback(IntPtr Player);

		/// <summary>
		/// The ref enum goes across as a pointer to a 32-bit integer. A number outside 0 to 4
		/// written back still arrives, as an undefined EPlayerState value.
		/// </summary>
		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetState(IntPtr Player, 
														ref DVSMediaAPI.EPlayerState State);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetScreenMode(IntPtr Player, 
														ref DVSMediaAPI.EScreenMode ScreenMode);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerSetScreenMode(IntPtr Player, 
														   DVSMediaAPI.EScreenMode ScreenMode);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetProcessingMode(IntPtr Player, 
														ref DVSMediaAPI.EProcessingMode ProcessingMode);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerSetProcessingMode(IntPtr Player, 
															   DVSMediaAPI.EProcessingMode ProcessingMode);

		/// <summary>
		/// Boolean without a MarshalAs attribute is marshalled as a 4-byte Win32 BOOL, so the
		/// native side reads and writes an int, not a single byte.
		/// </summary>
		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetMute(IntPtr Player, ref Boolean Mute);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerSetMute(IntPtr Player, Boolean Mute);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerSeek(IntPtr Player, Double SeekTime);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerNextFrame(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerPrevFrame(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayeFirstFrame(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerLastFrame(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetDuration(IntPtr Player, ref Double Duration);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetCurrentTime(IntPtr Player, ref Double CurrentTime);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetFPS(IntPtr Player, ref Double FPS);

		/// <summary>
		/// Unlike DVSMediaPlayerSaveMedia, this call takes a start time and a finish time rather
		/// than a start time and a duration.
		/// </summary>
		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerDelete(IntPtr Player, 
											Double StartTime, Double FinishTime);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerUndoDelete(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerRedoDelete(IntPtr Player);

		/// <summary>
		/// The undo and redo counts come back as 16-bit values written through the pointer.
		/// </summary>
		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetUndoCount(IntPtr Player, ref Int16 UndoCount);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetRedoCount(IntPtr Player, ref Int16 RedoCount);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerSearchNextScene(IntPtr Player, 
																DVSMediaAPI.ESensitive sens);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerSearchPrevScene(IntPtr Player, 
															   DVSMediaAPI.ESensitive sens);

		/// <summary>
		/// The second Double is a duration, so saving from 10.0 for 5.0 covers the range from 10.0
		/// to 15.0. The file name is marshalled like the one in DVSMediaPlayerOpenMedia.
		/// </summary>
		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerSaveMedia(IntPtr Player, 
			Double StartTime, Double Duration, 
			[MarshalAs(UnmanagedType.LPWStr)] String strFilename
		);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerStopSaveMedia(IntPtr Player);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerGetSaveMediaProgress(IntPtr Player, 
																 ref Double SaveProgress);

		[DllImport("DVSMediaPlayer.dll")]
		public static extern UInt32 DVSMediaPlayerUpdateScreen(IntPtr Player);

		#endregion


		/// <summary>
		/// The values are int-backed and numbered implicitly from 0: PLAYBACK is 1 and SAVE is 4.
		/// Reordering or inserting a member changes the numbers exchanged with the native code.
		/// </summary>
		public enum EPlayerState
		{
			CLOSED = 0,
			PLAYBACK,
			PAUSED,
			SEARCH,
			SAVE
		};

		public enum EScreenMode
		{
			NORMAL = 0,
			PROCESSOR
		};

		/// <summary>
		/// Implicit numbering continues here too, so ROTATELEFT is 1 and ROTATEMIRROR270 is 7. It
		/// is passed by value to the setter and written back through ref by the getter.
		/// </summary>
		public enum EProcessingMode
		{
			NOTHING = 0,
			ROTATELEFT,
			ROTATERIGHT,
			ROTATE180,
			FLIPVERTICAL,
			FLIPHORIZONTAL,
			ROTATEMIRROR90,
			ROTATEMIRROR270
		};

		/// <summary>
		/// SLOW is 0, SNORMAL is 1 and SHIGHT is 2. They are passed by value to the scene search
		/// calls.
		/// </summary>
		public enum ESensitive
		{
			SLOW = 0,
			SNORMAL,
			SHIGHT
		};
	}
}
