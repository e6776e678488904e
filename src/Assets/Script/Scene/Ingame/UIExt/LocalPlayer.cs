/*
 * Models a player's data: LSPlayer creates an LSPlayerInfo, and LSNpc fills in its name, coins and
 * seat. LSPlayerInfo exposes typed properties that read and write string-keyed values through its
 * base class's GET and SET, each with a default.
 */
using UnityEngine;

public class LSNpc : LSPlayer
{
    /// <summary>
    /// Works only because the LSPlayer constructor runs first and creates playerInfo.
    /// </summary>
    public LSNpc(string name, long golds,int seat)
    {
        playerInfo.username = name;
        playerInfo.golds = golds;
        playerInfo.seat = seat;
    }
}

public class LSPlayer
{
    public LSPlayerInfo playerInfo;

    public LSPlayer()
    {
        playerInfo = new LSPlayerInfo();
    }

}

public class LSPlayerInfo : DependencyBean
{
    public LSPlayerInfo() 
    {
        
    }

    public int seat
    {
        get{
            return GET<int>("pos", 0);
        }
        set{
            SET("pos", value);
        }
    }

    public long golds
    {
        get{
             // Reads "nCoins" as an int, with 0 as the default, then returns it as a long through
             // ToString and Parse.
             return long.Parse(GET<int>("nCoins", 0).ToString());
        }
        set{
            SET("nCoins", value);
        }
    }


    public string username
    {
        get{
            return GET<string>("un", string.Empty);
        }
        set{
            SET("un", value);
        }
    }

    public int uid
    {
        get{
            // Reads uid as a string, so int.Parse throws if the stored text is not an integer.
            return int.Parse(GET<string>("uid" , "0"));
        }
        set{
            SET("uid", value);
        }
    }

    public long allGolds
    {
        get{
            return long.Parse(GET<string>("golds", "0"));
        }
        set{
            SET("golds", value);
        }
    }

    public string sex
    {
        get{
            return GET<string>("csex", "m");
        }
        set{
            SET("csex", value);
        }
    }
   
}
