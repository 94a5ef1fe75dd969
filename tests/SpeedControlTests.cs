/*
 * Drives the speed control script through the console host with typed lines and an optional
 * SpeedControl.ini, then checks the printed banner, HUD lines and accelerate and brake changes.
 * Each understood line ends in one tick and one drawing pass, so a HUD line is printed per line
 * only while the player is in a car and the script is on. Expected speeds match the typed speed ×
 * 3.6 in km/h with the fraction dropped: 5 gives 18, and 5.5 gives 19.8, shown as 19.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SpeedControl.Tests
{
	public class SpeedControlTests
	{
		/// <summary>
		/// 240 and 680 are the right and bottom edges of the stub's fixed radar rectangle (40 + 200
		/// and 540 + 140), which is where the HUD is expected when no position is set.
		/// </summary>
		const string Hud = "Yellow at 240,680: ";

		// Runs the start with these typed lines, and SpeedControl.ini holding these [Config] lines, if any.
		static string Run(string config, params string[] lines)
		{
			// The script loads its type name plus .ini, so this is the file it reads. The file is
			// deleted in the finally block so that a later test starts from the defaults.
			if (config != null) File.WriteAllText("SpeedControl.ini", "[Config]\n" + config);
			TextReader input = Console.In;
			TextWriter output = Console.Out;
			StringWriter printed = new StringWriter();
			// Main reads until ReadLine gives null, which happens after the last joined line, so
			// every run ends by itself.
			Console.SetIn(new StringReader(string.Join("\n", lines)));
			Console.SetOut(printed);
			try
			{
				GTA.Host.Main();
			}
			finally
			{
				Console.SetIn(input);
				Console.SetOut(output);
				File.Delete("SpeedControl.ini");
			}
			return printed.ToString();
		}

		// The printed lines that begin with start, without it, joined by commas.
		static string Only(string printed, string start)
		{
			return string.Join(",", printed.Split('\n').Where(line => line.StartsWith(start)).Select(line => line.Substring(start.Length)));
		}

		[Fact]
		public void StartLoadsDrawsAndHoldsAccelerate()
		{
			string printed = Run(null, "car 0", "NumPad8", "NumPad8", "hold W");
			Assert.StartsWith("SpeedControl by *ObteTec*\n", printed);
			Assert.EndsWith(Hud + "0 Km/h | 10\naccelerate down\n", printed);
		}

		[Fact]
		public void TicksRunWithAutostartOff()
		{
			string printed = Run("Autostart=false", "car 0", "hold W", "F8", "NumPad8", "NumPad8", "car 5");
			Assert.StartsWith("SpeedControl by *ObteTec*\naccelerate down\n", printed);
			Assert.EndsWith(Hud + "18 Km/h | 10\naccelerate up\n", printed);
		}

		[Fact]
		public void SettingsFileSetsMphKeyAndPosition()
		{
			string printed = Run("KPH=false\nKeySpeedPlus=Add\nTextX=10\nTextY=20", "car 0", "Add", "Add", "hold W", "car 4");
			Assert.EndsWith("accelerate down\nYellow at 10,20: 8 MPH | 10\n", printed);
		}

		[Fact]
		public void F8TurnsOffAndOn()
		{
			// The NumPad8 pressed while off is expected to leave the target at 0, as the last HUD
			// line shows.
			string printed = Run(null, "car 0", "F8", "NumPad8", "F8");
			Assert.EndsWith("| 0\nSpeedControl off\nSpeedControl on\n" + Hud + "0 Km/h | 0\n", printed);
		}

		[Fact]
		public void TargetStepsStayBetween0And260()
		{
			// From 0 the target goes to 5, then 10, then up by 10 at a time. The 28 presses reach
			// 260 on the 27th, and the 28th stays there, just as the fourth NumPad7 stays at 0.
			string[] lines = "car 0,NumPad8,NumPad8,NumPad8,NumPad7,NumPad7,NumPad7,NumPad7".Split(',').Concat(Enumerable.Repeat("NumPad8", 28)).ToArray();
			string targets = Only(Run(null, lines), Hud + "0 Km/h | ");
			Assert.StartsWith("0,5,10,20,10,5,0,0,5,10,20,", targets);
			Assert.EndsWith(",250,260,260", targets);
		}

		[Fact]
		public void HeldKeysPressTheGameKeysOnlyBelowTheTarget()
		{
			// With a target of 10, a speed of 2 is 7.2 km/h, below it, and 3 is 10.8 km/h, above
			// it, so accelerate and brake are each expected to go down and up twice.
			string printed = Run(null, "NumPad8", "NumPad8", "hold W", "car 2", "car 3", "car 2", "release W", "hold S", "car 3", "car 2", "release S");
			Assert.Equal("down,up,down,up", Only(printed, "accelerate "));
			Assert.Equal("down,up,down,up", Only(printed, "brake "));
		}

		[Fact]
		public void HeldKeysPassThroughWhileOff()
		{
			Assert.Equal("down,up", Only(Run(null, "car 30", "F8", "hold W", "release W"), "accelerate "));
		}

		[Fact]
		public void RightShiftReleasesAccelerate()
		{
			Assert.Equal("down,up", Only(Run(null, "NumPad8", "car 0", "hold W", "walk", "RShiftKey"), "accelerate "));
		}

		[Fact]
		public void HudShowsSpeedAndTargetInACarOnly()
		{
			string printed = Run(null, "NumPad8", "NumPad8", "NumPad8", "car 5.5", "walk");
			Assert.Equal("SpeedControl by *ObteTec*\n" + Hud + "19 Km/h | 20\n", printed);
		}
	}
}
