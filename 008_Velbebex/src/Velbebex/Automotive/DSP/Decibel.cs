using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
	/// <summary>
	/// Representation of a Decibel SIUnit derived Unit object value </summary>
	public class Decibel : SIDerivedUnit
	{
		/// <summary>
		/// This field decides which decibel weighting the value is expressed in.
		/// </summary>
		private readonly UnitBase unitBase;

		public Decibel(UnitBase unitBase, double value) : base(value)
		{
			this.unitBase = unitBase;
		}

		/// <summary>
		/// Private constructor used by the Create() method.
		/// </summary>
		/// <returns> A Decibel object with UnitBase set to the
		/// value of parameter unitBase.</returns>
		private Decibel(UnitBase unitBase)
		{
			this.unitBase = unitBase;
		}

		/// <summary>
		/// Private constructor used by the clone() method.
		/// </summary>
		/// <returns> A Decibel object with UnitBase and Value set to
		/// the unit and value of the Decibel object
		/// given as parameter value.</returns>
		/// <param name="value"> The Decibel object to be copied.</param>
		private Decibel(Decibel value) : base(value)
		{
			unitBase = value.unitBase;
		}

		/// <summary>
		/// The unit is the base passed at construction, so one Decibel class covers SPL, A, B and C
		/// weighting.
		/// </summary>
		protected override UnitBase UnitBase => unitBase;

		protected override object clone() => new Decibel(this);

		/// <summary>
		/// Each nested base is a singleton exposed through Instance. The private constructor stops
		/// further instances from being made.
		/// </summary>
		[Serializable]
		public class DecibelSplBase : SIDerivedUnitBase
		{
			private DecibelSplBase()
				: base('ᅆ', "Decibel (SPL)", "dB", "dB")
			{
				
			}

			/// <summary>
			/// Returns a new Decibel (SPL) unit object </summary>
			public override Unit Create() => new Decibel(this);

			/// <summary>
			/// Returns a new Decibel (SPL) unit object </summary>
			public override Unit Create(double value) => new Decibel(this, value);

			public static readonly DecibelSplBase Instance = new DecibelSplBase();
		}

		[Serializable]
		public class DecibelABase : SIDerivedUnitBase
		{
			private DecibelABase()
				: base('ᅁ', "Decibel (A)", "dB(A)", "dB(A)")
			{
				
			}

			/// <summary>
			/// Returns a new Decibel (A) unit object </summary>
			public override Unit Create() => new Decibel(this);

			/// <summary>
			/// Returns a new Decibel (A) unit object </summary>
			public override Unit Create(double value) => new Decibel(this, value);

			public static readonly DecibelABase Instance = new DecibelABase();
		}

		[Serializable]
		public class DecibelBBase : SIDerivedUnitBase
		{
			private DecibelBBase()
				: base('ᅂ', "Decibel (B)", "dB(B)", "dB(B)")
			{
			
			}

			/// <summary>
			/// Returns a new Decibel (B) unit object </summary>
			public override Unit Create() => new Decibel(this);

			/// <summary>
			/// Returns a new Decibel (B) unit object </summary>
			public override Unit Create(double value) => new Decibel(this, value);

			public static readonly DecibelBBase Instance = new DecibelBBase();
		}

		[Serializable]
		public class DecibelCBase : SIDerivedUnitBase
		{
			private DecibelCBase()
				: base('ᅃ', "Decibel (C)", "dB(C)", "dB(C)")
			{
				
			}

			/// <summary>
			/// Returns a new Decibel (C) unit object </summary>
			public override Unit Create() => new Decibel(this);

			/// <summary>
			/// Returns a new Decibel (C) unit object </summary>
			public override Unit Create(double value) => new Decibel(this, value);

			public static readonly DecibelCBase Instance = new DecibelCBase();
		}
	}
}
