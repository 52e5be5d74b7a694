/// <summary>
/// Ad point strings matching the list above TaltetixFacade.ShowFullScreenAd; the private
/// constructor prevents instances.
/// </summary>
public sealed class AdUnionFullAdPoints
{
    public const string GAME_START = "gamestart";
    public const string GAME_PAUSE = "gamepause";
    public const string GAME_EXIT = "gameexit";
    public const string GAME_GIFT = "gamegift";
    public const string GAME_DEFAULT = "gamedefault";
	
	private  AdUnionFullAdPoints() { }
	
}
