namespace A {
	public class RFI : FIK {
		UIK sourceType;
		UIK targetType;
		
		public RFI () : base () {
			sourceType = UIK.UIK_Unknown;
			targetType = UIK.UIK_Unknown;
		}
		
		public UIK BB {
			get {
				return sourceType;
			}
			set {
				// Assigns only when the value differs. This matters only if a side effect is added
				// later.
				if (value != sourceType) {
					sourceType = value;
				}
			}
		}
		
		public UIK CB {
			get {
				return targetType;
			}
			set {
				if (value != targetType) {
					targetType = value;
				}
			}
		}

		public override void I (string first, string second, TIK action) {
			// Actions that are not listed are silently ignored.
			switch (action) {
				case TIK.TIK_Copy:
					CJI.BB (first, second);
					break;
				case TIK.TIK_Perm:
					CJI.Z (first, second);
					break;
				case TIK.TIK_ForceReboot:
					CJI.AB (first, second);
					break;
				default:
					break;
			}
		}

		public override UIK Z () {
			return sourceType;
		}

		public override UIK AB () {
			return targetType;
		}
	}
}
