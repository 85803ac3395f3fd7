using System;
using BrivaVik.Ranges;
namespace Converters {
   /// <summary>
   /// A range formed from the union of two ranges.
   /// </summary>
   class CombinedRange:BrivaVik.Ranges.Range {
      /// <summary>
      /// No limits are stored. Low and High are computed from these two ranges on every read.
      /// </summary>
      private BrivaVik.Ranges.IRange _range1, _range2;
      /// <summary> The low limit of the combined ranges. Setting it is not supported. </summary>
      public double EffectiveLow { get { return getLow(); } set { throw new NotSupportedException(); } }
      /// <summary> The high limit of the combined ranges. Setting it is not supported. </summary>
      public double EffectiveHigh { get { return getHigh(); } set { throw new NotSupportedException(); } }

      /// <summary>  Copy constructor to make a clone of the class with the same ranges.</summary>
      public CombinedRange(CombinedRange range) {
         // The copy shares the same two range objects rather than copying them.
         _range1 = range._range1;
         _range2 = range._range2;
      }
      /// <summary>  Constructs the instance with the ranges provided. </summary>
      public CombinedRange(BrivaVik.Ranges.IRange range1, BrivaVik.Ranges.IRange range2) {
         _range1 = range1;
         _range2 = range2;
      }
      /// <summary> Makes a copy of the instrance. </summary>
      public CombinedRange Copy() {
         return (CombinedRange)this.clone();
      }
      /// <summary>  Makes a copy of the instrance. </summary>
      protected override object clone() {
         return new CombinedRange(this);
      }

      /// <summary>  Returns the lower of the two Low points. </summary>
      protected override double getLow() {
         // The strict check runs on every read, so a disjoint pair throws here, not at
         // construction.
         if (BrivaVik.Ranges.Range.UseStrictUnion)
            if (!_range1.Intersects(_range2))
               throw new BrivaVik.Ranges.NoIntersectionException("Combined range attempts to union to discontinuous ranges.");

         return Math.Min(_range1.Low, _range2.Low);
      }
      /// <summary>  Not supported. </summary>
      protected override void setLow(double value) { throw new NotSupportedException(); }
      /// <summary>  Returns the higher of the two High points. </summary>
      protected override double getHigh() {
         if (BrivaVik.Ranges.Range.UseStrictUnion)
            if (!_range1.Intersects(_range2))
               throw new BrivaVik.Ranges.NoIntersectionException("Combined range attempts to union to discontinuous ranges.");

         return Math.Max(_range1.High, _range2.High);
      }
      /// <summary>  Not supported. </summary>
      protected override void setHigh(double value) { throw new NotSupportedException(); }
   }
}
