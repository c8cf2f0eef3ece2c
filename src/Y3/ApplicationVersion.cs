/*
 * Holds the app version string, sent by ApplicationInitialize as the X-APP-VERSION header.
 */
namespace Y3 {
	public static class ApplicationVersion  {
	    public static string Number = "1.0.0";
	}

}
