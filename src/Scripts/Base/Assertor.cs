/*
 * Provides Assert overloads whose bodies are empty, so calls check nothing.
 */
using UnityEngine;

public static class Assertor {

    public static void Assert(this object obj, bool condition)
    {
    }

	public static void Assert(this Object obj, bool condition)
	{
	}

	public static void Assert(bool condition)
	{
	}
}
