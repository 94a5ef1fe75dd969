using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SpeedControl.Tests
{
	public class SpeedControlTests
	{
		const string Hud = "Yellow at 240,680: ";

		// Runs the start with these typed lines, and SpeedControl.ini holding these [Config] lines, if any.
		static string Run(string config, params string[] lines)
		{
			if (config != null) File.WriteAllText("SpeedControl.ini", "[Config]\n" + config);
			TextReader input = Console.In;
			TextWriter output = Console.Out;
			StringWriter printed = new StringWriter();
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
	}
}
