/// <summary>
/// A NetCommand sent to the main server instead of the player's shard.
/// </summary>
internal class MainNetCommand : NetCommand
{
    public MainNetCommand()
    {
        ShardCommand = false;
    }
}
