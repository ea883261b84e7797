namespace A {
	public class PFI : KJI {
		public PFI () : base () {		
		}

		public string I (string text) {          
			// Null or empty input returns null instead of being transformed.
			if (!string.IsNullOrEmpty(text)) {
				return IIK.Z (text);
			}
			return null;
		}

		public string Z (string text) {          
			if (!string.IsNullOrEmpty(text)) {
				return IIK.I (text);
			}
			return null;
		}
	} 
}
