using Norvevik.Data;
using System.Drawing;

[module: NorvevikDll("DLC_Magicalpowers")]

namespace DLC_Magicalpowers {
	/// <summary>
	/// This is the base category class for the "Magicalpowers" DLC.
	/// </summary>
    [NorvevikCategory("Magicalpowers", 1, 1, 0)]
	public partial class Magicalpowers : NorvevikCategory {
		#region Member Fields

		/// <summary>
		/// The attribute sound names below must match the animation names in
		/// AnimationParameters.cs.
		/// </summary>
		private NorvevikSound m_magicalAttack;
		private NorvevikSound m_magicProtection;
		private NorvevikSound m_transformation;
		private NorvevikSound m_magicalEvent;

		#endregion

		#region Properties

		/// <summary>
		/// Sound from "Magicalattack".
		/// </summary>
		[NorvevikSound("Magicalpowers", "Magicalattack", 1)]
		public NorvevikSound MagicalAttack {
			get { return m_magicalAttack; }
			set { m_magicalAttack = value; }
		}

		/// <summary>
		/// Sound from "Magicprotection".
		/// </summary>
		[NorvevikSound("Magicalpowers", "Magicprotection", 2)]
		public NorvevikSound MagicProtection {
			get { return m_magicProtection; }
			set { m_magicProtection = value; }
		}

		/// <summary>
		/// Sound from "Transformation".
		/// </summary>
		[NorvevikSound("Magicalpowers", "Transformation", 3)]
		public NorvevikSound Transformation {
			get { return m_transformation; }
			set { m_transformation = value; }
		}

		/// <summary>
		/// Sound from "Magicalevent".
		/// </summary>
		[NorvevikSound("Magicalpowers", "Magicalevent", 4)]
		public NorvevikSound MagicalEvent {
			get { return m_magicalEvent; }
			set { m_magicalEvent = value; }
		}

		#endregion

		#region Constructors

		public Magicalpowers() {
			// This name must match the first argument of the NorvevikCategory and NorvevikSound
			// attributes.
			base.GetSounds(GetType(), "Magicalpowers");
			// Each pair is parsed as hexadecimal, so "ba" becomes 186 and the colour is (186, 36,
			// 185) at full alpha. Every component must stay within 0 to 255, or FromArgb throws.
			m_signatureColor = Color.FromArgb(System.Convert.ToInt32("ba", 16), System.Convert.ToInt32("24", 16), System.Convert.ToInt32("b9", 16));
			m_signatureRandomRangeColor = Color.FromArgb(System.Convert.ToInt32("ff", 16), System.Convert.ToInt32("91", 16), System.Convert.ToInt32("ea", 16));
		}

		#endregion
	}
}
