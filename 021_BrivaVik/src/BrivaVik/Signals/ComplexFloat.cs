using System;
using System.Runtime.InteropServices;

namespace BrivaVik.Signals
{
	/// <summary>
	/// A complex number of two floats, laid out as (re, im) like Ipp32fc, so arrays of it can be
	/// handed to the FFT by address. ArrayTools calls it ZF.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ComplexFloat : IComplex<float>
	{
		private float re;
		private float im;

		public ComplexFloat(float re, float im)
		{
			this.re = re;
			this.im = im;
		}

		public float Re { get { return re; } set { re = value; } }
		public float Im { get { return im; } set { im = value; } }

		object IComplex.Re { get { return re; } set { re = Convert.ToSingle(value); } }
		object IComplex.Im { get { return im; } set { im = Convert.ToSingle(value); } }

		public float GetModulus() { return (float)Math.Sqrt((double)re * re + (double)im * im); }
		public float GetModulusSquared() { return re * re + im * im; }
		public float GetArgument() { return (float)Math.Atan2(im, re); }

		public static explicit operator ComplexFloat(ComplexDouble z) { return new ComplexFloat((float)z.Re, (float)z.Im); }

		/// <summary> Complex numbers order by modulus. </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is ComplexFloat)) throw new ArgumentException("Object is not a ComplexFloat.");
			return GetModulusSquared().CompareTo(((ComplexFloat)obj).GetModulusSquared());
		}

		public object Clone() { return this; }

		public override string ToString() { return "(" + re + "," + im + ")"; }
	}
}
