/*
 * Shows recent debug messages in an on-screen box, only in debug builds and while show is set.
 * Write stores each message with a lifetime and an increasing id. Each Update counts the lifetimes
 * down, drops expired messages and rebuilds the text in write order, and OnGUI draws that text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ELDETEC
{
	//---------------------------------------------------------------
	//! デバッグ用コンソールアイテム
	//---------------------------------------------------------------
	public struct DebugConsoleItem
	{
		public int life;
		public int id;

		public DebugConsoleItem(int life_, int id_)
		{
			life = life_;
			id = id_;
		}
	}

	//! デバッグ表示クラス
	public class DebugConsole : SingletonMonoBehaviour<DebugConsole>
	{
		public bool show = true;
		public int x = 5;
		public int y = 5;
		public int width = 200;
		public int height = 100;
		/// <summary>
		/// Counted in Update calls, so 180 keeps a message on screen for 180 frames before it is
		/// removed.
		/// </summary>
		public const int cLifeTime = 180;		//!< 表示アイテムのライフ

		private Dictionary<string, DebugConsoleItem> dict = new Dictionary<string, DebugConsoleItem>();
		private StringBuilder text = new StringBuilder();
		private int id;

		protected override void Awake()
		{
			base.Awake();
		}

		//! 更新
		private void Update()
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}

			if (!show) { return; }

			text.Length = 0;
			// Length is cleared first, because Capacity cannot be set below the current length.
			text.Capacity = 0;

			var removes = new List<string>();
			var keys = new List<string>(dict.Keys);
			// Lowest id first, so lines appear in the order they were last written.
			keys.Sort((key1, key2) => { return dict[key1].id - dict[key2].id; });
			foreach (var key in keys)
			{
				// Struct values in a dictionary cannot be changed in place, so the entry is
				// replaced.
				dict[key] = new DebugConsoleItem(dict[key].life - 1, dict[key].id);
				if (dict[key].life < 0)
				{
					removes.Add(key);
				}
				else
				{
					text.Append(key);
					text.Append("\n");
				}
			}
			foreach (var key in removes)
			{
				dict.Remove(key);
			}
		}

		//! Guiを描画
		public void OnGUI()
		{
			if (!Debug.isDebugBuild)
			{
				return;
			}

			if (!show) { return; }
			GUI.Box(new Rect(x, y, width, height), "");
			GUI.Label(new Rect(x + 5, y + 5, width - 10, height - 10), text.ToString());
		}

		//---------------------------------------------------------------
		//! ログを書き込みます
		//---------------------------------------------------------------
		public void Write(string str)
		{
			// Writing an existing message resets its life and moves it to the end.
			dict[str] = new DebugConsoleItem(cLifeTime, id++);
		}

		//---------------------------------------------------------------
		//! ログを書き込みます ログの生存時間を指定可能
		//---------------------------------------------------------------
		public void Write(string str, int life_time)
		{
			dict[str] = new DebugConsoleItem(life_time, id++);
		}

		public void Dump()
		{
		}
	}
}
