using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Flee.PublicTypes;
using Velbebex.GarraRio.CircularDataBuffer;

namespace Velbebex.GarraRio.MathsChannels
{
    /// <summary>
    /// A maths channel: a formula over the input channels (A, B, C, D, by name, any case), with the functions of
    /// <see cref="Math"/> (sqrt, abs, sin, log ...), compiled by Flee as 008's custom PIDs are. Computed on a buffer,
    /// it gives a channel of its own, one value a sample.
    /// </summary>
    public sealed class MathsChannel
    {
        /// <summary>The channels a formula can name.</summary>
        public static readonly IReadOnlyList<string> InputChannels = new[] { "A", "B", "C", "D" };

        private readonly ExpressionContext _context;
        private readonly IGenericExpression<double> _expression;
        private readonly string[] _inputs;

        /// <exception cref="MathsFormulaException">The formula does not compile; its message says why.</exception>
        public MathsChannel(string name, string formula, string unit)
        {
            _context = CreateContext();
            try
            {
                _expression = _context.CompileGeneric<double>(formula ?? string.Empty);
            }
            catch (ExpressionCompileException exception)
            {
                throw new MathsFormulaException(exception.Message, exception);
            }

            var referenced = new HashSet<string>(_expression.Info.GetReferencedVariables(), StringComparer.OrdinalIgnoreCase);
            _inputs = InputChannels.Where(referenced.Contains).ToArray();
            Name = name;
            Formula = formula;
            Unit = unit;
        }

        public string Name { get; }

        public string Formula { get; }

        public string Unit { get; }

        /// <summary>The channels the formula reads.</summary>
        public IReadOnlyList<string> Inputs => _inputs;

        /// <summary>
        /// Why the formula cannot be used, or null when it compiles.
        /// </summary>
        public static string Validate(string formula)
        {
            try
            {
                CreateContext().CompileGeneric<double>(formula ?? string.Empty);
                return null;
            }
            catch (ExpressionCompileException exception)
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// The formula's value at each sample of <paramref name="buffer"/>, as a channel named <see cref="Name"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">The buffer lacks a channel the formula reads.</exception>
        public ChannelSamples Compute(WaveformBuffer buffer)
        {
            var inputs = _inputs.Select(input => buffer.Channels.FirstOrDefault(channel => channel.Name == input)
                                                 ?? throw new InvalidOperationException("Channel " + input + " is not in the capture.")).ToArray();
            var values = new double[buffer.SampleCount];
            for (var i = 0; i < values.Length; i++)
            {
                for (var c = 0; c < inputs.Length; c++)
                    _context.Variables[_inputs[c]] = inputs[c].Samples[i];
                values[i] = _expression.Evaluate();
            }

            return new ChannelSamples(Name, Unit, values);
        }

        private static ExpressionContext CreateContext()
        {
            var context = new ExpressionContext
            {
                Options =
                {
                    ParseCulture = CultureInfo.InvariantCulture,
                    CaseSensitive = false,
                    IntegersAsDoubles = true,
                    RealLiteralDataType = RealLiteralDataType.Double
                }
            };
            context.Imports.AddType(typeof(Math));
            foreach (var channel in InputChannels)
                context.Variables[channel] = 0.0;
            return context;
        }
    }

    /// <summary>
    /// A maths channel's formula that does not compile.
    /// </summary>
    public sealed class MathsFormulaException : Exception
    {
        public MathsFormulaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
