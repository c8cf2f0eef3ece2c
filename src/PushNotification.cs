// Stand-in for the platform's push notification service (the device registration and its token).
// It registers nothing: the device gets no token and no notifications.

/// <summary>
/// The device's push notification registration.
/// </summary>
public static class PushNotification
{
	/// <summary>
	/// The token the platform gave this device; null while none was given.
	/// </summary>
	public static string Token { get; private set; }

	/// <summary>
	/// Asks the platform for notifications; this stand-in asks nothing.
	/// </summary>
	public static void Register()
	{
	}

	/// <summary>
	/// Clears notifications shown on the device; there are none.
	/// </summary>
	public static void ClearRemoteNotifications()
	{
	}
}
