/*
 * Turns tags in a translated text into their current values; TranslateManager runs every text it
 * hands out through the registered one.
 */
namespace ELDETEC
{
	public interface ITagProcessor
	{
		string Process(string text);
	}
}
