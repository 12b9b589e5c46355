/*
 * Converts mobile network settings to and from a fixed 104-byte record: name at 0, APN at 16, user
 * at 48, password at 72 and PIN at 96. An empty name makes ToBytes write no fields.
 */
using System;
using Valnenix.System;

namespace Valnenix.digiDevice {

	public class MobileNetwork: ICloneable{

		public MobileNetwork() {
			Name = "";
			APN = "";
			User = "";
			PWD = "";
			PIN = "";
		}

		internal MobileNetwork(byte[] b) : this() {
			// A first byte of 0xff or 0x00 leaves all five fields as empty strings, and the PIN is
			// read only from records longer than 96 bytes.
			if (b[0] == 0xff | b[0] == 0x00) { return; }
			Name = ByteArray.ToIA5String(b, 0, 16);
			APN = ByteArray.ToIA5String(b, 16, 32); 
			User = ByteArray.ToIA5String(b, 48, 24); 
			PWD = ByteArray.ToIA5String(b, 72, 24);
			if (b.Length > 96) { PIN = ByteArray.ToIA5String(b, 96, 8); }
		}

		public string Name{set;get;}
		public string APN{set;get;}
		public string User{set;get;}
		public string PWD{set;get;}
		public string PIN{set;get;}

		public byte[] ToBytes() {
			ByteArray Network = new ByteArray(104);
			if (!string.IsNullOrEmpty(Name)) {
				Network.SetRange(0, ByteArray.FromIA5String(Name));
				Network.SetRange(16, ByteArray.FromIA5String(APN));
				Network.SetRange(48, ByteArray.FromIA5String(User));
				Network.SetRange(72, ByteArray.FromIA5String(PWD));
				Network.SetRange(96, ByteArray.FromIA5String(PIN)); 
			}
			return Network.ToBytes();
		}

		public MobileNetwork Clone() {
			return (MobileNetwork)MemberwiseClone();
		}

		object ICloneable.Clone() {
			return MemberwiseClone();
		}

	}
	
}
