/*
 * Keeps the game's texts by key in Japanese, English and Korean. Read loads a text resource with
 * one entry a line: the key and the three texts, separated by tabs, where "\n" stands for a line
 * break; a later entry replaces an earlier one with the same key. GetText gives the text in
 * Config's language (English for any language but Japanese and Korean) with its tags filled by the
 * tag processor, and an unknown key comes back as it is. ApplyAllUIText gives every UI Text in the
 * scene, shown or hidden, whose text is a known key that key's text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELDETEC
{
	//! 翻訳テキスト管理クラス
	public class TranslateManager : Singleton<TranslateManager>
	{
		protected Dictionary<string, TranslateText> texts = new Dictionary<string, TranslateText>();
		protected ITagProcessor tagProcessor;

		public void SetTagProcessor(ITagProcessor processor)
		{
			tagProcessor = processor;
		}

		//---------------------------------------------------------------
		//! テキストリソースを読み込みます
		//---------------------------------------------------------------
		public void Read(string resource_path)
		{
			var asset = Resources.Load<TextAsset>(resource_path);
			foreach (var line in asset.text.Split('\n'))
			{
				var items = line.TrimEnd('\r').Split('\t');
				if (items.Length < 4) { continue; }
				texts[items[0]] = new TranslateText(unescape(items[1]), unescape(items[2]), unescape(items[3]));
			}
		}

		//---------------------------------------------------------------
		//! 現在の言語のテキストを取得します
		//---------------------------------------------------------------
		public string GetText(string key)
		{
			TranslateText t;
			if (!texts.TryGetValue(key, out t)) { return key; }

			string text = t.eng;
			if (Config.Language == SystemLanguage.Japanese)
			{
				text = t.jp;
			}
			else if (Config.Language == SystemLanguage.Korean)
			{
				text = t.kr;
			}
			return tagProcessor != null ? tagProcessor.Process(text) : text;
		}

		//---------------------------------------------------------------
		//! シーン中のすべてのUIテキストを翻訳します
		//---------------------------------------------------------------
		public void ApplyAllUIText()
		{
			// Hidden screens are reached from the roots of the live objects.
			var roots = new HashSet<Transform>();
			foreach (var t in Object.FindObjectsOfType<Transform>())
			{
				roots.Add(t.root);
			}
			foreach (var root in roots)
			{
				foreach (var ui_text in root.GetComponentsInChildren<Text>(true))
				{
					if (ui_text.text != null && texts.ContainsKey(ui_text.text))
					{
						ui_text.text = GetText(ui_text.text);
					}
				}
			}
		}

		private static string unescape(string text)
		{
			return text.Replace("\\n", "\n");
		}
	}
}
