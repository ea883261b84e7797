using MobileTrans.UI;

namespace A {
	public class PFI : KJI {
		public PFI () : base () {		
		}

		public string I (string text) {          
			// Null or empty input returns null instead of being transformed.
			if (!string.IsNullOrEmpty(text)) {
				return TransUtils.RemovingPercentEncoding (text);
			}
			return null;
		}

		public string Z (string text) {          
			if (!string.IsNullOrEmpty(text)) {
				return TransUtils.AddingPercentEncoding (text);
			}
			return null;
		}
	} 
}
