/*
 * Carries a received Windows Forms message to event handlers.
 */
using System;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
	/// <summary>Provides access to a Message object.</summary>
	internal class MessageReceivedEventArgs : EventArgs
	{
		/// <summary>This class cannot be instantiated externally. Accessible methods from this object are read-only.</summary>
		/// <param name="message">Message object that has been received.</param>
		public MessageReceivedEventArgs(Message message)
		{
			this.Message = message;
		}

		/// <summary>
		/// Message is a struct, so this holds a copy taken when the object was built.
		/// </summary>
		public Message Message { get; private set; }
	}
}
