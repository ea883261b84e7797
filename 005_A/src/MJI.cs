namespace A
{
	/// <summary>
	/// Works out a next time from an end time and a period string. It returns false when there is
	/// none, and the result comes back through the out parameter.
	/// </summary>
	public 	interface 	MJI 
	{ 
		/// <summary>Gets the next time.</summary>
		/// <param name="end_time">The end_time.</param>
		/// <param name="period">The period.</param>
		/// <param name="ret_next_time">The ret_next_time.</param>
		bool  I(System.DateTime I, string Z, out System.DateTime AB);
	}
}
