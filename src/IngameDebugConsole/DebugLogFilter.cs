namespace IngameDebugConsole
{
	/// <summary>
	/// It is possible to filter debug log popup messages according to their log type.
	/// </summary>
	public enum DebugLogFilter
	{
		/// <summary>
		/// No debug log popups will be shown
		/// </summary>
		None = 0,

		/// <summary>
		/// Debug log popups will only be shown for Log messages
		/// </summary>
		Info = 1 << 0,
		
		/// <summary>
		/// Debug log popups will only be shown for Warning messages
		/// </summary>
		Warning = 1 << 1,
		
		/// <summary>
		/// Debug log popups will only be shown for Error and Exception messages
		/// </summary>
		Error = 1 << 2, // In Unity, we can't separate Error and Exception messages from each other

		/// <summary>
		/// Debug log popups will be shown for Log, Warning and Error messages
		/// </summary>
		All = Info | Warning | Error
	}
}
