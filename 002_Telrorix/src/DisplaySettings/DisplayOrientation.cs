namespace DisplaySettings
{
	internal static partial class DisplaySettingsNative
	{
		/// <summary>
		/// DEVMODE's 32-bit display orientation.
		/// </summary>
		public enum DisplayOrientation
		{
			Default = 0,
			Rotate90 = 1,
			Rotate180 = 2,
			Rotate270 = 3
		}
	}
}
