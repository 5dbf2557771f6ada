namespace EVSANO.DotAlert
{
	/// <summary>
	/// Side of the title or message area on which an image is drawn.
	/// </summary>
	public enum ImageAlignment
	{
		/// <summary>
		/// Image at the left, text beside it
		/// </summary>
		Left,
		/// <summary>
		/// Image at the right edge of the window
		/// </summary>
		Right
	}
}
