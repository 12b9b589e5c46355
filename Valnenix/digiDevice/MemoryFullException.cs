/*
 * Memory full error. The second form reports free blocks against blocks needed, computed as
 * fileSize divided by BlockSize plus one.
 */
using Valnenix.digiDevice.Properties;
using System;

namespace Valnenix.digiDevice {
	public class MemoryFullException : DigiDeviceException {
		public MemoryFullException()
			: base(Resources.MemoryFull) {
		}

		public MemoryFullException(Int32 freeBlocks, Int64 fileSize)
			: base(String.Format(Resources.MemoryNearlyFull, freeBlocks, fileSize / Protocol.Memory.BlockSize + 1)) {
		}
	}

}
