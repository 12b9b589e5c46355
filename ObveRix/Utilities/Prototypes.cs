/*
 * Describes smart-card APDUs. APDUCommand holds the header, optional data and an optional expected
 * response length, and ToBytes serialises them. APDUResponse splits a reply into its data and two
 * status bytes. Prototypes offers shared static command templates.
 */
using System;

namespace ObveRix.Utilities
{
	#region APDU

	internal class APDUResponse
	{
		public const int SW_LENGTH = 2;

		public APDUResponse(byte[] data)
		{
			// A reply of exactly two bytes leaves Data null. A reply with fewer than two bytes
			// throws in Array.Copy.
			if (data.Length > SW_LENGTH)
			{
				this.Data = new byte[data.Length - SW_LENGTH];
				Array.Copy(data, Data, this.Data.Length);
			}

			this.SW = new byte[SW_LENGTH];
			Array.Copy(data, data.Length - SW_LENGTH, this.SW, 0, SW_LENGTH);
		}

		public byte[] Data { get; private set; }
		public byte[] SW { get; private set; }

		public int Status
		{
			get
			{
				// SW1 is the high byte, so 0x90 0x00 gives 0x9000 (36864).
				return SW[1] + SW[0] * 256;
			}
		}
	}

	internal class APDUCommand
	{
		public APDUCommand(byte @class, byte instruction)
			: this(
				@class,
				instruction,
				default(byte),
				default(byte),
				default(byte?))
		{ }

		public APDUCommand(byte @class, byte instruction, byte parameter1, byte parameter2)
			: this(
				@class,
				instruction,
				parameter1,
				parameter2,
				default(byte?))
		{ }

		public APDUCommand(byte @class, byte instruction, byte parameter1, byte parameter2, byte? responseLength)
		{
			this.Class = @class;
			this.Instruction = instruction;
			this.Parameter1 = parameter1;
			this.Parameter2 = parameter2;
			this.ResponseLength = responseLength;
		}

		/// <summary>
		/// Copies the header and lengths. Data keeps the same array reference, so changing its
		/// elements affects the prototype too.
		/// </summary>
		public APDUCommand(APDUCommand commandPrototype)
		{
			this.Class = commandPrototype.Class;
			this.Instruction = commandPrototype.Instruction;
			this.Parameter1 = commandPrototype.Parameter1;
			this.Parameter2 = commandPrototype.Parameter2;
			this.Data = commandPrototype.Data;
			this.ResponseLength = commandPrototype.ResponseLength;
		}

		public byte Class { get; private set; }
		public byte Instruction { get; private set; }
		public byte Parameter1 { get; set; }
		public byte Parameter2 { get; set; }
		public byte[] Data { get; set; }
		public byte? ResponseLength { get; set; }

		public byte[] ToBytes()
		{
			var apdu = new Valnenix.System.ByteArray(
				new[]
				{
						Class,
						Instruction,
						Parameter1,
						Parameter2
				}
			);

			if (this.Data != null)
			{
				// Short-form Lc is one byte, and the cast keeps only the low 8 bits of
				// Data.Length. When ResponseLength is null, no Le byte is added.
				apdu.Append(new[] { (byte)this.Data.Length });
				apdu.Append(this.Data);
			}

			if (this.ResponseLength != null)
			{
				apdu.Append(new byte[] { this.ResponseLength.Value });
			}

			return apdu.ToBytes();
		}
	}
	#endregion

	#region Command prototypes
    /// <summary>
    /// These instances are shared and have public setters. Copy one with the copy constructor
    /// before setting parameters or data, or every later user sees the change.
    /// </summary>
    internal class Prototypes
    {
		#region SELECT DF

		/// <summary>
		/// P1 0x04 selects by DF name, and P2 0x0C asks for no response data, so no Le is set.
		/// </summary>
		public static APDUCommand SelectDF = new APDUCommand(
			0x00,
			0xA4,
			0x04,
			0x0C
		);

		#endregion

		#region SELECT EF

		public static APDUCommand SelectEF = new APDUCommand(
			0x00,
			0xA4,
			0x02,
			0x0C
		);

		#endregion

		#region READ BINARY

		/// <summary>
		/// Leaves P1, P2 and ResponseLength at their defaults, so the caller sets the offset and
		/// length on a copy.
		/// </summary>
		public static APDUCommand ReadBinary = new APDUCommand(
			0x00,
			0xB0
		);

		#endregion

		#region READ BINARY (long)

		public static APDUCommand ReadLongBinary = new APDUCommand(
			0x00,
			0xB1,
			0x00,
			0x00
		);

		#endregion

		#region PERFORM HASH

		/// <summary>
		/// Le 0x00 is appended because ResponseLength is non-null, even though its value is zero.
		/// </summary>
		public static APDUCommand PerformHash = new APDUCommand(
			0x80,
			0x2A,
			0x90,
			0x00,
			(byte)0x00
		);

		#endregion

		#region GET SIGNATURE

		public static APDUCommand GetSignature = new APDUCommand(
			0x00,
			0x2A,
			0x9E,
			0x9A
		);

		#endregion

		#region UPDATE BINARY

		public static APDUCommand UpdateBinary = new APDUCommand(
			0x00,
			0xD6
		);

		#endregion
	}

	#endregion
}
