using System;
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitionHandling
{
	public class NodeWithValue : NamedNode
	{
		/// <summary>
		/// The value must not be null, because the overridden setter rejects it.
		/// </summary>
		public NodeWithValue(string name, string value)
			: base(name)
		{
			// Name is checked for null by base type.

			Value = value;
		}

		/// <exception cref="ArgumentNullException"> An attempt is made to set the value to <see langword="null"/>.</exception>
		public override string? Value
		{
			get { return m_value; }
			set { Argument.ThrowIfNull(value, nameof(value)); m_value = value; }
		}

		private string m_value;
	}
}
