/*
 * Declares exception types for host selection, socket header parsing, unimplemented features and
 * wrong operations; each builds a fixed message prefix followed by the supplied detail.
 */
using UnityEngine;
using System;



public class NoSatisfiedHostAddrException : System.Exception {

    public NoSatisfiedHostAddrException()
        : base("No Available Rood Address to connect.")
    { } 
}

public class HeaderErrorException : System.Exception
{
    /// <summary>
    /// The raw data is embedded in the message, so the message grows with the input.
    /// </summary>
    public HeaderErrorException( string data)
        : base(" Parse Socket header error.(data:"+data+")")
    { 
    }
}

public class NoImplementException : System.Exception
{
	public NoImplementException( string desc)
		: base(" No implement for : " + desc)
	{ 
	}
}

public class WrongOperationException : System.Exception {
	public WrongOperationException( string tileId)
		: base(" Wrong Operation: " + tileId)
	{ 
	}
}
