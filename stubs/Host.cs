// Stand-in for the game and ScriptHookDotNet's host: creates the script and plays the game's part from typed lines.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GTA
{
	public static class Host
	{
		[DllImport("user32.dll")]
		static extern bool isScanHeld(byte bScan);

		static readonly byte[] ScanCodes = { 0x36, 0x2B };
		static readonly string[] Controls = { "accelerate", "brake" };

		public static void Main()
		{
			bool[] held = new bool[ScanCodes.Length];
			foreach (byte scan in ScanCodes) SpeedControl.SpeedControl.keybd_event(0, scan, 0x0002, UIntPtr.Zero);
			Script script = new SpeedControl.SpeedControl();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(' ');
				Keys key;
				float speed;
				if (words.Length == 2 && words[0] == "car" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
				{
					script.Player.Character.CurrentVehicle = new Vehicle { Speed = speed };
				}
				else if (line.Trim() == "walk")
				{
					script.Player.Character.CurrentVehicle = null;
				}
				else if (words.Length == 2 && words[0] == "hold" && Enum.TryParse(words[1], out key))
				{
					script.HeldKeys.Add(key);
					script.RaiseKeyDown(key);
				}
				else if (words.Length == 2 && words[0] == "release" && Enum.TryParse(words[1], out key))
				{
					script.HeldKeys.Remove(key);
				}
				else if (words.Length == 1 && Enum.TryParse(words[0], out key))
				{
					script.RaiseKeyDown(key);
				}
				else
				{
					Console.WriteLine("Not understood: " + line);
					continue;
				}
				// The game raises Tick on a timer and the drawing event every frame. This host
				// raises each of them once, and only after a line it understood.
				script.RaiseTick();
				script.RaiseDrawing();
				for (int i = 0; i < ScanCodes.Length; i++)
				{
					if (isScanHeld(ScanCodes[i]) == held[i]) continue;
					held[i] = !held[i];
					Console.WriteLine(Controls[i] + (held[i] ? " down" : " up"));
				}
			}
		}
	}
}
