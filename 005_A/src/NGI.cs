namespace A
{
	/// <summary>
	/// Callback contract in which every member receives the RGI source as its first argument. GB
	/// has two overloads that differ only in a bool parameter.
	/// </summary>
	public 	interface 	NGI 
	{ 
		/// <summary>
		/// Takes only the source, with no further data.
		/// </summary>
		void  I(RGI I);

		/// <summary>Ing the mediaserver restore progress.</summary>
		/// <param name="progress">Not sure, seems to be progress of the restore.</param>
		/// <param name="total">Not sure, could be the total estimation of files for the restore.</param>
		void  Z(RGI I, int Z, long AB);

		/// <summary>Ing the mediaserver restore done.</summary>
		void  AB(RGI I);

		/// <summary>Ing the mediaserver change account done.</summary>
		void  BB(RGI I);

		/// <summary>Ed the mediaserver change account error.</summary>
		/// <param name="accountType">Type of the account.</param>
		/// <param name="error">The error.</param>
		void  CB(RGI I, TGI Z);

		/// <summary>Ing the mediaserver session connection start.</summary>
		void  DB(RGI I);

		/// <summary>Ing the mediaserver session connection fail.</summary>
		/// <param name="what">What.</param>
		void  EB(RGI I, MonoMac.Foundation.NSArray Z);

		/// <summary>Ing the mediaserver backup start.</summary>
		void  FB(RGI I);

		/// <summary>Ing the mediaserver backup done.</summary>
		void  GB(RGI I);

		/// <summary>Eds the mediaserver slice restored.</summary>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		void  GB(RGI I, bool Z);

		/// <summary>Eds the mediaserver restore all apps.</summary>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		void  HB(RGI I, bool Z);

		/// <summary>Eds the mediaserver after backup all apps.</summary>
		/// <param name="appType">Type of the application.</param>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		void  IB(RGI I, string Z, string AB);

		/// <summary>Eds the mediaserver restore apps.</summary>
		/// <param name="ignrCnt">The ignr count.</param>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		/// <param name="name">The name.</param>
		void  JB(RGI I, int Z, bool AB, string BB);

		/// <summary>Eds the mediaserver connnect error.</summary>
		/// <param name="errInfo">The err information.</param>
		void  KB(RGI I, YIK Z);

		/// <summary>Eds the mediaserver connection changed.</summary>
		/// <param name="errInfo">The err information.</param>
		void  LB(RGI I, ZIK Z);

		/// <summary>Eds the mediaserver after prog if changed.</summary>
		/// <param name="f">The f.</param>
		/// <param name="t">The t.</param>
		void  MB(RGI I, long Z, long AB);

		/// <summary>Eds the mediaserver after get applications.</summary>
		/// <param name="app_type">The application_type.</param>
		/// <param name="objs">The objs.</param>
		void  NB(RGI I, AJK Z, MonoMac.Foundation.NSArray AB);

		/// <summary>Eds the mediaserver Load app icon OK.</summary>
		void  OB(RGI I, bool Z);
	} 
}
