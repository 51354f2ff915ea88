/*
 * Defines a Fight category with four sound properties, each backed by a private field and tagged
 * with the category name, a sound name and an order number. The constructor registers sounds
 * through GetSounds, then sets two signature colors. Four static methods each build AnimationData
 * for one sound name, holding a single shaking parameter.
 */
using System;
using System.Drawing;
using Norvevik.Data;
using Norvevik.Data.AnimationParameters;

[module: NorvevikDll("DLC_Fight")]

namespace DLC_Fight
{
	[NorvevikCategory("Fight", 2)]
	public class Fight : NorvevikCategory
	{
		private NorvevikSound m_punch;
		private NorvevikSound m_combo;
		private NorvevikSound m_block;
		private NorvevikSound m_skills;
		
		/// <summary>
		/// The third attribute argument numbers the four sounds 1 to 4 in declaration order.
		/// </summary>
		[NorvevikSound("Fight", "Punch", 1)]
		public NorvevikSound Punch
		{
			get { return m_punch; }
			set { m_punch = value; }
		}
		
		[NorvevikSound("Fight", "Combo", 2)]
		public NorvevikSound Combo
		{
			get { return m_combo; }
			set { m_combo = value; }
		}
		
		[NorvevikSound("Fight", "Block", 3)]
		public NorvevikSound Block
		{
			get { return m_block; }
			set { m_block = value; }
		}
		
		[NorvevikSound("Fight", "Skills", 4)]
		public NorvevikSound Skills
		{
			get { return m_skills; }
			set { m_skills = value; }
		}
		
		public Fight()
		{
			GetSounds(GetType(), "Fight");
			// Each hex pair is parsed in base 16, so this gives RGB (31, 125, 158) at full alpha.
			m_signatureColor = Color.FromArgb(Convert.ToInt32("1f", 16), Convert.ToInt32("7d", 16), Convert.ToInt32("9e", 16));
			// Parses to RGB (1, 233, 209).
			m_signatureRandomRangeColor = Color.FromArgb(Convert.ToInt32("01", 16), Convert.ToInt32("e9", 16), Convert.ToInt32("d1", 16));
		}
		
		private static AnimationData PunchParameter()
		{
			ShakingParameter shaking = new ShakingParameter(30, 0, 3);
			return new AnimationData(typeof(Fight), "Punch", new AnimationParameter[] { shaking });
		}
		
		private static AnimationData ComboParameter()
		{
			ShakingParameter shaking = new ShakingParameter(30, 0, 3);
			return new AnimationData(typeof(Fight), "Combo", new AnimationParameter[] { shaking });
		}
		
		private static AnimationData BlockParameter()
		{
			// Block passes 15 as the first shaking argument, where the other three methods pass
			// 30.
			ShakingParameter shaking = new ShakingParameter(15, 0, 3);
			return new AnimationData(typeof(Fight), "Block", new AnimationParameter[] { shaking });
		}
		
		private static AnimationData SkillsParameter()
		{
			ShakingParameter shaking = new ShakingParameter(30, 0, 3);
			return new AnimationData(typeof(Fight), "Skills", new AnimationParameter[] { shaking });
		}
	}
}
