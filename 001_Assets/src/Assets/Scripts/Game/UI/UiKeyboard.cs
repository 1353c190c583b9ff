/*
 * Holds the Alt, Ctrl and Shift modifier states as static flags shared by all code.
 */
namespace Assets.Scripts.Game.UI
{
	public class UiKeyboard
	{
		public static bool Alt;
		public static bool Ctrl;
		public static bool Shift;
	}
}
