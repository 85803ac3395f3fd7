/*
 * Defines the common surface of a double-precision FIR filter that keeps a delay line between
 * calls, and a factory that picks a concrete class from an Implementation value.
 */
namespace BrivaVik.Filters
{
    /// <summary>
    /// Represents an abstract base class for a 64 bit FIR filter.
    /// </summary>
    public abstract class FIRD
    {
        public abstract int Length { get; set; }

        public abstract double[] Coefficients { get; }

        public abstract double[] DelayLine { get; }

        public abstract double RunOne(double d);

        public abstract double[] Run(double[] a);

        public abstract Signals.SignalD Run(Signals.SignalD s);

        public abstract void ClearDelayLine();

        public abstract void ClearDelayLine(double value);

        /// <summary>
        /// Only Direct and Transposed produce a filter; every other Implementation value reaches
        /// the exception below. The coefficient array is passed straight to the chosen class.
        /// </summary>
        public static FIRD Create(double[] h, Implementation impl)
        {
            switch (impl)
            {
                case Implementation.Direct:
                    return new Converters.DirectFirFilter(h);
                case Implementation.Transposed:

                    return new Converters.DelayLineFilter(h);
            }

            throw new System.NotImplementedException("Implementation of FIR is not implemented yet.");
        }

        /// <summary>
        /// Protected, so instances come only from derived classes such as those Create returns.
        /// </summary>
        protected FIRD() { }

        public enum Implementation
        {
            Direct, 
            Transposed, 
            Symmetric, 
            Polyphase, 
            Sparse, 
            Blocked, 
        }

        public enum Precision
        {
            Low,
            Medium, 
            High, 
        }
        
        public enum Scaling
        {
            None, 
            Linear, 
            Peak, 
            Normalized, 
        }
    }
}
