/*
 * Delegate shaped like an event handler, taking a sender object and a KII argument.
 */
namespace A
{
	public 	delegate 	void 	JII(object sender, KII e);
}
