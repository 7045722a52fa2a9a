/*
 * Checks that an error shows translated, that a click at screen centre dismisses it, and that a
 * second message manager goes away while the first stays the instance.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void MessagesToThePlayer()
	{
		MessageManager messages = Messages();
		messages.ShowError("Could not connect to host");
		Assert.Equal("Impossibile stabilire una connessione con il server", Message());

		Driver.Click(Screen.width / 2, Screen.height / 2);
		Assert.Null(Message());

		MessageManager second = Messages();
		Driver.Frame();
		Assert.True(second == null);
		Assert.Same(messages, MessageManager.Instance);
	}
}
