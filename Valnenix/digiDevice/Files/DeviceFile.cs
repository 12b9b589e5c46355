/*
 * Wraps a whole tachograph or firmware file held in memory, classifies it, and builds a 60-byte
 * header describing it for sending to a device. Both constructors load the bytes into data and
 * parse them with TachographFile. They then call GetFileType, which must come last because it
 * reads tachographFile, data and Length. GetDeviceFileHeader switches on the resulting Type and
 * fills fixed offsets from the parsed card or vehicle-unit record or from the file's name and
 * write time, or it hands off to Firmware, which is built lazily from the same bytes and cached.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using Valnenix.System;

namespace Valnenix.digiDevice.Files
{
	public class DeviceFile
	{
		#region Members

        private Valnenix.Files.TachographFile tachographFile;
		/// <summary>
		/// Set only by the path constructor; while it is null, a Custom file gets no header.
		/// </summary>
		private string filename;
		private Firmware firmware;
		private byte[] data = new byte[0];
        #endregion Members

        #region Constructors

		/// <summary>
		/// Reads the entire file in one call with its length cast to int, opening it with
		/// FileShare.Read so other readers are not blocked meanwhile.
		/// </summary>
		public DeviceFile(string filename)
		{
			this.filename = filename;

			// Prepare the file handle
			using (FileStream stream = new FileStream(
				filename,
				FileMode.Open,
				FileAccess.Read,
				FileShare.Read))
			{
				this.Length = (int)stream.Length;
				BinaryReader reader = new BinaryReader(stream);
				this.data = reader.ReadBytes(this.Length);
				reader.Close();
			}

			// Prepare the Valnenix.Files instance
            this.tachographFile = new Valnenix.Files.TachographFile(this.data);
			this.GetFileType();
		}

		/// <summary>
		/// Keeps a reference to the caller's array rather than a copy, so later changes to it show
		/// through FileContents and Firmware. No filename is stored, so a Custom file built this
		/// way gets a null header.
		/// </summary>
		public DeviceFile(byte[] file)
		{
			this.Length = file.Length;
			this.data = file;

			// Prepare the Valnenix.Files instance
			this.tachographFile = new Valnenix.Files.TachographFile(this.data);
			this.GetFileType();
		}

        #endregion

        #region Public properties

		public Types Type { get; private set; }
		public int Length { get; private set; }

		public byte[] FileContents { get { return this.data; } }
		/// <summary>
		/// The Firmware object is built on first access and reused afterwards.
		/// </summary>
		public Firmware Firmware
		{
			get
			{
				if ( this.firmware == null )
				{
					this.firmware = new Firmware ( this.data );
				}

				return this.firmware;
			}
		}

        #endregion Public properties

        #region Methods for sending

        #region GetDeviceHeader

		/// <summary>
		/// Bytes 0–3 hold a time and bytes from offset 4 hold an identifier. Returns null for
		/// unknown types and for Custom files without a filename. Firmware types return whatever
		/// Firmware builds instead.
		/// </summary>
		public byte[] GetDeviceFileHeader()
		{
			Encoding latin1 = Encoding.GetEncoding ( "iso-8859-1" );
			ByteArray header = new ByteArray ( 60 );

			TimeReal time;


			switch ( this.Type )
			{
				case Types.Custom:
				{
					if ( this.filename == null )
					{
						return null;
					}
					header.SetRange ( 0, ByteArray.FromTimeReal ( File.GetLastWriteTime ( this.filename ) ) );
					// The 52 and 4 limits add up to 56 bytes, which after the 4-byte time at
					// offset 0 reaches the end of the 60-byte header.
					header.SetRange ( 4, latin1.GetBytes ( ObveRix.Utilities.StringHelper.Left( Path.GetFileNameWithoutExtension ( this.filename ), 52) + ObveRix.Utilities.StringHelper.Left ( Path.GetExtension ( this.filename ),4) ) );

					return header.ToBytes ();
				}
				case Types.DriverCard:
				{
					Valnenix.Files.DriverCard driver = this.tachographFile.DriverCard;
					// A MinValue last activity falls back to the card validity start. Likewise, an
					// empty licence number falls back to the card number.
					time = ChangeNull ( driver.LastActivity, driver.CardValidityBegin );

					header.SetRange ( 0, ByteArray.FromTimeReal ( time ) );
					header.SetRange ( 4, latin1.GetBytes ( ChangeNull ( driver.DrivingLicenceNumber, driver.CardNumber.ToString () ) ) );
					// Surname and first names have trailing blanks removed and are joined by a
					// space. They are limited to 40 bytes from offset 20, which ends at 60.
					header.SetRange ( 20, 40, latin1.GetBytes ( driver.CardHolderSurname.TrimEnd () + " " + driver.CardHolderFirstNames.TrimEnd () ) );

					return header.ToBytes ();
				}
				case Types.WorkshopCard:
				{
					Valnenix.Files.WorkshopCard workshop = this.tachographFile.WorkshopCard;
					time = ChangeNull( workshop.LastActivity, workshop.CardValidityBegin);

					header.SetRange ( 0, ByteArray.FromTimeReal ( time ) );
					header.SetRange ( 4, latin1.GetBytes ( workshop.CardNumber.ToString () ) );
					header.SetRange ( 20, 40, latin1.GetBytes ( workshop.CardHolderSurname.TrimEnd () + " " + workshop.CardHolderFirstNames.TrimEnd () ) );

					return header.ToBytes ();
				}
				case Types.VehicleUnit:
				{
					Valnenix.Files.VehicleUnit vu = this.tachographFile.VehicleUnit;
					time = vu.CurrentDateTime;

					header.SetRange ( 0, ByteArray.FromTimeReal ( time ) );
					header.SetRange ( 4, latin1.GetBytes ( vu.VehicleRegistrationNumber.Trim ()) );

					// Special units get a marker byte at 18 followed by the included-TREP bytes.
					// Other units get flags at 18 and 22–24, each set when either TREP of its pair
					// is present, plus a flag at 19 and an occurrence count at 20–21.
					if(vu.IsSpecial)
					{
						header[18] = 0x81;

						// TREPs Included
						header.SetRange(19, vu.TREPs.GetTREPsIncluded());
					}
					else
					{
						header[18] = (Bit)(vu.TREPs.Contains ( 1 ) || vu.TREPs.Contains( 33 )); // calibration since last download

						// Only one limit TREP supplies the count; when both are present, TREP 2
						// takes precedence over 34.
						if( vu.TREPs.Contains ( 2 ) ) // limit
						{
							header[19] = 0x01;
							header.SetRange ( 20, ByteArray.FromUInt16 ( vu.TREPs[2].Occurrences ) );

						}
						else if(vu.TREPs.Contains ( 34 ) ) // limit controller
						{
							header[19] = 0x01;
							header.SetRange ( 20, ByteArray.FromUInt16 ( vu.TREPs[34].Occurrences ) );
						}

						header[22] = (Bit)(vu.TREPs.Contains ( 3 ) || vu.TREPs.Contains( 35 )); // Speed
						header[23] = (Bit)(vu.TREPs.Contains ( 4 ) || vu.TREPs.Contains( 36 )); // start
						header[24] = (Bit)(vu.TREPs.Contains ( 5 ) || vu.TREPs.Contains( 37 )); // stop
					}


					// The offsets are written after the flags in both branches.
					header.SetRange(25, vu.TREPs.GetTREPSOffsets());
					return header.ToBytes();
				}
                case Types.PortableFirmware:
                case Types.UpgradeFirmware:
                    return this.Firmware.GetDeviceFileHeader();
                default:
					return null;
			}
		}

		#endregion

		#endregion Methods for sending

        #region Methods for processing recieved file

		#region GetFileType

		/// <summary>
		/// The parsed tachograph type takes precedence, and only unrecognised data is probed for
		/// firmware signatures; anything matching none becomes Custom. Example: a first byte of
		/// 0x3F has low nibble 0xF. With the block size read from bytes 1–3 equal to 0x20000 and
		/// Length equal to 131072 (also 0x20000), the file is classed as UpgradeFirmware. No branch
		/// here yields PortableFirmware.
		/// </summary>
		private void GetFileType()
		{
            switch (this.tachographFile.Type)
            {
				case (Valnenix.Files.Types.DriverCard):
					this.Type = Types.DriverCard;
					break;
				case (Valnenix.Files.Types.WorkshopCard):
					this.Type = Types.WorkshopCard;
					break;
				case (Valnenix.Files.Types.VehicleUnit):
					this.Type = Types.VehicleUnit;
					break;
				default:
					byte byte0 = this.data[0];
					UInt32 blocksize = ByteArray.ToUInt32( this.data, 1,3 );

					if( ((byte0 & 0x0F) == 0xf || (byte0 & 0x0F) == 0xd) &&
						 blocksize == 0x20000 && Length == 131072)
					{
						// in first byte 0x_f or 0x_d ( 4 lower bits ) with a 0x20000 block size
                        this.Type = Types.UpgradeFirmware;
					}
                    else if ((byte0 & 0x0F) == 0xd && this.data[8] == 0xaa)
                    {
                        // in first byte 0x_d ( 4 lower bits ) and 0xaa in firmware identifier byte 8
                        this.Type = Types.UpgradeFirmware;
                    }
					
					else if(ByteArray.ToHexString(this.data,0,4) == "000817FF")
					{
                        // Reached only when the first four bytes, read as a hex string, equal this
                        // exact value.
                        this.Type = Types.UpgradeFirmware;
					}
					else
					{
						this.Type = Types.Custom;
					}
					break;
			}
		}

		/// <summary>
		/// Treats TimeReal.MinValue as an absent time.
		/// </summary>
		private TimeReal ChangeNull(TimeReal value, TimeReal alternative)
		{
			if(value == TimeReal.MinValue)
			{
				return alternative;
			}
			return value;
		}

		/// <summary>
		/// Null and empty strings both take the alternative.
		/// </summary>
		private string ChangeNull(string value, string alternative)
		{
			if(String.IsNullOrEmpty( value ))
			{
				return alternative;
			}
			return value;
		}

		#endregion

		#endregion Methods for processing file

    }
}
