/*
 * Console entry point that only writes the word Test to standard output.
 */
using System;

namespace AssemblyCSharp
{
	public class TestMain
	{
		public static void Main (string[] args)
		{
			Console.WriteLine ("Test");
		}
	}
}
