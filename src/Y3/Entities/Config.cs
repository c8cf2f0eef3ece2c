/*
 * Immutable value that keeps the API path passed to its constructor.
 */
using biscuit.Network;

namespace Y3.Entities
{
	public struct Config
	{
		public readonly string apiPath;

		public Config(string apiPath, string stubPath, int env = 0)
		{
			this.apiPath     = apiPath;
		}
	}
}
