// Stand-in for the AudioCtl audio component (a device that is not rebuilt here). It stands where
// there is no COM and holds only the members the program calls: the player reads the WAV file it
// is given and lets its play time follow the clock; the recorder offers one device with two
// lines and writes a take of silence as WAV when the take stops.
using System;
using System.IO;

namespace AudioCtl
{
	public enum FILEFORMAT
	{
		FF_WAVE
	}

	public interface CAudioPlay
	{
		void PlayFile(string strFile);
		void StopPlay();
		double GetPlayTime();
		double GetTotalTime();
		int GetLeftOutputLevel();
		int GetRightOutputLevel();
		int MasterVolume { get; set; }
	}

	public interface CAudioRecord
	{
		void SetCode(string strCode);
		int GetDeviceCount();
		string GetDeviceName(int nID);
		int GetDeviceLineCount();
		string GetDeviceLineName(int nID);
		int DeviceIndex { get; set; }
		int DeviceLineIndex { get; set; }
		FILEFORMAT FILEFORMAT { get; set; }
		int WaveFormatCount { get; }
		int WaveFormatIdx { get; set; }
		string WaveFormatName { get; }
		void SetOutputFileName(string strOutFile);
		void StartRecord(int nChannel, int nSampleRate);
		void StopRecord();
		double GetRecordTime();
		int GetLeftInputLevel();
		int GetRightInputLevel();
	}

	public class CAudioPlayClass : CAudioPlay
	{
		private byte[] mData = new byte[0];
		private int mChannels = 1;
		private int mByteRate = 1;
		private double mTotal = 0;
		private DateTime mStarted = DateTime.Now;

		public int MasterVolume { get; set; }

		public void PlayFile(string strFile)
		{
			byte[] file = File.ReadAllBytes(strFile);
			int data = Wave.findData(file);
			lock (this)
			{
				mChannels = BitConverter.ToInt16(file, 22);
				mByteRate = BitConverter.ToInt32(file, 28);
				mData = new byte[Math.Min(BitConverter.ToInt32(file, data - 4), file.Length - data)];
				Array.Copy(file, data, mData, 0, mData.Length);
				mTotal = (double)mData.Length / mByteRate;
				mStarted = DateTime.Now;
			}
		}

		public void StopPlay()
		{
			lock (this)
			{
				mTotal = 0;
			}
		}

		public double GetPlayTime()
		{
			lock (this)
			{
				return Math.Min(mTotal, (DateTime.Now - mStarted).TotalSeconds);
			}
		}

		public double GetTotalTime()
		{
			lock (this)
			{
				return mTotal;
			}
		}

		public int GetLeftOutputLevel()
		{
			return level(0);
		}

		public int GetRightOutputLevel()
		{
			return level(mChannels > 1 ? 1 : 0);
		}

		/// <summary>
		/// The loudest 16-bit sample of the channel in the 50 ms now playing, as 0 to 100.
		/// </summary>
		private int level(int inChannel)
		{
			lock (this)
			{
				int frame = 2 * mChannels;
				int start = (int)(GetPlayTime() * mByteRate) / frame * frame;
				int peak = 0;
				for (int i = start + 2 * inChannel; i + 1 < mData.Length && i < start + mByteRate / 20; i += frame)
				{
					peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(mData, i)));
				}
				return peak * 100 / 32768;
			}
		}
	}

	public class CAudioRecordClass : CAudioRecord
	{
		private static string[] kLines = { "Microphone", "Line In" };
		private static string[] kFormats = { "8kHz, 8 Bit, Mono", "22kHz, 16 Bit, Stereo", "44kHz, 56k, Mono", "44kHz, 128k, Stereo" };
		private string mCode;
		private string mOutFile;
		private int mChannels;
		private int mSampleRate;
		private DateTime mStarted;
		private bool fRecording = false;

		public int DeviceIndex { get; set; }
		public int DeviceLineIndex { get; set; }
		public FILEFORMAT FILEFORMAT { get; set; }
		public int WaveFormatIdx { get; set; }

		public int WaveFormatCount
		{
			get { return kFormats.Length; }
		}

		public string WaveFormatName
		{
			get { return kFormats[WaveFormatIdx]; }
		}

		/// <summary>
		/// Keeps the code only: this stand-in checks no licence.
		/// </summary>
		public void SetCode(string strCode)
		{
			mCode = strCode;
		}

		public int GetDeviceCount()
		{
			return 1;
		}

		public string GetDeviceName(int nID)
		{
			return "Stand-in Sound Card";
		}

		public int GetDeviceLineCount()
		{
			return kLines.Length;
		}

		public string GetDeviceLineName(int nID)
		{
			return kLines[nID];
		}

		public void SetOutputFileName(string strOutFile)
		{
			mOutFile = strOutFile;
		}

		public void StartRecord(int nChannel, int nSampleRate)
		{
			mChannels = nChannel;
			mSampleRate = nSampleRate;
			mStarted = DateTime.Now;
			fRecording = true;
		}

		public double GetRecordTime()
		{
			return fRecording ? (DateTime.Now - mStarted).TotalSeconds : 0;
		}

		/// <summary>
		/// Writes the take, silence as long as it lasted, unless the output is "nul".
		/// </summary>
		public void StopRecord()
		{
			double seconds = GetRecordTime();
			fRecording = false;
			if (mOutFile == null || mOutFile.Equals("nul"))
			{
				return;
			}
			File.WriteAllBytes(mOutFile, Wave.silence(mChannels, mSampleRate, seconds));
		}

		public int GetLeftInputLevel()
		{
			return 0;
		}

		public int GetRightInputLevel()
		{
			return 0;
		}
	}

	internal class Wave
	{
		/// <summary>
		/// Offset of the samples: just past the header of the "data" chunk.
		/// </summary>
		public static int findData(byte[] inFile)
		{
			int pos = 12;
			while (pos + 8 <= inFile.Length && System.Text.Encoding.ASCII.GetString(inFile, pos, 4) != "data")
			{
				pos += 8 + BitConverter.ToInt32(inFile, pos + 4);
			}
			return pos + 8;
		}

		public static byte[] silence(int inChannels, int inSampleRate, double inSeconds)
		{
			int dataSize = (int)(inSeconds * inSampleRate) * inChannels * 2;
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + dataSize);
			w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1);
			w.Write((short)inChannels);
			w.Write(inSampleRate);
			w.Write(inSampleRate * inChannels * 2);
			w.Write((short)(inChannels * 2));
			w.Write((short)16);
			w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
			w.Write(dataSize);
			w.Write(new byte[dataSize]);
			w.Flush();
			return stream.ToArray();
		}
	}
}
