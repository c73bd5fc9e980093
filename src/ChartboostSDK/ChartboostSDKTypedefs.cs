using System.Collections.Generic;

namespace ChartboostSDK
{
	/// <summary>
	/// Whenever your Chartboost clicks fail, this delegate returns an error and a string
	/// referencing the URL that attempted to open.
	/// </summary>
	public enum CBClickError
	{
		/// <summary>
		/// The URL is formatted incorrectly.
		/// </summary>
		UriInvalid = 0,	
		/// <summary>
		/// We received a response from the server, but there's a problem with the URL.
		/// </summary>
		UriUnrecognized,		
		/// <summary>
		/// Age gate failed.
		/// </summary>
		AgeGateFailure,		
		/// <summary>
		/// Chartboost's internal configuration is incorrect. Setting to this error avoids confusing users and allows us to be aware of the error.
		/// </summary>
		Internal,			
	};

	/// <summary>
	/// List of the types of levels supported in game
	/// </summary>
	public enum CBLevelType
	{
		/// <summary>
		/// The start of the range for declaring level type.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1,	
		/// <summary>
		/// Current area.
		/// </summary>
		CURRENT_AREA = 2,			
		/// <summary>
		/// User in game character level.
		/// </summary>
		CHARACTER_LEVEL = 3,		
		/// <summary>
		/// User moves from one level to another.
		/// </summary>
		OTHER_SEQUENTIAL = 4,		
		/// <summary>
		/// User doesn't move from one level to another (resets back).
		/// </summary>
		OTHER_NONSEQUENTIAL = 5,	
	};

	/// <summary>
	/// iOS 7 only. Controls behavior of the status bar.
	/// </summary>
	public enum CBStatusBarBehavior
	{
		/// <summary>
		/// Default. Status bar and button visibility are left-untouched.
		/// </summary>
		Ignore = 0,
		/// <summary>
		/// iOS 7 only. All overlay buttons are hidden if the status bar is hidden, otherwise shown when the status bar is shown.
		/// </summary>
		RespectButtons,			
		/// <summary>
		/// iOS 7 only. Status bar and button visibility are both determined with status bar touches.
		/// </summary>
		Respect,				
	};
}
