// Stands in for the native share sheet: logs the text, link and image that would be shared.
using UnityEngine;

namespace SocialConnector
{
	public static class SocialConnector
	{
		public static void Share(string text, string url, string image_path)
		{
			Debug.Log("Share: " + text + "\nurl: " + url + "\nimage: " + image_path);
		}
	}
}
