using System;
using MobileTrans.UI;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using Xunit;

namespace Tests
{
	public class BindingTests
	{
		class Delegate : TransfaceDelegate
		{
			public bool Started;
			public bool Clear;

			public override void StartTransfer () => Started = true;
			public override void setClearDestination (bool isClear) => Clear = isClear;
		}

		[Fact]
		public void NativeSideReachesTheDelegateOverridesBySelector ()
		{
			var d = new Delegate ();
			Runtime.Send (d.Handle, Selector.GetHandle ("startTransfer"));
			Runtime.Send (d.Handle, Selector.GetHandle ("setClearDestination:"), true);
			Assert.True (d.Started);
			Assert.True (d.Clear);
			Assert.Same (d, Runtime.GetNSObject (d.Handle));
		}

		[Fact]
		public void ASelectorTheDelegateDoesNotOverrideIsNotSent ()
		{
			var d = new Delegate ();
			Assert.Null (Runtime.Send (d.Handle, Selector.GetHandle ("cancelTransfer")));
		}
	}
}
