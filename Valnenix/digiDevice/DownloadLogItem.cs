/*
 * Decodes one download log entry from a packed type/status byte, a length, a date and a raw name
 * block. Driver card and vehicle unit entries also get an identification and a TREP number list.
 * Vehicle unit lists come from fixed offsets in the name block, in one of two layouts chosen by
 * the top bit of byte 14.
 */
using Valnenix.digiDevice.Files;
using Valnenix.System;

namespace Valnenix.digiDevice {
	public class DownloadLogItem {

		private ByteArray treps;

		public DownloadLogItem(byte statustype, uint length, TimeReal logDate, byte[] name) {
			// The low nibble is the type and the high nibble is the status, left unshifted: 0x31
			// gives type 1 and status 0x30.
			Type = (Types)(statustype & 0x0f);
			Status = (DownloadLogStatus)(byte)(statustype & 0xf0);
			Size = (int)length;
			Error = ByteArray.ToHexString(ByteArray.FromUInt24(length), " ");
			LogDate = logDate;
			global::System.Text.Encoding LatinCharSet = global::System.Text.Encoding.GetEncoding("iso-8859-1");
			switch (Type) {
				case Types.DriverCard:
					Identification = ByteArray.ToIA5String(name, 0, 16);
					treps = new ByteArray(0);
					break;
				case Types.VehicleUnit:
					Identification = LatinCharSet.GetString(ByteArray.Subbyte(name, 0, 13));
					if ((name[14] & 0x80) == 0x80) {
						TREPs = new byte[] { 1 };//Activity only
						DaysOfActivity = ByteArray.ToUInt16(name, 19);
						if (DaysOfActivity > 0) { treps.Append(new byte[] { 2 }); }//Read Overspeeding as well
						for (int i = 1; i <= 4; i++) { if (name[14 + i] > 0) { treps.Append(new byte[] { name[14 + i] }); } }//copy remainder of TREP list
					}
					else {
						treps = new ByteArray(0);
						DaysOfActivity = ByteArray.ToInt16(name, 16);
						// Each nonzero flag byte at offsets 14, 15, 18, 19 and 20 adds TREP 1 to
						// 5, so nonzero bytes at 15 and 19 give {2, 4}.
						for (int i = 1; i <= 5; i++) {
							int[] dloff = new int[] { 14, 15, 18, 19, 20 };
							if (name[dloff[i - 1]] > 0) { treps.Append(new byte[] { (byte)i }); }
						}
					}
					break;
			}
		}

		public Types Type { get; private set; }

		public DownloadLogStatus Status { get; private set; }

		public int Size { get; private set; }

		public string Error { get; private set; }

		public TimeReal LogDate { get; private set; }

		public string Identification { get; private set; }

		public byte[] TREPs {
			get { return treps.ToBytes(); }
			private set { treps = new ByteArray(value); }
		}

		public int DaysOfActivity { get; private set; }

	}
}
