/// <summary>
/// The game's sprite for footer button parts, tinted with the button's state colour like any sprite.
/// </summary>
public class UICustomSprite : UISprite
{
}
