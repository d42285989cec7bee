/*
 * Exposes a static log file path together with static Write and Dump entry points.
 */
using UnityEngine;

namespace ELDETEC
{
	//! デバッグログ
	public class DebugLog : Singleton<DebugLog>
	{
		public static string fileName = "Temp/LogData.txt";

		public static void Write(string str)
		{
		}

		public static void Dump()
		{
		}
	}
}
