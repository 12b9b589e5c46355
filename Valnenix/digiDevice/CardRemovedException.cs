/*
 * Card removal error, a SmartCardException with the CardRemoved resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {

	public class CardRemovedException : SmartCardException {
		public CardRemovedException() 
			: base(Resources.CardRemoved) {
		}
	}

}
