/*
 * Wraps a T value and sends +, -, * and / through an ICalculator<T> chosen once per closed type by
 * Calculator.Create. The implicit conversions in both directions let the operators mix freely with
 * plain T values.
 */
namespace BrivaVik
{
    public struct Number<T>
    {
        /// <summary>
        /// For a T that Calculator.Create rejects, the NotSupportedException surfaces as a
        /// TypeInitializationException on first use of Number&lt;T&gt;.
        /// </summary>
        private static ICalculator<T> calc = Calculator.Create<T>();

        private T data;
        public static implicit operator Number<T>(T other)
        {
            return new Number<T>(other);
        }
        public static implicit operator T(Number<T> other)
        {
            return other.data;
        }
        public static Number<T> operator +(Number<T> left, Number<T> right)
        {
            return calc.Add(left.data, right.data);
        }
        public static Number<T> operator -(Number<T> left, Number<T> right)
        {
            return calc.Subtract(left.data, right.data);
        }
        public static Number<T> operator *(Number<T> left, Number<T> right)
        {
            return calc.Multiply(left.data, right.data);
        }
        public static Number<T> operator /(Number<T> left, Number<T> right)
        {
            return calc.Divide(left.data, right.data);
        }

        private Number(T data)
        {
            this.data = data;
        }
    }
}
