namespace EVSANO.DotAlert
{
	/// <summary>
	/// Event Argurment to pass to BeforeClick
	/// </summary>
	public class APEventClick
	{
		/// <summary>
		/// Handled lets a handler report that it consumed the click. Key is the object given to the
		/// constructor, or null for the parameterless one.
		/// </summary>
		bool _handled = false;
		object _key = null;

		/// <summary>
		/// constructor with object key
		/// </summary>
		/// <param name="key">an object for acceping object</param>
		public APEventClick(object key)
		{
			_key = key;
		}
		/// <summary>
		/// constructor
		/// </summary>
		public APEventClick()
		{}
		/// <summary>
		/// get or set handling variable to determine whether the event is handled
		/// </summary>
		public bool Handled
		{
			get {
				return _handled;
			}
			set {
				_handled = value;
			}
		}

		/// <summary>
		/// get built-in object key
		/// </summary>
		public object Key
		{
			get {
				return _key;
			}
		}
	}
}
