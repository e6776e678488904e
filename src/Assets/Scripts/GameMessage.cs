/// <summary>
/// Keys of the table messages InGameNotifier keeps while the table screen is away: their event codes,
/// under which InGameScreen reads them back.
/// </summary>
public enum GameMessage
{
    /// <summary>
    /// Each member's value is the event code itself, so it can serve as the key.
    /// </summary>
    PLAYER_TURN = MessageDef.OGID_GAME_TURN,
    PLAYER_ACTION = MessageDef.GLID_THREECARDS_PLAYER_ACTION,
}
