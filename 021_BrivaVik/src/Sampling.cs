public partial class Sampling : SamplingBase {
    private partial struct Sample {
        /// <summary>
        /// Stores the given kind and value without any check or conversion.
        /// </summary>
        public Sample(SampleType type, float value) {
            this.type = type;
            this.value = value;
        }
    }
}
