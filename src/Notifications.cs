/// <summary>
/// Defines shared string keys for notifications, so the code posting them and its listeners use
/// identical names.
/// </summary>
public class Notifications
{
	public Notifications()
	{
	}
	
	public const string BOB_IS_ENTERED = "bobIsEntered";
	public const string BOB_IS_EXITED = "bobIsExited";
	public const string BOB_MUST_ENTER = "bobMustEnter";
	
	
	public const string MAGIC_FLY_AREA_ON = "magicFlyAreaOn";
	public const string MAGIC_FLY_AREA_OFF = "magicFlyAreaOff";
	public const string MAGIC_FLY_CLICKED = "magicFlyClicked";
}
