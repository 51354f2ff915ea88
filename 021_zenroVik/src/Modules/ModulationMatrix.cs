/*
 * Keeps a list of routings, each a source id, destination id and amount, with at most one entry
 * per source–destination pair because adding an existing pair updates its amount in place. Every
 * lookup scans the list linearly, and queries return new lists in insertion order.
 */
using System.Collections.Generic;

using zenroVik;

namespace zenroVik.Modules
{
	public class ModulationMatrix
	{
		private List<Modulation> m_modulations = new List<Modulation> ();

		public class Modulation
		{
			private ushort m_source, m_destination;
			private float m_amount;

			public ushort Source {
				get{ return m_source; }
				set{ m_source = value; }
			}

			public ushort Destination {
				get{ return m_destination; }
				set{ m_destination = value; }
			}

			public float Amount {
				get{ return m_amount; }
				set{ m_amount = value; }
			}

			public Modulation (ushort source, ushort destination, float amount)
			{
				m_source = source;
				m_destination = destination;
				m_amount = amount;
			}
		}

		/// <summary>
		/// Returns true in both cases, whether it updated or appended.
		/// </summary>
		public bool AddModulation (ushort source, ushort destination, float amount)
		{
			foreach (Modulation modulation in m_modulations) {
				if (modulation.Source == source && modulation.Destination == destination) {
					modulation.Amount = amount;
					return true;
				}
			}

			m_modulations.Add (new Modulation (source, destination, amount));

			return true;
		}

		public bool RemoveModulation (ushort source, ushort destination)
		{
			foreach (Modulation modulation in m_modulations) {
				if (modulation.Source == source && modulation.Destination == destination) {
					// Removing while enumerating works only because the loop is left immediately;
					// continuing it would throw.
					m_modulations.Remove (modulation);
					return true;
				}
			}

			return false;
		}

		public void RemoveAllModulations ()
		{
			m_modulations.Clear ();
		}

		public float ModulationAmount (ushort source, ushort destination)
		{
			foreach (Modulation modulation in m_modulations) {
				if (modulation.Source == source && modulation.Destination == destination) {
					return modulation.Amount;
				}
			}

			// An unrouted pair reads as amount 0.
			return 0;
		}

		/// <summary>
		/// No source repeats, since AddModulation keeps pairs unique.
		/// </summary>
		public List<ushort> Modulators (ushort destination)
		{
			List<ushort> sources = new List<ushort> ();

			foreach (Modulation modulation in m_modulations) {
				if (modulation.Destination == destination) {
					sources.Add (modulation.Source);
				}
			}

			return sources;
		}

		public List<ushort> Modulated (ushort source)
		{
			List<ushort> destinations = new List<ushort> ();

			foreach (Modulation modulation in m_modulations) {
				if (modulation.Source == source) {
					destinations.Add (modulation.Destination);
				}
			}

			return destinations;
		}
	}
}
