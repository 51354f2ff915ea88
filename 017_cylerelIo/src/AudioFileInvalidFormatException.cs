using System;

namespace cylerel.Io
{
	/// <summary>
	/// An Exception thrown when an AudioFile does not appear to be a valid instance of a specific audio file format
	/// </summary>
	public class AudioFileInvalidFormatException : Exception, IDisposable
	{
		/// <summary>
		/// Constructor AudioFileInvalidFormatException
		/// </summary>
		/// <param name="message">The message</param>
		/// <param name="innerException">The inner exception</param>
		public AudioFileInvalidFormatException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Constructor AudioFileInvalidFormatException
		/// </summary>
		/// <param name="message">The message</param>
		public AudioFileInvalidFormatException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor AudioFileInvalidFormatException
		/// </summary>
		public AudioFileInvalidFormatException()
		{
		}

		/// <summary>
		/// Helper method used by Dispose(bool)
		/// </summary>
		private void Cleanup()
		{
		}

		/// <summary>
		/// Dispose the object
		/// </summary>
		/// <param name="disposing">Whether we are disposing ourselves</param>
		protected virtual void Dispose(bool disposing)
		{
			// Cleanup holds no state, so disposing releases nothing here; Dispose(bool) stays
			// virtual so a derived type can add its own release.
			if (disposing)
			{
				// Free other state (managed objects).
				Cleanup();
			}
		}

		/// <summary>
		/// Dispose the object
		/// </summary>
		public void Dispose()
		{
		    Dispose(true);
			// No finalizer is declared in this class, so SuppressFinalize only has an effect if a
			// derived type adds one.
			GC.SuppressFinalize(this);
		}
	}
}
