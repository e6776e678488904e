/*
 * Exception for loading failures, tagged with whether login, player or hall data was involved,
 * plus an optional message placed in its text.
 */
using UnityEngine;
using System;

public class LoadingInfoException : System.Exception {
    
	public enum InfoType {LOGIN,PLAYER,HALL};

    public LoadingInfoException(InfoType type)
        : base("Loading Info Exception.(info type:" + type + ")")
    {
    }

    public LoadingInfoException(InfoType type,string msg)
        : base("Loading Info Exception.(info type:" + type + "| msg:"+msg+")")
    {
    }
}
