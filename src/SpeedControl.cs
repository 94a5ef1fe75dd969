/*
 * Turns the configured accelerate and brake keys into a speed limiter for the player's vehicle.
 * Every 25 ms tick, and on each key press, either SpeedControlOn or SpeedControlOff acts,
 * depending on bSpeedCon. When on, synthetic presses of two scan codes are sent only while the
 * vehicle is slower than FixSpeed. When off, those scan codes simply follow the configured keys.
 * The plus and minus keys step the target, and gfxDraw shows the current and target speed beside
 * the radar while the limiter is enabled.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using GTA;

namespace SpeedControl
{
   public class SpeedControl : Script
   {
	/// <summary>
	/// Flag that makes keybd_event send a key release instead of a press.
	/// </summary>
	const uint KEYEVENTF_KEYUP =  0x0002;
      [ DllImport( "user32.dll", SetLastError=true ) ]
      public static extern void keybd_event( byte bVk, byte bScan, 
      uint dwFlags, UIntPtr dwExtraInfo );

      private bool bSpeedCon;
      private float TextX;
      private float TextY;
	private bool Kph = true;
	Keys AccelerateKey;
	Keys BrakeKey;
	Keys KeySpeedP;
	Keys KeySpeedM;
	/// <summary>
	/// Target speed in the same units as CurrentVehicle.Speed, which it is compared with directly.
	/// </summary>
	private float FixSpeed = 0.00f;
	/// <summary>
	/// Shown target in km/h or mph, as chosen by Kph; stays within 0 to 260 and steps 0, 5, 10, 20,
	/// 30 and so on.
	/// </summary>
	int FixSpeedInt = 0;

	public SpeedControl()
	{
		Game.DisplayText("SpeedControl by *ObteTec*", 3000);

		bSpeedCon     = Settings.GetValueBool("Autostart", "Config", true);
		Kph            = Settings.GetValueBool("KPH", "Config", true);
		AccelerateKey = Settings.GetValueKey("AccelerateKey", "Config", Keys.W);
		BrakeKey = Settings.GetValueKey("BrakeKey", "Config", Keys.S);
		KeySpeedP = Settings.GetValueKey("KeySpeedPlus", "Config", Keys.NumPad8);
		KeySpeedM = Settings.GetValueKey("KeySpeedMinus","Config", Keys.NumPad7);

		// Milliseconds between Tick calls, so the synthetic key state is refreshed about forty
		// times a second.
		Interval = 25;
		KeyDown += new GTA.KeyEventHandler(SpeedControlFixSpeed_KeyDown);
		KeyDown += new GTA.KeyEventHandler(SpeedControl_KeyDown);
		KeyDown += new GTA.KeyEventHandler(SpeedControlShift);
		KeyDown += new GTA.KeyEventHandler(SpeedControlOn);
		Tick += new EventHandler(SpeedControlOn);
		Tick += new EventHandler(SpeedControlOff);

		PerFrameDrawing += new GraphicsEventHandler(gfxDraw);
	}

	private void SpeedControl_KeyDown(object sender, GTA.KeyEventArgs e)
	{
	    if (e.Key == Keys.F8) 
	    {
		bSpeedCon = !bSpeedCon;
		if (bSpeedCon)
		{
		   Game.DisplayText("SpeedControl on");
		} 
		else 
		{
		   Game.DisplayText("SpeedControl off");
		}
	    }	    
	}
	
	private void SpeedControlShift(object sender, GTA.KeyEventArgs e)
	{
	   if (e.Key == Keys.RShiftKey)
	   keybd_event( 0, 0x36, KEYEVENTF_KEYUP, UIntPtr.Zero );
	}

	private void SpeedControlFixSpeed_KeyDown(object sender, GTA.KeyEventArgs e)
	{
	if (!bSpeedCon) return;
	if (e.Key == KeySpeedP)
	   {
		if (FixSpeedInt < 260)
		{
			if (Kph == true)
			{
				   // The >= 10 test comes before the == 5 and == 0 tests so that one press moves
				   // only one step; in the opposite order, 0 would cascade to 5, then 10, then 20.
				   // Example: at 10 km/h, FixSpeed goes from 2.8 to 5.6 and FixSpeedInt to 20.
				   if ( ( FixSpeedInt == 10) || ( FixSpeedInt > 10) )
				   	{
				   		FixSpeed += 2.8f; // Plus 10Km/h
				   		FixSpeedInt += 10;
				   	}
				   if ( FixSpeedInt == 5)
				   	{
				   		FixSpeed = 2.8f; // Min 10 Km/h
				   		FixSpeedInt += 5;
				   	}
				   if ( FixSpeedInt == 0)
				   	{
				   		FixSpeed = 1.4f; // Min 5 Km/h
				   		FixSpeedInt += 5;
				   	}
			}
			else
			{
				   if ( ( FixSpeedInt == 10) || ( FixSpeedInt > 10) )
				   	{	
				   		FixSpeed += 4.48f; // Plus 10Mp/h
				   		FixSpeedInt += 10;
				   	}
				   if ( FixSpeedInt == 5)
				   	{	
				   		FixSpeed = 4.48f; // Min 10 Mp/h
				   		FixSpeedInt += 5;
				   	}
				   if ( FixSpeedInt == 0)
				   	{	
				   		FixSpeed = 2.24f; // Min 5 Mp/h
				   		FixSpeedInt += 5;
				   	}
			}
		}
	   }

	if (e.Key == KeySpeedM)
	   {
		// Reverses the plus steps: values above 10 drop by 10, 10 falls to 5 and 5 falls to 0. At
		// 10 and 5, FixSpeed is set to the exact low value rather than reduced, so rounding drift
		// from repeated adds is cleared there.
		if (FixSpeedInt > 0 )
		{
		  	 if (Kph == true)
		   	 {
			   	if (FixSpeedInt > 10)
			   	{
			   		FixSpeed -= 2.8f; // Minus 10Km/h
			   		FixSpeedInt -= 10;
		   		} 
			   	else
			   	{
			   		if (FixSpeedInt == 10)
			   		{
			   			FixSpeed = 1.4f; // 5Km/h
			   			FixSpeedInt -= 5;
			   		}
					else if (FixSpeedInt == 5)
					{
				   		FixSpeed = 0.00f; // 0Km/h
				   		FixSpeedInt -= 5;
		   			}
				}
		   	 }
		   	 else
		   	 {	
			  		if (FixSpeedInt > 10)
			   		{
				   		FixSpeed -= 4.48f; // Minus 10 Mp/h
				   		FixSpeedInt -= 10;
		   			} 
		   				else
			   	{
			   		if (FixSpeedInt == 10)
			   		{
			   			FixSpeed = 2.24f; // 5 Mp/h
			   			FixSpeedInt -= 5;
			   		}
					else if (FixSpeedInt == 5)
					{
				   		FixSpeed = 0.00f; // 0Mp/h
				   		FixSpeedInt -= 5;
		   			}
				}
		    }
		}
	  }
	}

	private void SpeedControlOn(object sender, EventArgs e)
	{
	    if (!bSpeedCon) return;

	    if (Player.Character.isInVehicle())
	    {
			if (isKeyPressed(AccelerateKey))
			{   
				// Holds the accelerate scan code down only below the target; at or above it the
				// code is released, and with FixSpeed at 0 it is never pressed.
				if (Player.Character.CurrentVehicle.Speed < FixSpeed)
				{
					keybd_event( 0, 0x36, 0, UIntPtr.Zero );
				} else {
					keybd_event( 0, 0x36, KEYEVENTF_KEYUP, UIntPtr.Zero);
				}
			} else {
				keybd_event( 0, 0x36, KEYEVENTF_KEYUP, UIntPtr.Zero );
			}

			// Braking uses the same below-target test, so it is passed on only while the vehicle
			// is slower than FixSpeed.
			if (isKeyPressed(BrakeKey))
			{   
				if (Player.Character.CurrentVehicle.Speed < FixSpeed)
				{
					keybd_event(0, 0x2B, 0, UIntPtr.Zero);
				} else {
					keybd_event(0, 0x2B, KEYEVENTF_KEYUP, UIntPtr.Zero);
				}
			} else {
				keybd_event(0, 0x2B, KEYEVENTF_KEYUP, UIntPtr.Zero);
			}
	}
    }

	/// <summary>
	/// With the limiter off, the scan codes simply mirror the configured keys on each tick.
	/// </summary>
	private void SpeedControlOff(object sender, EventArgs e)
	{
	    if (bSpeedCon) return;

	    if (Player.Character.isInVehicle())
	    {
		if (isKeyPressed(AccelerateKey))
		{   keybd_event( 0, 0x36, 0, UIntPtr.Zero );	
		} else {
		keybd_event( 0, 0x36, KEYEVENTF_KEYUP, UIntPtr.Zero );
		}

		if (isKeyPressed(BrakeKey))
		{   keybd_event(0, 0x2B, 0, UIntPtr.Zero);	
		} else {
		keybd_event(0, 0x2B, KEYEVENTF_KEYUP, UIntPtr.Zero);
		}
	}
    }


	public void gfxDraw(object sender, GraphicsEventArgs e)
	{
	    if (!Player.Character.isInVehicle() || bSpeedCon == false) return;

		RectangleF RadarRect = e.Graphics.GetRadarRectangle(FontScaling.Pixel);

		float DefaultTextX = RadarRect.X + RadarRect.Width * 1.00f;
		float DefaultTextY = RadarRect.Y + RadarRect.Height;

		// Settings are reread on every frame; without TextX or TextY entries, the text sits at the
		// radar's right edge and bottom.
		TextX = Settings.GetValueFloat("TextX", "Config", DefaultTextX);
		TextY = Settings.GetValueFloat("TextY", "Config", DefaultTextY);
		// Speed times 3.6 gives km/h and times 2.2369 gives mph, truncated by the int cast; for
		// example, 10 shows as 36 Km/h.
		if (Kph 	== true) { e.Graphics.DrawText( (int)(Player.Character.CurrentVehicle.Speed * 3.6f) + " Km/h | " + FixSpeedInt , TextX, TextY, Color.Yellow); }
		if (Kph 	== false) { e.Graphics.DrawText( (int)(Player.Character.CurrentVehicle.Speed * 2.2369f) + " MPH | " + FixSpeedInt , TextX, TextY, Color.Yellow); }
	}
    }
}
