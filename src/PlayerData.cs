/// <summary>
/// Player name and server address, saved to and loaded from JSON by Menu.
/// </summary>
public class PlayerData
{
    public string playerName;
    public string IPAddress;
}
