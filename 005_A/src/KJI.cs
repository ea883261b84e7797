namespace A
{
	/// <summary>
	/// Localization contract. Both members take one string and return one string.
	/// </summary>
	public 	interface 	KJI
	{
		/// <summary>
		/// Gets the localized strings in a dictionary.
		/// </summary>
		/// <param name="lang">The language id.</param>
		/// <param name="keys">The keys.</param>
		string I(string I);

		/// <summary>Gets the localized string.</summary>
		/// <param name="key">The key.</param>
		string Z(string I);
	}
}
