/// <summary>
/// A label drawn with a vertical colour gradient; the gradient is drawing only, so it keeps what
/// the game sets like any label. Kept apart from UILabel so pages can treat it on its own.
/// </summary>
public class UIGradientLabel : UILabel
{
}
