using BatteryTest;
using BatteryTest.Interfaces;

#pragma warning disable CS1591, S1591

/// <summary>
/// Common reporting surface every step exposes for the results list.
/// </summary>
internal interface IStepReport : IProcessingStep
{
	/// <summary>
	/// True when the step could not produce a value; the rest of the report is then meaningless.
	/// </summary>
	bool Error { get; }
	string Description { get; }
	ResultSection Section { get; }
	string StringValue { get; }
}

internal interface IValueStep : IStepReport, IProcessingStep
{
	double Value { get; }
}

internal interface IResultStep
{
	TestResult Result { get; }
}

internal interface IStepWithComment : IStepReport, IProcessingStep
{
	string Comment { get; }
}

/// <summary>
/// Marks a step whose value is one member of an enum (condition, charging status).
/// </summary>
internal interface IEnumValueHolder
{
}

internal interface IEnumStep<T> : IEnumValueHolder, IStepReport, IProcessingStep
{
	T EnumValue { get; }
}
