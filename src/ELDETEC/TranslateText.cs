/*
 * Holds one string per language, all set together by the constructor and left publicly writable.
 */
namespace ELDETEC {
	/// <summary>
	/// Translate text
	/// </summary>
	public class TranslateText {
		public string jp;
		public string eng;
		public string kr;

		public TranslateText( string jp_, string eng_, string kr_ ) {
			jp = jp_;
			eng = eng_;
			kr = kr_;
		}
	}
}
