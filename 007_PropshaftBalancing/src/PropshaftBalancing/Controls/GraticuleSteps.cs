namespace PropshaftBalancing.Controls
{
    /// <summary>
    /// Calculates appropriate settings for the graticules
    /// </summary>
    public class GraticuleSteps
    {
        private readonly int _smallStep;
        private readonly int _medStep;
        private readonly int _largeStep;
        private readonly int _labelStep;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraticuleSteps"/> class.
        /// </summary>
        /// <param name="circumference">The circumference of the circle that this will be used for.</param>
        public GraticuleSteps(int circumference)
        {
            // the smallest step that will fit 360 times into the circle. By myself I can think of no reason
            // why you would ever want more than this, but you could make it larger, but I don't think you
            // would want to make it smaller.
            this._smallStep = 1;
            // Integer division: with circumference 1000 the step rises 1, 2, 5, ending at 5
            // because 1000 / 5 = 200 is no more than 360.
            while ((circumference / SmallStep) > 360)
            {
                this._smallStep = GraticuleSteps.Increment125(SmallStep);
            }

            // five small steps in a medium step
            this._medStep = 5 * SmallStep;

            // and ten small steps in a large step
            this._largeStep = 10 * SmallStep;

            // default to LargeStep for the label step and increase it if we have increased SmallStep
            this._labelStep = LargeStep;

            // double the label step until fewer than 13 labels fit around the circle
            while ((circumference / LabelStep) >= 13)
            {
                // For example, circumference 1000 with LargeStep 50 gives 1000 / 50 = 20 labels,
                // so LabelStep doubles to 100, leaving 10.
                this._labelStep = LabelStep * 2;
            }
        }

        /// <summary>
        /// Gets the size of the primary graticule (the small steps)
        /// </summary>
        public int SmallStep
        {
            get
            {
                return this._smallStep;
            }
        }

        /// <summary>
        /// Gets the size of the secondary graticule (the medium steps)
        /// </summary>
        public int MedStep
        {
            get
            {
                return this._medStep;
            }
        }

        /// <summary>
        /// Gets the size of the labelled graticule (only very few of these)
        /// </summary>
        public int LargeStep
        {
            get
            {
                return this._largeStep;
            }
        }

        /// <summary>
        /// Gets the size of the set of steps that have labels applied
        /// </summary>
        public int LabelStep
        {
            get
            {
                return this._labelStep;
            }
        }

        /// <summary>
        /// Gets the next whole number, progressing in a sequence of 1, 2, 5 then continuing with
        /// tens, hundreds, thousands as the number gets larger.
        /// </summary>
        /// <param name="smallStep">The current step.</param>
        /// <returns>The next step in the 1, 2, 5 sequence.</returns>
        public static int Increment125(int smallStep)
        {
            // Zero or a negative value restarts the sequence at 1, which also avoids taking the
            // logarithm of a non-positive number.
            if (smallStep < 1)
            {
                return 1;
            }
            else
            {
                // The power of ten at or below the value; 37 gives exp 1 and pow 10.
                int exp = (int)System.Math.Floor(System.Math.Log(smallStep, 10));
                int pow = (int)System.Math.Pow(10.0, exp);

                // The leading digit: 37 gives 3, so the next step is 5 * 10 = 50. Values off the
                // sequence jump to the next 1-2-5 value above them.
                int offset = (int)(smallStep / pow);

                if (offset < 2)
                {
                    return (2 * pow);
                }
                else if (offset < 5)
                {
                    return (5 * pow);
                }

                // Covers leading digits 5 to 9, moving on to the next decade, so 5 gives 10 and 50
                // gives 100.
                return (10 * pow);
            }
        }
    }
}
