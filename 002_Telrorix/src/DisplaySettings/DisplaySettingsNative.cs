using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DisplaySettings
{
	internal static partial class DisplaySettingsNative
	{
		[DllImport("user32.dll", EntryPoint = "ChangeDisplaySettings", CharSet = CharSet.Auto)]
		private static extern int ChangeDisplaySettings([In] ref DeviceMode mode, int flags);

		[DllImport("user32.dll", EntryPoint = "EnumDisplaySettings", CharSet = CharSet.Auto)]
		private static extern bool EnumDisplaySettings(string deviceName, int modeIndex, ref DeviceMode mode);

		public static bool IsModeSupported(int width, int height, int bitsPerPel)
		{
			Size size = new Size(width, height);
			// Only an exact match with the primary screen's current size counts; bitsPerPel is
			// ignored.
			bool result = Screen.PrimaryScreen.Bounds.Size == size;
			return result;
		}

		public static bool IsResolutionSupported(int width, int height, int bitsPerPel, int frequency)
		{
			// A mode with any zero field is accepted without checking, so such modes are never
			// filtered out.
			if (width == 0 || height == 0 || bitsPerPel == 0 || frequency == 0)
			{
				return true;
			}
			// Accepts modes no larger than the primary screen's bounds, and only while the screen
			// itself runs at 24 or 32 bits per pixel.
			bool result = Screen.PrimaryScreen.Bounds.Width >= width && Screen.PrimaryScreen.Bounds.Height >= height && (Screen.PrimaryScreen.BitsPerPixel == 32 || Screen.PrimaryScreen.BitsPerPixel == 24);
			return result;
		}

		/// <summary>
		/// Returns the current mode (index -1, ENUM_CURRENT_SETTINGS) when it is accepted, else the
		/// first accepted mode, preferring among consecutive identical entries one whose TTOption
		/// is positive; returns a default DeviceMode if none qualify.
		/// </summary>
		public static DeviceMode GetCurrentMode()
		{
			DeviceMode result = new DeviceMode();
			bool hasMore = true;
			for (int i = -1; hasMore; i++)
			{
				DeviceMode mode = new DeviceMode();
				// EnumDisplaySettings reads Size to know which structure version is passed, so it
				// must be set before every call.
				mode.Size = (short)Marshal.SizeOf(typeof(DeviceMode));
				hasMore = EnumDisplaySettings(null, i, ref mode);
				if (!hasMore)
				{
					// Setting hasMore false ends the loop once the mode index runs past the last
					// mode.
					continue;
				}
				int bitsPerPel = mode.BitsPerPel;
				int frequency = mode.DisplayFrequency;
				int width = mode.PelsWidth;
				int height = mode.PelsHeight;
				int option = mode.TTOption;
				if (!IsResolutionSupported(width, height, bitsPerPel, frequency))
				{
					continue;
				}
				result = mode;
				if (option > 0)
				{
					break;
				}
				// Scans following entries with the same size, depth and frequency; the first
				// differing entry stops the scan.
				for (int j = i + 1; EnumDisplaySettings(null, j, ref mode); j++)
				{
					if (bitsPerPel != mode.BitsPerPel || frequency != mode.DisplayFrequency || width != mode.PelsWidth || height != mode.PelsHeight)
					{
						break;
					}
					if (IsResolutionSupported(width, height, bitsPerPel, frequency))
					{
						option = mode.TTOption;
						if (option > 0)
						{
							result = mode;
						}
					}
				}
				// Only the first accepted mode group is considered.
				break;
			}
			return result;
		}

		public static List<DeviceMode> GetAllModes()
		{
			List<DeviceMode> list = new List<DeviceMode>();
			bool hasMore = true;
			// Index 0, 1, 2... walks all modes of the current display until the call fails.
			for (int i = 0; hasMore; i++)
			{
				DeviceMode mode = new DeviceMode();
				mode.Size = (short)Marshal.SizeOf(typeof(DeviceMode));
				hasMore = EnumDisplaySettings(null, i, ref mode);
				if (hasMore)
				{
					int width = mode.PelsWidth;
					int height = mode.PelsHeight;
					int bitsPerPel = mode.BitsPerPel;
					int frequency = mode.DisplayFrequency;
					if (IsResolutionSupported(width, height, bitsPerPel, frequency))
					{
						list.Add(mode);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Layout must match the native DEVMODE field for field; reordering or resizing fields
		/// breaks marshalling.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct DeviceMode
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string DeviceName;

			public short SpecVersion;

			public short DriverVersion;

			public short Size;

			public short DriverExtra;

			public int Fields;

			public int PositionX;

			public int PositionY;

			public DisplaySettingsNative.DisplayOrientation DisplayOrientation;

			public int FixedOutput;

			public short Color;

			public short Duplex;

			public short YResolution;

			public short TTOption;

			public short Collate;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string FormName;

			public short LogPixels;

			public int BitsPerPel;

			public int PelsWidth;

			public int PelsHeight;

			public int DisplayFlags;

			public int DisplayFrequency;

			public int IcmMethod;

			public int IcmIntent;

			public int MediaType;

			public int DitherType;

			public int Reserved1;

			public int Reserved2;

			public int PanningWidth;

			public int PanningHeight;
		}
	}
}
