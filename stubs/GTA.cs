// Stand-in for ScriptHookDotNet's GTA API and the game behind it: only what SpeedControl.cs calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace GTA
{
	public delegate void KeyEventHandler(object sender, KeyEventArgs e);
	public delegate void GraphicsEventHandler(object sender, GraphicsEventArgs e);
	public enum FontScaling { Pixel }

	public class KeyEventArgs : EventArgs
	{
		public readonly Keys Key;
		public KeyEventArgs(Keys key) { Key = key; }
	}

	public class GraphicsEventArgs : EventArgs
	{
		public readonly Graphics Graphics = new Graphics();
	}

	public class Graphics
	{
		public RectangleF GetRadarRectangle(FontScaling scaling)
		{
			// The game works this rectangle out from the screen resolution, whereas this stub
			// always gives the same one.
			return new RectangleF(40, 540, 200, 140);
		}

		public void DrawText(string text, float x, float y, Color color)
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} at {1},{2}: {3}", color.Name, x, y, text));
		}
	}

	public static class Game
	{
		public static void DisplayText(string text) { Console.WriteLine(text); }
		/// <summary>
		/// The duration is ignored here and the text is printed to the console, whereas the game
		/// shows it on screen for that many milliseconds.
		/// </summary>
		public static void DisplayText(string text, int milliseconds) { Console.WriteLine(text); }
	}

	public class Vehicle
	{
		public float Speed;
	}

	public class Ped
	{
		public Vehicle CurrentVehicle;
		public bool isInVehicle() { return CurrentVehicle != null; }
	}

	public class Player
	{
		public readonly Ped Character = new Ped();
	}

	public class SettingsFile
	{
		readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public SettingsFile(string path)
		{
			if (!File.Exists(path)) return;
			string category = "";
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				int equals = line.IndexOf('=');
				if (line.StartsWith("[") && line.EndsWith("]")) category = line.Substring(1, line.Length - 2);
				else if (equals > 0) Values[category + "/" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
			}
		}

		string GetValue(string name, string category)
		{
			string value;
			return Values.TryGetValue(category + "/" + name, out value) ? value : null;
		}

		public bool GetValueBool(string name, string category, bool defaultValue)
		{
			bool value;
			return bool.TryParse(GetValue(name, category), out value) ? value : defaultValue;
		}

		public Keys GetValueKey(string name, string category, Keys defaultValue)
		{
			Keys value;
			return Enum.TryParse(GetValue(name, category), true, out value) ? value : defaultValue;
		}

		public float GetValueFloat(string name, string category, float defaultValue)
		{
			float value;
			return float.TryParse(GetValue(name, category), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}
	}

	public class Script
	{
		internal readonly HashSet<Keys> HeldKeys = new HashSet<Keys>();
		public int Interval;
		public readonly SettingsFile Settings;
		public readonly Player Player = new Player();
		public event KeyEventHandler KeyDown;
		public event EventHandler Tick;
		public event GraphicsEventHandler PerFrameDrawing;

		public Script()
		{
			Settings = new SettingsFile(GetType().Name + ".ini");
		}

		public bool isKeyPressed(Keys key) { return HeldKeys.Contains(key); }

		internal void RaiseKeyDown(Keys key) { KeyDown?.Invoke(this, new KeyEventArgs(key)); }

		internal void RaiseTick() { Tick?.Invoke(this, EventArgs.Empty); }

		internal void RaiseDrawing() { PerFrameDrawing?.Invoke(this, new GraphicsEventArgs()); }
	}
}
