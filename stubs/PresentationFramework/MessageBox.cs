// Stand-in for WPF's System.Windows.MessageBox, which does not exist on this platform: it holds only
// what the project calls and writes the caption and the text to standard error instead of showing a window.
using System;

namespace System.Windows {

	public enum MessageBoxButton { OK }

	public enum MessageBoxImage { Exclamation, Warning }

	public static class MessageBox {

		public static void Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) {

			Console.Error.WriteLine(caption + ": " + messageBoxText);
		}
	}
}
