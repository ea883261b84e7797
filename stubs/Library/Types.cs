// Stand-in for outside types that the program names without using a member of them: QWH and UJL
// (named by its cast helper and a typed-null holder) and OUD, the error a failed device write
// reports.
using System;

namespace A
{
	public class QWH
	{
	}

	public class UJL
	{
	}

	public class OUD : Exception
	{
	}
}
