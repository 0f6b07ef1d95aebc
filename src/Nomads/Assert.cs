/*
 * Runtime assertions: when a check fails, HandleMistake pauses the Unity editor with Debug.Break
 * and then throws an exception whose message starts with "Assertion Error: ".
 */
using System.Diagnostics;


namespace Nomads
{
	public static class Assert
	{

		public static void Mustbe(bool condition, string mistakeDetails)
		{
			if (!condition)
			{
				HandleMistake(mistakeDetails);
			}
		}

		public static void MustNotbe(bool condition, string mistakeDetails)
		{			
			if (condition)
			{				
				HandleMistake(mistakeDetails);
			}
		}

		private static void HandleMistake(string mistakeDetails)
		{
			//断点以便开发时排查错误原因			
			UnityEngine.Debug.Break();
			throw new System.Exception("Assertion Error: " + mistakeDetails);
		}

	}
}
