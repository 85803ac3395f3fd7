/*
 * Models an engine firing order as a zero-based permutation. Here order maps a position in the
 * firing sequence to a cylinder index, and index holds the inverse, cylinder to position. Both
 * constructors first fill order, then InitializeOrder validates it and InitializeIndex builds the
 * inverse. Input may be one-based, as in the presets and Parse, and is shifted down when every
 * value is above zero. ToString emits the one-based dashed form that Parse reads, and Save writes
 * a tagged binary form that Load reads back.
 */
using Velbebex.Automotive.Properties;
using Velbebex.Common;
using System;
using System.IO;
using System.Text;

namespace Velbebex.Automotive
{
  public class FiringOrder
  {
    const int firingOrderTag = 0x444F4946; // FIOD
    /// <summary>
    /// Holds zero-based cylinder indices in firing sequence, so 1-3-4-2 is stored as {0, 2, 3, 1}.
    /// </summary>
    readonly int[] order;
    /// <summary>
    /// Holds the inverse of order and is assigned only by InitializeIndex. For 1-3-4-2 it is {0, 3,
    /// 1, 2}, so cylinder index 1 fires at position 3.
    /// </summary>
    int[] index;

    /// <summary>
    /// These shared presets are built from one-based orders. The properties below return these same
    /// objects, and the count constructor copies their arrays.
    /// </summary>
    static readonly FiringOrder threeCylinderFiringOrder_123 = new FiringOrder(new int[] { 1, 2, 3 });
    static readonly FiringOrder threeCylinderFiringOrder_132 = new FiringOrder(new int[] { 1, 3, 2 });
    static readonly FiringOrder fourCylinderFiringOrder_1342 = new FiringOrder(new int[] { 1, 3, 4, 2 });
    static readonly FiringOrder fourCylinderFiringOrder_1432 = new FiringOrder(new int[] { 1, 4, 3, 2 });
    static readonly FiringOrder fiveCylinderFiringOrder_12453 = new FiringOrder(new int[] { 1, 2, 4, 5, 3 });
    static readonly FiringOrder sixCylinderFiringOrder_153624 = new FiringOrder(new int[] { 1, 5, 3, 6, 2, 4 });
    static readonly FiringOrder vSixCylinderFiringOrder_163524 = new FiringOrder(new int[] { 1, 6, 3, 5, 2, 4 });
    static readonly FiringOrder eightCylinderFiringOrder_16258374 = new FiringOrder(new int[] { 1, 6, 2, 5, 8, 3, 7, 4 });
    static readonly FiringOrder eightCylinderFiringOrder_15487263 = new FiringOrder(new int[] { 1, 5, 4, 8, 7, 2, 6, 3 });
    static readonly FiringOrder tenCylinderFiringOrder_1_10_94365872 = new FiringOrder(new int[] { 1, 10, 9, 4, 3, 6, 5, 8, 7, 2 });
    static readonly FiringOrder tenCylinderFiringOrder_165_10_273849 = new FiringOrder(new int[] { 1, 6, 5, 10, 2, 7, 3, 8, 4, 9 });
    static readonly FiringOrder twelveCylinderFiringOrder_175_11_396_12_284_10 = new FiringOrder(new int[] { 1, 7, 5, 11, 3, 9, 6, 12, 2, 8, 4, 10 });

    public static FiringOrder InlineThreeCyl_123 => threeCylinderFiringOrder_123;

    public static FiringOrder ThreeCyl_132 => threeCylinderFiringOrder_132;

    public static FiringOrder InlineFourCyl_1342 => fourCylinderFiringOrder_1342;

    public static FiringOrder FlatFourCyl_1432 => fourCylinderFiringOrder_1432;

    public static FiringOrder InlineFiveCyl_12453 => fiveCylinderFiringOrder_12453;

    public static FiringOrder InlineSixCyl_153624 => sixCylinderFiringOrder_153624;

    public static FiringOrder VSixCyl_163524 => vSixCylinderFiringOrder_163524;

    public static FiringOrder InlineEight_16258374 => eightCylinderFiringOrder_16258374;

    public static FiringOrder VEightCyl_15487263 => eightCylinderFiringOrder_15487263;

    public static FiringOrder VTenCyl1_1_10_94365872 => tenCylinderFiringOrder_1_10_94365872;

    public static FiringOrder VTenCyl2_165_10_273849 => tenCylinderFiringOrder_165_10_273849;

    public static FiringOrder V12Cyl_175_11_396_12_284_10 => twelveCylinderFiringOrder_175_11_396_12_284_10;

    public FiringOrder(int[] order)
    {
      // The input array is copied, so later changes to the caller's array cannot alter this order.
      this.order = (int[])order.Clone();
      int[] array = new int[this.order.Length];
      Array.Copy(this.order, array, this.order.Length);
      Array.Sort(array);
      // BinarySearch returns -1 only when 0 is absent and every value is larger, which means
      // one-based input, and that input is then shifted down by one. Input that already contains 0
      // is kept as zero-based, and negative values are left for InitializeOrder to reject.
      if (Array.BinarySearch(array, 0) == -1)
      {
        for (int i = 0; i < this.order.Length; i++)
        {
          this.order[i]--;
        }
      }
      InitializeOrder();
      InitializeIndex();
    }

