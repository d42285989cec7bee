/*
 * Named only by a using alias in StockFieldController; it holds nothing.
 */
namespace ELDETEC
{
	public static class PlayerPrefsEx
	{
	}
}
