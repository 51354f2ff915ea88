using Norvevik.Data;
using Norvevik.Data.AnimationParameters;

namespace DLC_Magicalpowers {
	public partial class Magicalpowers : NorvevikCategory {
		/// <summary>
		/// The name string must equal the second argument of the matching NorvevikSound attribute. All
		/// four methods use identical movement values, and each call returns a new AnimationData.
		/// </summary>
		private static AnimationData MagicalattackParameter() {
			return new AnimationData(
				typeof(Magicalpowers), "Magicalattack",
				new AnimationParameter[] {
					new MovingParameter(20, 0, -12, 0)
				}
			);
		}

		private static AnimationData MagicprotectionParameter() {
			return new AnimationData(
				typeof(Magicalpowers), "Magicprotection",
				new AnimationParameter[] {
					new MovingParameter(20, 0, -12, 0)
				}
			);
		}

		private static AnimationData TransformationParameter() {
			return new AnimationData(
				typeof(Magicalpowers), "Transformation",
				new AnimationParameter[] {
					new MovingParameter(20, 0, -12, 0)
				}
			);
		}

		private static AnimationData MagicaleventParameter() {
			return new AnimationData(
				typeof(Magicalpowers), "Magicalevent",
				new AnimationParameter[] {
					new MovingParameter(20, 0, -12, 0)
				}
			);
		}
	}
}
