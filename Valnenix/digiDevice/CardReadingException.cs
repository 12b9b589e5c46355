/*
 * Card reading error with a caller-supplied message, under SmartCardException.
 */
namespace Valnenix.digiDevice {
	
	public class CardReadingException : SmartCardException {
		public CardReadingException(string message) : base(message) { }
	}

}
