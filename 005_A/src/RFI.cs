/*
 * Holds two FunctionOrderFrontPlace values, both starting at GetStarted, which BB and CB read and
 * write and which RegisterOrderFrontPlace and BuyOrderFrontPlace report. CollectData sends
 * collected string pairs to CJI according to their type.
 */
using MobileTrans.UI;

namespace A {
	public class RFI : TransfaceDataCollectDelegate {
		FunctionOrderFrontPlace sourceType;
		FunctionOrderFrontPlace targetType;
		
		public RFI () : base () {
			sourceType = FunctionOrderFrontPlace.kFunctionOrderFrontPlace_GetStarted;
			targetType = FunctionOrderFrontPlace.kFunctionOrderFrontPlace_GetStarted;
		}
		
		public FunctionOrderFrontPlace BB {
			get {
				return sourceType;
			}
			set {
				if (value != sourceType) {
					sourceType = value;
				}
			}
		}
		
		public FunctionOrderFrontPlace CB {
			get {
				return targetType;
			}
			set {
				if (value != targetType) {
					targetType = value;
				}
			}
		}

		public override void CollectData (string first, string second, DataCollectType action) {
			// Each known type goes to a different CJI member with both strings unchanged: Common
			// to BB, AutoCreated to Z and CustomString to AB. Any other type is dropped without
			// effect.
			switch (action) {
				case DataCollectType.kDataCollectType_Common:
					CJI.BB (first, second);
					break;
				case DataCollectType.kDataCollectType_AutoCreated:
					CJI.Z (first, second);
					break;
				case DataCollectType.kDataCollectType_CustomString:
					CJI.AB (first, second);
					break;
				default:
					break;
			}
		}

		public override FunctionOrderFrontPlace RegisterOrderFrontPlace () {
			// Returns the value last set through BB, or GetStarted if BB was never set.
			return sourceType;
		}

		public override FunctionOrderFrontPlace BuyOrderFrontPlace () {
			// Returns the value last set through CB, or GetStarted if CB was never set.
			return targetType;
		}
	}
}
