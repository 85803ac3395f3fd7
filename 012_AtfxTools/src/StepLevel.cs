/// <summary>
/// Seven step levels, Step0 to Step6, each equal to its digit.
/// </summary>
internal enum StepLevel
{
    Step0 = 0,
    Step1 = 1,
    Step2 = 2,
    Step3 = 3,
    Step4 = 4,
    Step5 = 5,
    Step6 = 6
}
