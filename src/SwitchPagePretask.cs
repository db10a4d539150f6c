/// <summary>
/// Base of the pretasks a page hands to PageSwitchManager when it leaves for another page
/// (mission history, present box).
/// </summary>
public abstract class SwitchPagePretask : ConnectionTask
{
}
