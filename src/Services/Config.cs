public static class Config
{
	// Set by Main once the publisher's SDK has started
	public static bool mobileSDKInitialized = false;
}
