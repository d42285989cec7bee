/*
 * Gives a plain class one shared instance, created the first time Instance is read.
 */
namespace ELDETEC
{
	//! シングルトン基底クラス
	public class Singleton<T> where T : class, new()
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
				}
				return instance;
			}
		}
	}
}
