/*
 * Enumerates HTTP request states: waiting, reading, done or timed out.
 */
using System.Threading;
using Ionic.Zlib;
using LitJson;

namespace HTTP
{
	public enum RequestState
	{
		Waiting = 0,
		Reading = 1,
		Done = 2,
		Timeout = 3,
	};
}
