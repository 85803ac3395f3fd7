/// <summary>
/// Immutable pair of a ProtocolConnectionFactory and a display label, both set once in the
/// constructor and exposed read-only.
/// </summary>
internal class LabeledValue {
   private readonly ProtocolConnectionFactory _value;
   private readonly string _label;
   internal LabeledValue(ProtocolConnectionFactory value, string label) {
      _value = value;
      _label = label;
   }

   public ProtocolConnectionFactory Value {
      get { return _value; }
   }

   public string Label {
      get { return _label; }
   }
}
