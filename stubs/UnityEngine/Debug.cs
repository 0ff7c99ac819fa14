// Stand-in for UnityEngine (not served by any registry): Debug writes to the console.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
	}
}
