/*
 * Carries one MIDI input event from MidiDevice to its handlers: the device number, the packed
 * short-message value cast to MidiMessageData, and the millisecond timestamp. All three are set
 * once in the constructor and exposed through accessor methods, since the setters are private.
 */
using MidiDevices;
using MidiNative;
using MidiInterop;
using MidiEvents;
using System;
using System.Media;
using System.Windows.Forms;


namespace MidiEvents
{
	internal class MidiEventArgs : EventArgs
	{
		public int DeviceId()
		{
			return this.deviceId;
		}

		private void SetDeviceId(int value)
		{
			this.deviceId = value;
		}

		public MidiMessageData Message()
		{
			return this.message;
		}

		private void SetMessage(MidiMessageData value)
		{
			this.message = value;
		}

		public int Timestamp()
		{
			return this.timestamp;
		}

		private void SetTimestamp(int value)
		{
			this.timestamp = value;
		}

		public MidiEventArgs(int id, int data, int timestamp)
		{
			this.SetDeviceId(id);
			// The int is cast as a whole; no status or data bytes are split out here.
			this.SetMessage((MidiMessageData)data);
			this.SetTimestamp(timestamp);
		}

		private int deviceId;

		private MidiMessageData message;

		private int timestamp;
	}
}
