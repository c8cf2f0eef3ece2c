/*
 * Plain data types for movie playback: AudioInfo holds rate, channel and sample counts, EventPoint
 * passes its strings as unmanaged pointers with separate sizes, and two enums name alpha and codec
 * kinds.
 */
namespace CriMana
{
	public struct AudioInfo {
		public uint	samplingRate;
		public uint	numChannels;
		public uint	totalSamples;
	}
	public struct EventPoint {
		public System.IntPtr	cueName;
		public uint				cueNameSize;
		public ulong 			time;
		public ulong 			tunit;
		public int				type;
		public System.IntPtr	paramString;
		public uint				paramStringSize;
		public uint				cntCallback;
	}
	public enum AlphaType {
		CompoOpaq   	= 0,
		CompoAlphaFull	= 1,
		CompoAlpha3Step = 2,
		CompoAlpha32Bit	= 3,
	}
	public enum CodecType {
		Unknown			= 0,
		SofdecPrime		= 1,
		H264			= 5,
	}
}//namespace CriMana
