using System;
using System.Runtime.InteropServices;

namespace BrivaVik.Signals
{
	/// <summary>
	/// A complex number of two doubles, laid out as (re, im) like Ipp64fc, so RDFTD.Inverse can hand
	/// a ZignalD's data to the FFT by address. ArrayTools calls it ZD.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct ComplexDouble : IComplex<double>
	{
		private double re;
		private double im;

		public ComplexDouble(double re, double im)
		{
			this.re = re;
			this.im = im;
		}

		public double Re { get { return re; } set { re = value; } }
		public double Im { get { return im; } set { im = value; } }

		object IComplex.Re { get { return re; } set { re = Convert.ToDouble(value); } }
		object IComplex.Im { get { return im; } set { im = Convert.ToDouble(value); } }

		public double GetModulus() { return Math.Sqrt(re * re + im * im); }
		public double GetModulusSquared() { return re * re + im * im; }
		public double GetArgument() { return Math.Atan2(im, re); }

		public static implicit operator ComplexDouble(ComplexFloat z) { return new ComplexDouble(z.Re, z.Im); }

		/// <summary> Complex numbers order by modulus. </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is ComplexDouble)) throw new ArgumentException("Object is not a ComplexDouble.");
			return GetModulusSquared().CompareTo(((ComplexDouble)obj).GetModulusSquared());
		}

		public object Clone() { return this; }

		public override string ToString() { return "(" + re + "," + im + ")"; }
	}
}
