/*
 * Defines an exception that carries two unsigned 64-bit codes, a system error and a custom error,
 * with an optional message. The constants list the custom error codes. Both codes are fixed when
 * the exception is constructed and are exposed through read-only properties.
 */
using System;

namespace CDVSMediaPlayer
{
	/// <summary>
	/// Class for DVSMediaPLayerAPI exception.
	/// </summary>
	public class DVSMediaException : Exception
	{
		/// <summary>
		/// These are const, so their values are copied into any assembly that uses them. Changing a
		/// value therefore requires recompiling those callers.
		/// </summary>
		public const UInt64 Success						= 0;
		public const UInt64 PlayerClosingError			= 1;
		public const UInt64 PlayerOpenMediaError		= 2;
		public const UInt64 PlayerCloseMediaError		= 3;
		public const UInt64 PlayerStartStopError		= 4;
		public const UInt64 PlayerGetPropError			= 5;
		public const UInt64 PlayerSetPropError			= 6;
		public const UInt64 PlayerSeekError				= 7;
		public const UInt64 PlayerDeleteError			= 8;
		public const UInt64 PlayerUndoRedoError			= 9;
		public const UInt64 PlayerSearchError			= 10;
		public const UInt64 PlayerSaveError				= 11;
		public const UInt64 PlayerUpdateScreenError		= 12;
		public const UInt64 DllModuleNotLoaded			= 22;
		public const UInt64 DllMethodNotLoaded			= 23;
		public const UInt64 DllMethodDelegateNotCreated	= 24;


		#region Private members
		/// <summary>
		/// Both fields are set only in the constructors, so an exception's codes cannot change
		/// after it is thrown.
		/// </summary>
		private UInt64 systemError;
		private UInt64 customError;
		#endregion


		#region Construction/Destruction

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="systemError">
		/// System error.
		/// </param>
		/// <param name="customError">
		/// Custom error.
		/// </param>
		public DVSMediaException(UInt64 systemError, UInt64 customError)
		{
			// This constructor uses the base Exception constructor, so Message returns the
			// framework's default text.
			this.systemError = systemError;
			this.customError = customError;
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="systemError">
		/// System error.
		/// </param>
		/// <param name="customError">
		/// Custom error.
		/// </param>
		/// <param name="errorMessage">
		/// Error Message.
		/// </param>
		public DVSMediaException(UInt64 systemError, UInt64 customError, String errorMessage)
			: base(errorMessage)
		{
			// The message was handed to the base class, so Message returns errorMessage.
			this.systemError = systemError;
			this.customError = customError;
		}
		#endregion


		#region Public properties
		/// <summary>
		/// Compare this value against the constants above.
		/// </summary>
		public UInt64 CustomError
		{
			get { return customError; } 
		}
		
		/// <summary>
		/// No constants are defined for this code.
		/// </summary>
		public UInt64 SystemError 
		{
			get { return systemError; } 
		}
		#endregion
	}															   
}
