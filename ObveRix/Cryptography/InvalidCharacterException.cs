/*
 * Thrown by String.Encrypt when its input holds a character that is not in that class's
 * 64-character key.
 */
namespace ObveRix.Cryptography
{
	internal class InvalidCharacterException : System.ArgumentException
	{
	}
}