    public FiringOrder(int cylinderCount)
    {
      // Counts of three to six copy a preset's already zero-based order, and any other count gets
      // the sequential order 0, 1, 2 and so on. A count of zero fails in InitializeOrder, and a
      // negative count fails when the array is allocated.
      switch (cylinderCount)
      {
        case 3:
          order = (int[])InlineThreeCyl_123.order.Clone();
          break;
        case 4:
          order = (int[])InlineFourCyl_1342.order.Clone();
          break;
        case 5:
          order = (int[])InlineFiveCyl_12453.order.Clone();
          break;
        case 6:
          order = (int[])InlineSixCyl_153624.order.Clone();
          break;
        default:
          order = new int[cylinderCount];
          for (int j = 0; j < order.Length; j++)
          {
            order[j] = j;
          }
          break;
      }
      InitializeOrder();
      InitializeIndex();
    }

    /// <summary>
    /// Returns the zero-based cylinder that fires at position i.
    /// </summary>
    public int this[int i] => order[i];

    public static FiringOrder Load(BinaryReader reader)
    {
      int tag = reader.ReadInt32();
      // A wrong tag raises FormatException before the count is read.
      if (tag != firingOrderTag)
      {
        throw new FormatException(string.Format("Expected 0x{0:X8}", firingOrderTag));
      }
      int[] entries = new int[reader.ReadInt32()];
      for (int i = 0; i < entries.Length; i++)
      {
        entries[i] = reader.ReadInt32();
      }
      // Entries saved from order contain 0, so the constructor leaves them unshifted.
      return new FiringOrder(entries);
    }

    public static FiringOrder Parse(string strOrder)
    {
      // Expects numbers separated by dashes, such as "1-3-4-2". int.Parse throws on any other
      // part, including the empty part produced by a doubled dash.
      string[] parts = strOrder.Split('-');
      int[] cylinders = new int[parts.Length];
      for (int i = 0; i < cylinders.Length; i++)
      {
        cylinders[i] = int.Parse(parts[i]);
      }
      return new FiringOrder(cylinders);
    }

    /// <summary>
    /// Takes a zero-based cylinder index and returns that cylinder's zero-based firing position.
    /// </summary>
    public int GetPositionInFiringOrderForCylinder(int cylinderIndex)
    {
      return index[cylinderIndex];
    }

    //
    // Summary:
    //     Returns an array with the firing orders.
    //
    // Returns:
    //     An array with the firing orders.
    public int[] ToArray()
    {
      // The returned values are zero-based, and the copy keeps callers from changing this
      // instance.
      return (int[])order.Clone();
    }

    //
    // Summary:
    //     Saves this firing order object to a given writer.
    //
    // Parameters:
    //   writer:
    //     A Bynary writer on which this firing order object will be saved.
    public void Save(BinaryWriter writer)
    {
      writer.Write(firingOrderTag);
      writer.Write(order.Length);
      for (int i = 0; i < order.Length; i++)
      {
        writer.Write(order[i]);
      }
    }

    public override string ToString()
    {
      if (order != null && order.Length != 0)
      {
        StringBuilder stringBuilder = new StringBuilder();
        // One is added to each value so the output is one-based, so {0, 2, 3, 1} prints as
        // 1-3-4-2.
        stringBuilder.Append(order[0] + 1);
        for (int i = 1; i < order.Length; i++)
        {
          stringBuilder.Append('-');
          stringBuilder.Append(order[i] + 1);
        }
        return stringBuilder.ToString();
      }
      return base.ToString();
    }

    void InitializeOrder()
    {
      if (order == null)
      {
        throw new Exception(Resources.OrderNull);
      }
      if (order.Length == 0)
      {
        throw new Exception(Resources.OrderLengthZero);
      }
      // Marks each cylinder as seen. With every value in range and as many values as cylinders, a
      // duplicate leaves some slot unmarked, so the missing-cylinder check below also rejects
      // duplicates.
      bool[] array = new bool[order.Length];
      for (int i = 0; i < order.Length; i++)
      {
        if (order[i] < 0)
        {
          throw new Exception("order[" + i + "]<0");
        }
        if (order[i] >= order.Length)
        {
          throw new Exception("order[" + i + "]>=order.Length=" + order.Length);
        }
        array[order[i]] = true;
      }
      for (int j = 0; j < array.Length; j++)
      {
        if (!array[j])
        {
          // The message gives the missing cylinder both zero-based and one-based.
          throw new Exception(string.Format("order {0} {1} (cylinder {2})", Resources.E_MISSING_CYLINDER, j, j + 1));
        }
      }
    }

    void InitializeIndex()
    {
      index = new int[order.Length];
      for (int i = 0; i < order.Length; i++)
      {
        int cylinder = order[i];
        index[cylinder] = i;
      }
    }
  }
}
